/*
 * Describes one packaging generic folder the client holds. Unlike the other info models, it lists
 * per-file details in FileInfos and has no IsIncomplete flag.
 */
namespace NorvoFen.BackendRuntime.WebApiAccessor.Models.CumulatedComponents;

public sealed class CumulatedPackagingGenericFolderInfoApiModel
{
    public string PackagingGenericFolderID { get; set; }
    public string RelativeContentFolderName { get; set; }
    public string HaveVersionNumber { get; set; }

    public CumulatedGenericFolderFileInfoApiModel[] FileInfos { get; set; }
    public CumulatedInfoValueApiModel[] AdditionalInfos { get; set; }
}
