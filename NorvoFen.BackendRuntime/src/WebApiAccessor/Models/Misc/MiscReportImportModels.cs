/*
 * Reports an import. The request sends the environment block, site and CMS details, a contact
 * e-mail and the build version, plus one flag per kind of problem, with free-text details for the
 * other-problem case. The response wraps a MiscUiNotificationResponseApiModel next to its own
 * Key/Value pairs.
 */
namespace NorvoFen.BackendRuntime.WebApiAccessor.Models.Misc;

public sealed class MiscReportImportRequestApiModel
{
  public string ApiKey { get; set; }
  public MiscEnvironmentInfoApiModel EnvironmentInfo { get; set; }

  public string Website { get; set; }
  public string CmsType { get; set; }
  public string EMail { get; set; }
  public string ApplicationBuildVersionShort { get; set; }

  public bool IsMenuWrong { get; set; }
  public bool IsImagesWrong { get; set; }
  public bool IsTextWrong { get; set; }
  public bool IsOtherWrong { get; set; }
  public string IsOtherWrongDetails { get; set; }

  // additional queryable info
  public MiscInfoValueApiModel[] AdditionalInfos { get; set; }
}

public sealed class MiscReportImportResponseApiModel
{
  public MiscUiNotificationResponseApiModel UiNotificationResult { get; set; }

  // additional queryable info
  public MiscInfoValueApiModel[] AdditionalInfos { get; set; }
}
