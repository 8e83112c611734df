/*
 * The packaging generic folder section of the cumulated request, shaped like the other sections:
 * Ignore, four check flags, the folder infos already held and extra key/value infos.
 */
namespace NorvoFen.BackendRuntime.WebApiAccessor.Models.CumulatedComponents;

public sealed class CumulatedPackagingGenericFolderCheckApiModel
{
    public bool Ignore { get; set; }

    public bool OnlyCheckForExistNoDownload { get; set; }
    public bool WantSingleElementOnly { get; set; }
    public bool DontAddNewElements { get; set; }
    public bool DownloadNewElementsMinimalOnly { get; set; }

    public CumulatedPackagingGenericFolderInfoApiModel[] PackagingGenericFolderInfos { get; set; }
    public CumulatedInfoValueApiModel[] AdditionalInfos { get; set; }
}
