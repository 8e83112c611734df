/*
 * The server's answer for one layout, shaped like the article group result: status flags, content
 * as bytes or a URL, folder name and version string.
 */
namespace NorvoFen.BackendRuntime.WebApiAccessor.Models.CumulatedComponents;

public sealed class CumulatedLayoutResultApiModel
{
    public bool YourVersionIsUpToDate { get; set; }
    public bool NotAllowedToSelectLayout { get; set; }
    public string LayoutID { get; set; }
    public byte[] ContentBytes { get; set; }
    public string DirectDownloadFromUrl { get; set; }
    public string ContentFolderName { get; set; }
    public string IsVersionNumber { get; set; }
    public CumulatedInfoValueApiModel[] AdditionalInfos { get; set; }
}
