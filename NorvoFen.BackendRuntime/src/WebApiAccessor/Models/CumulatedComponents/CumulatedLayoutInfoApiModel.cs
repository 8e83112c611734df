/*
 * Describes one layout the client holds, by ID, folder and version string. Unlike the article
 * group info, it adds UseOnlyWhileCheckingForNewLayouts.
 */
namespace NorvoFen.BackendRuntime.WebApiAccessor.Models.CumulatedComponents;

public sealed class CumulatedLayoutInfoApiModel
{
    public string LayoutID { get; set; }
    public string LayoutFolderName { get; set; }
    public string HaveLayoutVersionNumber { get; set; }
    public bool IsIncomplete { get; set; }
    public bool UseOnlyWhileCheckingForNewLayouts { get; set; }
    public CumulatedInfoValueApiModel[] AdditionalInfos { get; set; }
}
