/*
 * Reads layout.json inside a layout folder and copies its settings id, minLic, version,
 * minAppVersion and maxAppVersion into a LayoutConfigurationInfo, together with the folder's own
 * name. The path is logged before the existence check, and a missing file gives null instead of an
 * exception. readJsonPathValue resolves each JSON path and returns null for a missing key, so each
 * setting is parsed only when its key is present.
 */
using System;
using System.IO;
using Newtonsoft.Json.Linq;

namespace NorvoFen.BackendRuntime.Code
{
    public static class OnlineLayoutsHelper
    {
        public static LayoutConfigurationInfo GetLayoutConfigurationInfos(string layoutFolderPath)
        {
            string layoutPath = Path.Combine(layoutFolderPath, "layout.json");
            Ralvenor.VoyagerLibrary.Logging.LogCentral.Current.LogInfo(string.Format("Layout file path: '{0}'.", layoutPath));
            // A folder without layout.json gives null. A file that exists but holds invalid JSON
            // makes JObject.Parse throw.
            if (!string.IsNullOrEmpty(layoutPath) && File.Exists(layoutPath))
            {
                string json = File.ReadAllText(layoutPath);
                JObject obj = JObject.Parse(json);

                LayoutConfigurationInfo result = new LayoutConfigurationInfo();
                result.LayoutID = readJsonPathValue(obj, @"$.settings.id");

                string value = readJsonPathValue(obj, @"$.settings.minLic");
                int minLic;
                if (value != null)
                {
                    // A present but unparseable value sets 0, and this includes the empty string
                    // returned for a JSON null. A missing key leaves the default of 0.
                    result.MinLic = int.TryParse(value, out minLic) ? minLic : 0;
                }

                value = readJsonPathValue(obj, @"$.settings.version");
                Version version;
                if (value != null)
                {
                    // Version.TryParse needs at least major and minor parts, so "2" alone fails
                    // and stores null.
                    result.Version = Version.TryParse(value, out version) ? version : null;
                }

                value = readJsonPathValue(obj, @"$.settings.minAppVersion");
                Version minappVersion;
                if (value != null)
                {
                    result.MinAppVersion = Version.TryParse(value, out minappVersion) ? minappVersion : null;
                }

                value = readJsonPathValue(obj, @"$.settings.maxAppVersion");
                Version maxappVersion;
                if (value != null)
                {
                    result.MaxAppVersion = Version.TryParse(value, out maxappVersion) ? maxappVersion : null;
                }

                // Trailing separators are trimmed so the folder's own name is taken either way.
                result.LayoutFolderName = Path.GetFileName(layoutFolderPath.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar));

                return result;
            }

            return null;
        }

        /// <summary>
        /// Returns null when the path matches nothing and an empty string for a JSON null. The cast
        /// to JValue expects the path to reach a scalar, so an object or array there would throw
        /// InvalidCastException.
        /// </summary>
        private static string readJsonPathValue(JToken json, string path)
        {
            JToken jtoken = json.SelectToken(path);
            if (jtoken == null)
            {
                return null;
            }

            JValue val = (JValue)jtoken;
            if (val.Value != null)
            {
                return val.Value.ToString();
            }

            return string.Empty;
        }

        /// <summary>
        /// Fields that are never set stay null, or 0 for MinLic.
        /// </summary>
        public class LayoutConfigurationInfo
        {
            public string LayoutID { get; set; }
            public string LayoutFolderName { get; set; }
            public Version Version { get; set; }
            public Version MinAppVersion { get; set; }
            public Version MaxAppVersion { get; set; }
            public int MinLic { get; set; }
        }
    }
}
