/*
 * Response from the article group library, holding one result per article group plus extra
 * key-value entries.
 */
namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Grouping.Downloading
{
    public sealed class OnlineArticleGroupLibraryDownloadArticleGroupResult
    {
        public InfoValue[] AdditionalInfos { get; set; }
        public OnlineArticleGroupLibrarySingleArticleGroupResult[] ArticleGroupResults { get; set; }
    }
}
