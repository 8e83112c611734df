/*
 * Result for one article group: an up-to-date flag, a not-allowed flag, the ID, fields for inline
 * ContentBytes and a DirectDownloadFromUrl, plus folder name, version and extras.
 */
namespace NorvoFen.BackendRuntime.WebApiAccessor.Models.ArticleGroups
{
    public sealed class ArticleGroupResultApiModel
    {
        public bool YourVersionIsUpToDate { get; set; }
        public bool NotAllowedToSelectArticleGroup { get; set; }
        public string ArticleGroupID { get; set; }
        public byte[] ContentBytes { get; set; }
        public string DirectDownloadFromUrl { get; set; }
        public string ContentFolderName { get; set; }
        public string IsVersionNumber { get; set; }
        public ArticleGroupInfoValueApiModel[] AdditionalInfos { get; set; }
    }
}
