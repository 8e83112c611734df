/*
 * The layout section of the cumulated request: Ignore, the four check flags, the layouts already
 * held and extra key/value infos.
 */
namespace NorvoFen.BackendRuntime.WebApiAccessor.Models.CumulatedComponents;

public sealed class CumulatedLayoutCheckApiModel
{
    public bool Ignore { get; set; }

    public bool OnlyCheckForExistNoDownload { get; set; }
    public bool WantSingleElementOnly { get; set; }
    public bool DontAddNewElements { get; set; }
    public bool DownloadNewElementsMinimalOnly { get; set; }

    public CumulatedLayoutInfoApiModel[] LayoutInfos { get; set; }
    public CumulatedInfoValueApiModel[] AdditionalInfos { get; set; }
}
