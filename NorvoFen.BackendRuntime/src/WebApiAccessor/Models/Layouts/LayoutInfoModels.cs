/*
 * Per-layout entries: LayoutInfoApiModel says which layout and version the client holds,
 * LayoutResultApiModel carries the answer, and LayoutInfoValueApiModel is the Key/Value pair used
 * for extra data across the layout models.
 */
namespace NorvoFen.BackendRuntime.WebApiAccessor.Models.Layouts;

public sealed class LayoutInfoApiModel
{
  public string LayoutID { get; set; }

  public string LayoutFolderName { get; set; }
  public string HaveLayoutVersionNumber { get; set; }
  public bool IsIncomplete { get; set; }
  public bool UseOnlyWhileCheckingForNewLayouts { get; set; }

  // additional queryable info
  public LayoutInfoValueApiModel[] AdditionalInfos { get; set; }
}

public sealed class LayoutResultApiModel
{
  public bool YourVersionIsUpToDate { get; set; }

  public bool NotAllowedToSelectLayout { get; set; }

  public string LayoutID { get; set; }

  /// <summary>
  /// Inline bytes and the download URL below are independent members, and nothing here requires
  /// exactly one of them.
  /// </summary>
  public byte[] ContentBytes { get; set; }

  public string DirectDownloadFromUrl { get; set; }

  public string ContentFolderName { get; set; }

  public string IsVersionNumber { get; set; }

  // additional queryable info
  public LayoutInfoValueApiModel[] AdditionalInfos { get; set; }
}

public sealed class LayoutInfoValueApiModel
{
  public string Key { get; set; }
  public string Value { get; set; }
}
