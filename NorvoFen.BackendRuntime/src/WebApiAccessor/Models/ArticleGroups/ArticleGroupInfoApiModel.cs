/*
 * One article-group entry for a download request, holding an ID, folder name, version, two flags
 * and its own key/value extras.
 */
namespace NorvoFen.BackendRuntime.WebApiAccessor.Models.ArticleGroups
{
    public sealed class ArticleGroupInfoApiModel
    {
        public string ArticleGroupID { get; set; }
        public string ArticleGroupFolderName { get; set; }
        /// <summary>
        /// The version is held as a string, not a number.
        /// </summary>
        public string HaveArticleGroupVersionNumber { get; set; }
        public bool IsIncomplete { get; set; }
        public bool UseOnlyWhileCheckingForNewArticleGroups { get; set; }
        public ArticleGroupInfoValueApiModel[] AdditionalInfos { get; set; }
    }
}
