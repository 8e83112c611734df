/*
 * Types shared by update checks and downloads: a Key/Value pair, the client environment block and
 * the download response. The download response names a release, version, SHA-256 string, file name
 * and size, and offers a direct URL together with a fallback URL.
 */
using System;

namespace NorvoFen.BackendRuntime.WebApiAccessor.Models.ProgramUpdates;

public sealed class ProgramUpdateInfoValueApiModel
{
  public string Key { get; set; }
  public string Value { get; set; }
}

/// <summary>
/// Same members as the environment blocks in the other namespaces, but a separate type, so it can't
/// be passed where one of those is expected.
/// </summary>
public sealed class ProgramUpdateEnvironmentInfoApiModel
{
  public string NetVersion { get; set; }
  public string OS { get; set; }
  public string UsedUILanguage3 { get; set; }
  public DateTime VersionDate { get; set; }
  public string VersionNo { get; set; }

  public string LicenseKey { get; set; }
  public string LicenseName { get; set; }
  public string PCID { get; set; }

  public int CurrentCultureLCID { get; set; }
  public int CurrentUICultureLCID { get; set; }

  // Platform info
  public bool Is64BitProcess { get; set; }
  public bool Is64BitOperatingSystem { get; set; }
}

public sealed class ProgramUpdateDownloadResponseApiModel
{
  public string ReleaseId { get; set; }
  public string VersionNumber { get; set; }
  public string Sha256 { get; set; }
  public string ApiKey { get; set; }

  public bool IsPresent { get; set; }

  public string FileName { get; set; }
  /// <summary>
  /// A long, so file sizes above 2 GiB still fit.
  /// </summary>
  public long FileSize { get; set; }

  public string DirectDownloadFromUrl { get; set; }
  public string AlternativeFallbackDownloadUrl { get; set; }

  // additional queryable info
  public ProgramUpdateInfoValueApiModel[] CustomValues { get; set; }
}
