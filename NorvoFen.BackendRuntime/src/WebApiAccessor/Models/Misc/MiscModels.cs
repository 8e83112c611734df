/*
 * The additional client settings exchange, plus MiscInfoValueApiModel, the Key/Value pair used
 * across the Misc models. The response suggests a file name and carries content together with a
 * ShouldStore flag.
 */
namespace NorvoFen.BackendRuntime.WebApiAccessor.Models.Misc;

public sealed class MiscAdditionalClientSettingsRequestApiModel
{
  public string ApiKey { get; set; }
  public MiscInfoValueApiModel[] AdditionalInfos { get; set; }
}

public sealed class MiscAdditionalClientSettingsResponseApiModel
{
  public string SuggestedFileName { get; set; }
  public string FileContent { get; set; } // Plain-Text or base64
  public bool ShouldStore { get; set; }

  // additional queryable info
  public MiscInfoValueApiModel[] AdditionalInfos { get; set; }
}

public sealed class MiscInfoValueApiModel
{
  public string Key { get; set; }
  public string Value { get; set; }
}
