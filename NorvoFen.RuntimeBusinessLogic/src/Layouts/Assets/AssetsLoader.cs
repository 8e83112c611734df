/*
 * Turns a JSON array of asset entries into bundle source descriptions. LoadAssets reads each
 * object's properties by case-insensitive name and converts the dependencies and ignores values
 * through two private parsers. It passes every built BundleSourceInfo through
 * BundleHelper.Normalize before collecting it, with the JSON file's folder as its base path. A
 * null array yields an empty list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using ZetaShortPaths;
using NorvoFen.RuntimeBase.Sys.Json;
using NorvoFen.RuntimeBusinessLogic.Layouts.Bundling.Core;
using NorvoFen.RuntimeBusinessLogic.Layouts.Bundling.Rendering;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Assets
{
    internal static class AssetsLoader
    {
        public static IEnumerable<BundleSourceInfo> LoadAssets(JArray assets, string loadedFromJsonFolderPath)
        {
            var result = new List<BundleSourceInfo>();
            if (assets != null)
            {
                // Children<JObject>() yields only object elements, so strings or numbers placed
                // directly in the array are passed over.
                foreach (var jasset in assets.Children<JObject>())
                {
                    var props = jasset.Properties().ToArray();
                    // First throws when an entry has no fileName or no mode property; the mode may
                    // still be null or empty, which then selects Copy below.
                    var fileName = props.First(p => p.Name.EqualsNoCase("fileName")).Value.ToObject<string>();
                    var mode = props.First(p => p.Name.EqualsNoCase("mode")).Value.ToObject<string>();
                    var media = props.FirstOrDefault(p => p.Name.EqualsNoCase("media")).GetString(string.Empty);
                    // A missing order gives the default order, and AssetsWriter omits it on write.
                    var order = props.FirstOrDefault(p => p.Name.EqualsNoCase("order")).GetInt32(BundleSourceInfo.DefaultOrderPosition);
                    // Either spelling is accepted, and when both are present the one listed first
                    // wins; AssetsWriter emits the plural form.
                    var ignore = props.FirstOrDefault(p => p.Name.EqualsNoCase("ignore") || p.Name.EqualsNoCase("ignores"));
                    var dependencies = parseDependencies(props.FirstOrDefault(p => p.Name.EqualsNoCase("dependencies")));

                    result.Add(BundleHelper.Normalize(new BundleSourceInfo
                    {
                        BundleMode = string.IsNullOrEmpty(mode)
                            ? BundleMode.Copy
                            : BundleModeHelper.Convert(mode),
                        OriginalRelativeFilePath = fileName,
                        BaseFolderPath = loadedFromJsonFolderPath,
                        Media = media,
                        Ignores = parseIgnores(ignore),
                        OrderPosition = order,
                        Dependencies = dependencies,
                    }));
                }
            }
            return result;
        }

        /// <summary>
        /// Each array item is parsed case-insensitively as a BundleDependencies name and OR-ed into
        /// the result, so two names give the union of both flags. A missing property or a non-array
        /// value gives None, while an unknown name makes Enum.Parse throw.
        /// </summary>
        private static BundleDependencies parseDependencies(JProperty prop)
        {
            if (prop == null)
            {
                return BundleDependencies.None;
            }
            var token = prop.Value as JArray;
            if (token == null)
            {
                return BundleDependencies.None;
            }
            var dependencies = BundleDependencies.None;
            foreach (var jitem in token)
            {
                var dependency = jitem.ToObject<string>();
                dependencies |= (BundleDependencies)Enum.Parse(typeof(BundleDependencies), dependency ?? string.Empty, true);
            }
            return dependencies;
        }

        /// <summary>
        /// A JSON array becomes one string per item, a single string becomes a one-element array,
        /// and a missing property gives null.
        /// </summary>
        private static string[] parseIgnores(JProperty prop)
        {
            if (prop == null)
            {
                return null;
            }
            var token = prop.Value as JArray;
            if (token != null)
            {
                return token.Cast<JValue>().Select(value => value.ToObject<string>()).ToArray();
            }
            var one = prop.GetString(null);
            if (one != null)
            {
                return new[] { one };
            }
            return null;
        }
    }
}
