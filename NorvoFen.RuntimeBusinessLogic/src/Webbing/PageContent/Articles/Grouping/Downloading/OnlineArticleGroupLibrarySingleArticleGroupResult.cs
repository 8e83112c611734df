/*
 * Result for one article group. It holds the group's ID, raw content bytes, a direct download URL,
 * a content folder name, a version number as a string, flags about selection and whether the
 * version is current, and extra entries.
 */
namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Grouping.Downloading
{
    public sealed class OnlineArticleGroupLibrarySingleArticleGroupResult
    {
        public InfoValue[] AdditionalInfos { get; set; }
        public string ArticleGroupID { get; set; }
        public byte[] ContentBytes { get; set; }
        public string ContentFolderName { get; set; }
        public string DirectDownloadFromUrl { get; set; }
        public string IsVersionNumber { get; set; }
        public bool NotAllowedToSelectArticleGroup { get; set; }
        public bool YourVersionIsUpToDate { get; set; }
    }
}
