/*
 * Per-widget entries: WidgetInfoApiModel says which widget and version the client holds,
 * WidgetResultApiModel carries the answer, and WidgetInfoValueApiModel is the Key/Value pair.
 * Unlike the layout and template entries, this request side has no use-only-while-checking flag.
 */
namespace NorvoFen.BackendRuntime.WebApiAccessor.Models.Widgets;

public sealed class WidgetInfoApiModel
{
  public string WidgetID { get; set; }

  public string WidgetFolderName { get; set; }
  public string HaveWidgetVersionNumber { get; set; }
  public bool IsIncomplete { get; set; }

  // additional queryable info
  public WidgetInfoValueApiModel[] AdditionalInfos { get; set; }
}

public sealed class WidgetResultApiModel
{
  public bool YourVersionIsUpToDate { get; set; }

  public bool NotAllowedToSelectWidget { get; set; }

  public string WidgetID { get; set; }

  public string ContentFolderName { get; set; }

  public string DirectDownloadFromUrl { get; set; }

  public byte[] ContentBytes { get; set; }

  public string IsVersionNumber { get; set; }

  // additional queryable info
  public WidgetInfoValueApiModel[] AdditionalInfos { get; set; }
}

public sealed class WidgetInfoValueApiModel
{
  public string Key { get; set; }
  public string Value { get; set; }
}
