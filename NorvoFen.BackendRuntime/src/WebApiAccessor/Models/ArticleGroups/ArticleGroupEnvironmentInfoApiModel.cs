/*
 * Describes the calling environment sent with an article-group download request: runtime, OS, UI
 * language, version, license, PC and culture details, and process bitness.
 */
using System;

namespace NorvoFen.BackendRuntime.WebApiAccessor.Models.ArticleGroups
{
    public sealed class ArticleGroupEnvironmentInfoApiModel
    {
        public string NetVersion { get; set; }
        public string OS { get; set; }
        public string UsedUILanguage3 { get; set; }
        public DateTime VersionDate { get; set; }
        public string VersionNo { get; set; }
        public string LicenseKey { get; set; }
        public string LicenseName { get; set; }
        public string PCID { get; set; }
        /// <summary>
        /// Cultures are sent as int LCID values, not culture names.
        /// </summary>
        public int CurrentCultureLCID { get; set; }
        public int CurrentUICultureLCID { get; set; }
        public bool Is64BitProcess { get; set; }
        public bool Is64BitOperatingSystem { get; set; }
    }
}
