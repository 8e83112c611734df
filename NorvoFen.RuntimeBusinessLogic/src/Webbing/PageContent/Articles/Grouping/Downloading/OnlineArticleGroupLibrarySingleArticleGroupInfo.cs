/*
 * Describes one article group in a request: its ID and folder name, the version held (kept as a
 * string), two flags and extra key-value entries.
 */
namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Grouping.Downloading
{
    public sealed class OnlineArticleGroupLibrarySingleArticleGroupInfo
    {
        public InfoValue[] AdditionalInfos { get; set; }
        public string ArticleGroupFolderName { get; set; }
        public string ArticleGroupID { get; set; }
        public string HaveArticleGroupVersionNumber { get; set; }
        public bool IsIncomplete { get; set; }
        public bool UseOnlyWhileCheckingForNewArticleGroups { get; set; }
    }
}
