/*
 * Client environment block for function calls. Unlike the other copies, it has UsedUILanguage2 in
 * place of UsedUILanguage3 and adds UniqueInstallationID, so it can't be swapped for them.
 */
using System;

namespace NorvoFen.BackendRuntime.WebApiAccessor.Models.TaskBarBuddy;

public sealed class TaskBarBuddyEnvironmentInfoApiModel
{
  public string NetVersion { get; set; }
  public string OS { get; set; }
  public string UsedUILanguage2 { get; set; }
  public DateTime VersionDate { get; set; }
  public string VersionNo { get; set; }

  public string LicenseKey { get; set; }
  public string LicenseName { get; set; }
  public string PCID { get; set; }
  public string UniqueInstallationID { get; set; }

  public int CurrentCultureLCID { get; set; }
  public int CurrentUICultureLCID { get; set; }

  // Platform info
  public bool Is64BitProcess { get; set; }
  public bool Is64BitOperatingSystem { get; set; }
}
