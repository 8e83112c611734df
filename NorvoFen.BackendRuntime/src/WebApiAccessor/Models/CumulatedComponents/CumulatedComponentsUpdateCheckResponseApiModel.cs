/*
 * The server's reply to the cumulated check, with overall flags and one result array per kind of
 * component, matching the sections of the request. No array is initialised here, so an omitted
 * section stays null and must be checked before iterating.
 */
namespace NorvoFen.BackendRuntime.WebApiAccessor.Models.CumulatedComponents;

public sealed class CumulatedComponentsUpdateCheckResponseApiModel
{
    public bool OnlyCheckForExistNoDownload { get; set; }
    public bool MustRebuild { get; set; }
    public bool NeedApplyLayout { get; set; }

    public CumulatedLayoutResultApiModel[] LayoutResults { get; set; }
    public CumulatedProjectTemplateResultApiModel[] ProjectTemplateResults { get; set; }
    public CumulatedWidgetResultApiModel[] WidgetResults { get; set; }
    public CumulatedArticleGroupResultApiModel[] ArticleGroupResults { get; set; }
    public CumulatedPackagingGenericFolderResultApiModel[] PackagingGenericFolderResults { get; set; }

    public CumulatedInfoValueApiModel[] AdditionalInfos { get; set; }
}
