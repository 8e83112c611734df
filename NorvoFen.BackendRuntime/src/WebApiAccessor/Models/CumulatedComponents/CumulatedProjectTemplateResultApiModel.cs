/*
 * The server's answer for one project template: up-to-date and not-allowed flags, content as
 * ContentBytes or a DirectDownloadFromUrl, the folder name and the version string.
 */
namespace NorvoFen.BackendRuntime.WebApiAccessor.Models.CumulatedComponents;

public sealed class CumulatedProjectTemplateResultApiModel
{
    public bool YourVersionIsUpToDate { get; set; }
    public bool NotAllowedToSelectProjectTemplate { get; set; }
    public string ProjectTemplateID { get; set; }
    public byte[] ContentBytes { get; set; }
    public string DirectDownloadFromUrl { get; set; }
    public string ContentFolderName { get; set; }
    public string IsVersionNumber { get; set; }
    public CumulatedInfoValueApiModel[] AdditionalInfos { get; set; }
}
