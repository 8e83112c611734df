/*
 * The server's answer for one widget: up-to-date and not-allowed flags, content as bytes or a URL,
 * folder name and version string.
 */
namespace NorvoFen.BackendRuntime.WebApiAccessor.Models.CumulatedComponents;

public sealed class CumulatedWidgetResultApiModel
{
    public bool YourVersionIsUpToDate { get; set; }
    public bool NotAllowedToSelectWidget { get; set; }

    public string WidgetID { get; set; }
    public string ContentFolderName { get; set; }
    public string DirectDownloadFromUrl { get; set; }
    public byte[] ContentBytes { get; set; }
    public string IsVersionNumber { get; set; }
    public CumulatedInfoValueApiModel[] AdditionalInfos { get; set; }
}
