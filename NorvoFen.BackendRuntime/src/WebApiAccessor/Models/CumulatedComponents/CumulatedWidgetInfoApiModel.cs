/*
 * Describes one widget the client holds, by ID, folder and version string, with IsIncomplete but
 * no UseOnlyWhileChecking flag.
 */
namespace NorvoFen.BackendRuntime.WebApiAccessor.Models.CumulatedComponents;

public sealed class CumulatedWidgetInfoApiModel
{
    public string WidgetID { get; set; }
    public string WidgetFolderName { get; set; }
    public string HaveWidgetVersionNumber { get; set; }
    public bool IsIncomplete { get; set; }
    public CumulatedInfoValueApiModel[] AdditionalInfos { get; set; }
}
