/*
 * Holds the same runtime fields as the cumulated environment model, as its own type for dynamic
 * modules: framework and OS strings, UI language, client version and date, license data, PCID,
 * culture LCIDs and 64-bit flags.
 */
using System;

namespace NorvoFen.BackendRuntime.WebApiAccessor.Models.DynamicModules;

public sealed class DynamicModuleEnvironmentInfoApiModel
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
    public bool Is64BitProcess { get; set; }
    public bool Is64BitOperatingSystem { get; set; }
}
