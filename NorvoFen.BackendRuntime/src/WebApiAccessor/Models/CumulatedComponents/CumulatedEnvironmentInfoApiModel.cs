/*
 * Describes the client runtime sent with the cumulated request: framework and OS strings, UI
 * language, client version and date, license data, a PCID, culture LCIDs and whether the process
 * and OS are 64-bit. It is a separate type from the dynamic-module environment model.
 */
using System;

namespace NorvoFen.BackendRuntime.WebApiAccessor.Models.CumulatedComponents;

public sealed class CumulatedEnvironmentInfoApiModel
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
