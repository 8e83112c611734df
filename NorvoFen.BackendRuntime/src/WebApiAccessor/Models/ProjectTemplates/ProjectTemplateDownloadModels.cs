/*
 * The project template download exchange. Besides per-template entries and the environment block,
 * the request has four booleans named for check-only, single element, no new elements and minimal
 * new-element download. The response returns one ProjectTemplateResultApiModel per entry.
 */
namespace NorvoFen.BackendRuntime.WebApiAccessor.Models.ProjectTemplates;

public sealed class ProjectTemplateDownloadRequestApiModel
{
  public string ApiKey { get; set; }
  public ProjectTemplateEnvironmentInfoApiModel EnvironmentInfo { get; set; }

  public bool OnlyCheckForExistNoDownload { get; set; }
  public bool WantSingleElementOnly { get; set; }
  public bool DontAddNewElements { get; set; }
  public bool DownloadNewElementsMinimalOnly { get; set; }

  public ProjectTemplateInfoApiModel[] ProjectTemplateInfos { get; set; }

  // additional queryable info
  public ProjectTemplateInfoValueApiModel[] AdditionalInfos { get; set; }
}

public sealed class ProjectTemplateDownloadResponseApiModel
{
  public ProjectTemplateResultApiModel[] ProjectTemplateResults { get; set; }

  // additional queryable info
  public ProjectTemplateInfoValueApiModel[] AdditionalInfos { get; set; }
}
