/*
 * Top-level body of the cumulated components update check. It holds an API key, an environment
 * description, four request-wide check flags and one check section for each kind of component:
 * widgets, layouts, project templates, article groups and packaging generic folders.
 */
namespace NorvoFen.BackendRuntime.WebApiAccessor.Models.CumulatedComponents;

public sealed class CumulatedComponentsUpdateCheckRequestApiModel
{
    public string ApiKey { get; set; }
    public CumulatedEnvironmentInfoApiModel EnvironmentInfo { get; set; }

    /// <summary>
    /// Each section model has the same four flags; these request-level values are set on their own.
    /// </summary>
    public bool OnlyCheckForExistNoDownload { get; set; }
    public bool WantSingleElementOnly { get; set; }
    public bool DontAddNewElements { get; set; }
    public bool DownloadNewElementsMinimalOnly { get; set; }

    public CumulatedWidgetCheckApiModel WidgetInfo { get; set; }
    public CumulatedLayoutCheckApiModel LayoutInfo { get; set; }
    public CumulatedProjectTemplateCheckApiModel ProjectTemplateInfo { get; set; }
    public CumulatedArticleGroupCheckApiModel ArticleGroupInfo { get; set; }
    public CumulatedPackagingGenericFolderCheckApiModel PackagingGenericFolderInfo { get; set; }
    public CumulatedInfoValueApiModel[] AdditionalInfos { get; set; }
}
