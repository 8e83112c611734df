/*
 * Snapshot of the running environment as plain values: culture and UI culture LCIDs, 64-bit flags
 * for OS and process, license name and key, .NET and OS strings, a PC ID, a UI language string,
 * and the application's version number and date.
 */
namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles.Downloading;

public sealed class SafeApplicationEnvironmentInformation
{
    public int CurrentCultureLCID { get; set; }

    public int CurrentUICultureLCID { get; set; }

    public bool Is64BitOperatingSystem { get; set; }

    public bool Is64BitProcess { get; set; }

    public string LicenseKey { get; set; }

    public string LicenseName { get; set; }

    public string NetVersion { get; set; }

    public string OS { get; set; }

    public string PCID { get; set; }

    public string UsedUILanguage3 { get; set; }

    public DateTime VersionDate { get; set; }

    public string VersionNo { get; set; }
}
