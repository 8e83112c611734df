/*
 * Download response with an array of group results and key/value extras. Both arrays start null.
 */
namespace NorvoFen.BackendRuntime.WebApiAccessor.Models.ArticleGroups
{
    public sealed class ArticleGroupDownloadResponseApiModel
    {
        public ArticleGroupResultApiModel[] ArticleGroupResults { get; set; }
        public ArticleGroupInfoValueApiModel[] AdditionalInfos { get; set; }
    }
}
