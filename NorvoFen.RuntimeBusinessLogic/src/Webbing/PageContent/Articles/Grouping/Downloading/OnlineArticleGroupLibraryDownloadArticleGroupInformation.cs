/*
 * Request for the online article group library. It carries the article groups already held, extra
 * key-value entries, an API key, a flag and environment details.
 */
namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Grouping.Downloading
{
    public sealed class OnlineArticleGroupLibraryDownloadArticleGroupInformation
    {
        public InfoValue[] AdditionalInfos { get; set; }
        public string ApiKey { get; set; }
        public OnlineArticleGroupLibrarySingleArticleGroupInfo[] ArticleGroupInfos { get; set; }
        public bool DoNotAddOthers { get; set; }
        public SafeApplicationEnvironmentInformation EnvironmentInfo { get; set; }
    }
}
