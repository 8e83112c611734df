/*
 * UI notification exchange with an API key and Key/Value pairs. The response holds only pairs and
 * is also nested in the report import response.
 */
namespace NorvoFen.BackendRuntime.WebApiAccessor.Models.Misc;

public sealed class MiscUiNotificationRequestApiModel
{
  public string ApiKey { get; set; }
  public MiscInfoValueApiModel[] AdditionalInfos { get; set; }
}

public sealed class MiscUiNotificationResponseApiModel
{
  // additional queryable info
  public MiscInfoValueApiModel[] AdditionalInfos { get; set; }
}
