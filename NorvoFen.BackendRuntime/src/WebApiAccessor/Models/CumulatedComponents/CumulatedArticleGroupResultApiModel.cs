/*
 * The server's answer for one article group. It carries status flags and, when content is
 * delivered, inline ContentBytes or a DirectDownloadFromUrl along with the folder name and version
 * string.
 */
namespace NorvoFen.BackendRuntime.WebApiAccessor.Models.CumulatedComponents;

public sealed class CumulatedArticleGroupResultApiModel
{
    public bool YourVersionIsUpToDate { get; set; }
    public bool NotAllowedToSelectArticleGroup { get; set; }
    public string ArticleGroupID { get; set; }
    public byte[] ContentBytes { get; set; }
    public string DirectDownloadFromUrl { get; set; }
    public string ContentFolderName { get; set; }
    public string IsVersionNumber { get; set; }
    public CumulatedInfoValueApiModel[] AdditionalInfos { get; set; }
}
