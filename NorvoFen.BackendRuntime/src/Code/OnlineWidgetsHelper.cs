/*
 * Reads widget.json from a widget folder into a WidgetConfigurationInfo, in the same way as the
 * layout reader. It parses the settings id, minLic and three version fields, takes the folder name
 * from the directory path, and returns null when the file is missing. It also marks the widget as
 * deprecated by looking for a fixed folder segment in the file path. readJsonPathValue returns
 * null for a missing key and an empty string for a JSON null, so only keys that are present get
 * parsed.
 */
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using Ralvenor.VoyagerLibrary.Tools;
using ZetaLongPaths;

namespace NorvoFen.BackendRuntime.Code
{
    public static class OnlineWidgetsHelper
    {
        public static WidgetConfigurationInfo GetWidgetConfigurationInfos(string widgetFolderPath)
        {
            string widgetPath = Path.Combine(widgetFolderPath, "widget.json");
            Ralvenor.VoyagerLibrary.Logging.LogCentral.Current.LogInfo(string.Format("Widget file path: '{0}'.", widgetPath));
            if (!string.IsNullOrEmpty(widgetPath) && File.Exists(widgetPath))
            {
                string json = File.ReadAllText(widgetPath);
                JObject obj = JObject.Parse(json);

                WidgetConfigurationInfo result = new WidgetConfigurationInfo();
                result.WidgetID = readJsonPathValue(obj, @"$.settings.id");
                // The check runs on the full file path with the backslashes included, so it
                // matches only when that folder sits between two backslash separators.
                result.IsDeprecated = widgetPath.ContainsNoCase(@"\_deprectated\");

                string value = readJsonPathValue(obj, @"$.settings.minLic");
                int minLic;
                if (value != null)
                {
                    // A missing key leaves 0, and an unparseable or JSON-null value also sets 0.
                    result.MinLic = int.TryParse(value, out minLic) ? minLic : 0;
                }

                value = readJsonPathValue(obj, @"$.settings.version");
                Version version;
                if (value != null)
                {
                    result.Version = Version.TryParse(value, out version) ? version : null;
                }
                else
                {
                    // Setting null here matches what a missing key leaves in the other two version
                    // fields.
                    result.Version = null;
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

                // The folder name comes from the directory path itself, not from any JSON setting.
                result.WidgetFolderName = new ZlpDirectoryInfo(widgetFolderPath).Name;

                return result;
            }

            return null;
        }

        private static string readJsonPathValue(JToken json, string path)
        {
            JToken jtoken = json.SelectToken(path);
            if (jtoken == null)
            {
                return null;
            }

            // The cast expects the path to reach a scalar; an object or array at the path would
            // throw InvalidCastException.
            JValue val = (JValue)jtoken;
            if (val.Value != null)
            {
                return val.Value.ToString();
            }

            return string.Empty;
        }

        public class WidgetConfigurationInfo
        {
            public string WidgetID { get; set; }
            public string WidgetFolderName { get; set; }
            public Version Version { get; set; }
            public Version MinAppVersion { get; set; }
            public Version MaxAppVersion { get; set; }
            public int MinLic { get; set; }
            /// <summary>
            /// Set only from the path check, not from widget.json.
            /// </summary>
            public bool IsDeprecated { get; set; }
        }
    }
}
