namespace NorvoFen.RuntimeBusinessLogic.Layouts.Downloading;

using System;

/// <summary>
/// Client environment data sent with layout library requests. Property names are part of the
/// exchanged format; renaming them changes what the other side receives.
/// </summary>
public sealed class SafeApplicationEnvironmentInformation
{
  public int CurrentCultureLCID { get; set; } // @CurrentCultureLCID int
  public int CurrentUICultureLCID { get; set; } // @CurrentUICultureLCID int
  public bool Is64BitOperatingSystem { get; set; } // @Is64BitOperatingSystem boolean
  public bool Is64BitProcess { get; set; } // @Is64BitProcess boolean
  public string LicenseKey { get; set; } // @LicenseKey string
  public string LicenseName { get; set; } // @LicenseName string
  public string NetVersion { get; set; } // @NetVersion string
  public string OS { get; set; } // @OS string
  public string PCID { get; set; } // @PCID string
  public string UsedUILanguage3 { get; set; } // @UsedUILanguage3 string
  public DateTime VersionDate { get; set; } // @VersionDate date
  public string VersionNo { get; set; } // @VersionNo string
}
