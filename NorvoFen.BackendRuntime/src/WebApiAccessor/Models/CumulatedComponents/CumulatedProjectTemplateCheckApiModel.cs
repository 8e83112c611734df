/*
 * The project template section of the cumulated request: Ignore, four check flags, the templates
 * already held and extra key/value infos.
 */
namespace NorvoFen.BackendRuntime.WebApiAccessor.Models.CumulatedComponents;

public sealed class CumulatedProjectTemplateCheckApiModel
{
    public bool Ignore { get; set; }

    public bool OnlyCheckForExistNoDownload { get; set; }
    public bool WantSingleElementOnly { get; set; }
    public bool DontAddNewElements { get; set; }
    public bool DownloadNewElementsMinimalOnly { get; set; }

    public CumulatedProjectTemplateInfoApiModel[] ProjectTemplateInfos { get; set; }
    public CumulatedInfoValueApiModel[] AdditionalInfos { get; set; }
}
