/*
 * The widget section of the cumulated request: Ignore, four check flags, the widgets already held
 * and extra key/value infos.
 */
namespace NorvoFen.BackendRuntime.WebApiAccessor.Models.CumulatedComponents;

public sealed class CumulatedWidgetCheckApiModel
{
    public bool Ignore { get; set; }

    public bool OnlyCheckForExistNoDownload { get; set; }
    public bool WantSingleElementOnly { get; set; }
    public bool DontAddNewElements { get; set; }
    public bool DownloadNewElementsMinimalOnly { get; set; }

    public CumulatedWidgetInfoApiModel[] WidgetInfos { get; set; }
    public CumulatedInfoValueApiModel[] AdditionalInfos { get; set; }
}
