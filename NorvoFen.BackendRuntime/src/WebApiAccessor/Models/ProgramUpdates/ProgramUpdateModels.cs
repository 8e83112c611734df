/*
 * The update check exchange. The request sends a protocol version, a check mode, a selected
 * release ID, the current version string and the environment block. The response returns a catalog
 * protocol version and two separate offers, a maintenance update and a major upgrade, each a
 * ProgramUpdateOfferApiModel. Alongside the offers it also has flat members describing a single
 * new version.
 */
namespace NorvoFen.BackendRuntime.WebApiAccessor.Models.ProgramUpdates;

public sealed class ProgramUpdateCheckRequestApiModel
{
  public int ProtocolVersion { get; set; }
  public string CheckMode { get; set; }
  public string SelectedReleaseId { get; set; }
  public string ApiKey { get; set; }
  public string CurrentVersionStringToCheckAgainst { get; set; }
  public ProgramUpdateEnvironmentInfoApiModel EnvironmentInfo { get; set; }

  public ProgramUpdateInfoValueApiModel[] CustomValues { get; set; }
}

public sealed class ProgramUpdateCheckResponseApiModel
{
  public int CatalogProtocolVersion { get; set; }
  /// <summary>
  /// Reference properties default to null, so either offer can be missing after deserialization,
  /// and readers must check before use.
  /// </summary>
  public ProgramUpdateOfferApiModel MaintenanceUpdate { get; set; }
  public ProgramUpdateOfferApiModel MajorUpgrade { get; set; }
  public string ApiKey { get; set; }
  public bool IsPresent { get; set; }
  public string DownloadWebsiteUrl { get; set; }
  public string DirectDownloadUrl { get; set; }
  public string UpdateInformationHtmlContent { get; set; }
  public string UpdateInformationUrl { get; set; }
  public string NewVersionNumber { get; set; }
  public bool IsMajorUpdate { get; set; }
  public bool IsMinorUpdate { get; set; }

  // additional queryable info
  public ProgramUpdateInfoValueApiModel[] CustomValues { get; set; }

  /// <summary>
  /// Dialog sizes arrive as strings, so callers have to parse them before using them as numbers.
  /// </summary>
  public string UpdateAvailableInfoMinDialogWidth { get; set; }
  public string UpdateAvailableInfoMinDialogHeight { get; set; }
}

public sealed class ProgramUpdateOfferApiModel
{
  public string ReleaseId { get; set; }
  public string VersionNumber { get; set; }
  public string DownloadWebsiteUrl { get; set; }
  public string DirectDownloadUrl { get; set; }
  public string UpdateInformationUrl { get; set; }
  public string FileName { get; set; }
  /// <summary>
  /// A long, matching the FileSize in the download response.
  /// </summary>
  public long FileSize { get; set; }
  public string Sha256 { get; set; }
}
