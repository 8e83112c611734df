/*
 * Download request carrying an API key, environment info, article-group entries, key/value extras
 * and a DoNotAddOthers flag. No property has a default value.
 */
namespace NorvoFen.BackendRuntime.WebApiAccessor.Models.ArticleGroups
{
    public sealed class ArticleGroupDownloadRequestApiModel
    {
        public string ApiKey { get; set; }
        public ArticleGroupEnvironmentInfoApiModel EnvironmentInfo { get; set; }
        public ArticleGroupInfoApiModel[] ArticleGroupInfos { get; set; }
        public ArticleGroupInfoValueApiModel[] AdditionalInfos { get; set; }
        public bool DoNotAddOthers { get; set; }
    }
}
