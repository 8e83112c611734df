/*
 * Client environment block for project template requests. It matches the layout, update, misc and
 * widget copies member for member, but as a distinct type it can't be passed where those are
 * expected.
 */
using System;

namespace NorvoFen.BackendRuntime.WebApiAccessor.Models.ProjectTemplates;

public sealed class ProjectTemplateEnvironmentInfoApiModel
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
