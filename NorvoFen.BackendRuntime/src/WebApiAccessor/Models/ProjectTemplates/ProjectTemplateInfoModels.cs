/*
 * Per-template entries that mirror the layout ones: ProjectTemplateInfoApiModel says which
 * template and version the client holds, ProjectTemplateResultApiModel carries the answer, and
 * ProjectTemplateInfoValueApiModel is the Key/Value pair.
 */
namespace NorvoFen.BackendRuntime.WebApiAccessor.Models.ProjectTemplates;

public sealed class ProjectTemplateInfoApiModel
{
  public string ProjectTemplateID { get; set; }

  public string ProjectTemplateFolderName { get; set; }
  public string HaveProjectTemplateVersionNumber { get; set; }
  public bool IsIncomplete { get; set; }
  public bool UseOnlyWhileCheckingForNewProjectTemplates { get; set; }

  // additional queryable info
  public ProjectTemplateInfoValueApiModel[] AdditionalInfos { get; set; }
}

public sealed class ProjectTemplateResultApiModel
{
  public bool YourVersionIsUpToDate { get; set; }

  public bool NotAllowedToSelectProjectTemplate { get; set; }

  public string ProjectTemplateID { get; set; }

  /// <summary>
  /// Inline bytes and the download URL are independent members, and nothing here requires exactly
  /// one of them.
  /// </summary>
  public byte[] ContentBytes { get; set; }

  public string DirectDownloadFromUrl { get; set; }

  public string ContentFolderName { get; set; }

  public string IsVersionNumber { get; set; }

  // additional queryable info
  public ProjectTemplateInfoValueApiModel[] AdditionalInfos { get; set; }
}

public sealed class ProjectTemplateInfoValueApiModel
{
  public string Key { get; set; }
  public string Value { get; set; }
}
