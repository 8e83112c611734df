/*
 * Holds a serializable snapshot of the running application's runtime, OS, culture and licence
 * details. The constructor fills in the runtime version, the OS version string and both culture
 * LCIDs from the current thread. The version, licence, language and PCID properties stay unset
 * until a caller assigns them.
 */
using System;
using System.Globalization;

namespace NorvoFen.BackendRuntime.Code
{
    [Serializable]
    public class SafeApplicationEnvironmentInformation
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

        public SafeApplicationEnvironmentInformation()
        {
            NetVersion = Environment.Version.ToString();
            OS = Environment.OSVersion.VersionString;
            CurrentCultureLCID = CultureInfo.CurrentCulture.LCID;
            CurrentUICultureLCID = CultureInfo.CurrentUICulture.LCID;
        }
    }
}
