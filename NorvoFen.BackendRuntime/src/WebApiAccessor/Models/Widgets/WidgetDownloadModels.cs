/*
 * The widget download exchange: one WidgetInfoApiModel per widget goes out with an API key and
 * environment block, and WidgetResultApiModel entries come back. WidgetsRestApiManager attaches
 * this request as a JSON body.
 */
namespace NorvoFen.BackendRuntime.WebApiAccessor.Models.Widgets;

public sealed class WidgetDownloadRequestApiModel
{
  public string ApiKey { get; set; }
  public WidgetEnvironmentInfoApiModel EnvironmentInfo { get; set; }

  public WidgetInfoApiModel[] WidgetInfos { get; set; }

  // additional queryable info
  public WidgetInfoValueApiModel[] AdditionalInfos { get; set; }
}

public sealed class WidgetDownloadResponseApiModel
{
  public WidgetResultApiModel[] WidgetResults { get; set; }

  // additional queryable info
  public WidgetInfoValueApiModel[] AdditionalInfos { get; set; }
}
