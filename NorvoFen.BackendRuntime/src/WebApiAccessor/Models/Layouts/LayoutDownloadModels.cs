/*
 * Envelopes for layout downloads: the request sends an API key, environment info and one
 * LayoutInfoApiModel per layout, and the response returns LayoutResultApiModel entries; both also
 * carry Key/Value lists.
 */
namespace NorvoFen.BackendRuntime.WebApiAccessor.Models.Layouts;

public sealed class LayoutDownloadRequestApiModel
{
  public string ApiKey { get; set; }
  public LayoutEnvironmentInfoApiModel EnvironmentInfo { get; set; }

  public LayoutInfoApiModel[] LayoutInfos { get; set; }

  public bool DownloadOnlyRequestedLayouts { get; set; }

  // additional queryable info
  public LayoutInfoValueApiModel[] AdditionalInfos { get; set; }
}

public sealed class LayoutDownloadResponseApiModel
{
  public LayoutResultApiModel[] LayoutResults { get; set; }

  // additional queryable info
  public LayoutInfoValueApiModel[] AdditionalInfos { get; set; }
}
