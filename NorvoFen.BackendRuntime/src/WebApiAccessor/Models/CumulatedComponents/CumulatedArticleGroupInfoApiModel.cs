/*
 * Describes one article group the client holds, by ID, folder and version. The version is a
 * string, so nothing here orders or compares versions.
 */
namespace NorvoFen.BackendRuntime.WebApiAccessor.Models.CumulatedComponents;

public sealed class CumulatedArticleGroupInfoApiModel
{
    public string ArticleGroupID { get; set; }
    public string ArticleGroupFolderName { get; set; }
    public string HaveArticleGroupVersionNumber { get; set; }
    public bool IsIncomplete { get; set; }
    public CumulatedInfoValueApiModel[] AdditionalInfos { get; set; }
}
