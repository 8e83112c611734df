/*
 * Serialises bundle source descriptions back into the JSON array shape AssetsLoader reads. Each
 * entry is first passed through BundleHelper.DeNormalize. fileName and mode are always written,
 * while media, ignores, order and dependencies are added only when they differ from what the
 * loader produces when they are absent.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.Layouts.Bundling.Rendering;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Assets
{
    internal static class AssetsWriter
    {
        public static JArray WriteAssetsToObject(IEnumerable<BundleSourceInfo> assets)
        {
            var ja = new JArray();
            foreach (var asset in assets.Select(i => BundleHelper.DeNormalize(i)))
            {
                var p2 = new JObject();
                p2.Add(new JProperty("fileName", asset.OriginalRelativeFilePath));
                p2.Add(new JProperty("mode", asset.BundleMode.ToString()));

                if (!string.IsNullOrEmpty(asset.Media))
                {
                    p2.Add(new JProperty("media", asset.Media));
                }
                // An empty ignores array is dropped as well as null, so it comes back as null on
                // load.
                if (asset.Ignores != null && asset.Ignores.Length > 0)
                {
                    p2.Add(new JProperty("ignores", makeIgnores(asset.Ignores)));
                }
                // The default order is left out; the loader falls back to the same value.
                if (asset.OrderPosition != BundleSourceInfo.DefaultOrderPosition)
                {
                    p2.Add(new JProperty("order", asset.OrderPosition));
                }
                if (asset.Dependencies != BundleDependencies.None)
                {
                    p2.Add(new JProperty("dependencies", makeDependencies(asset.Dependencies)));
                }
                ja.Add(p2);
            }
            return ja;
        }

        /// <summary>
        /// Each part returned by EnumHelper.DecomposeEnum becomes one array item, matching the
        /// loader's per-item parse.
        /// </summary>
        private static object makeDependencies(BundleDependencies dependencies)
        {
            return new JArray(EnumHelper.DecomposeEnum(dependencies).Cast<object>().ToArray());
        }

        /// <summary>
        /// One entry is written as a bare string, which the loader's single-string branch turns
        /// back into a one-element array.
        /// </summary>
        private static object makeIgnores(IList<string> ignores)
        {
            if (ignores.Count == 1)
            {
                return ignores[0];
            }
            return new JArray(ignores);
        }
    }
}
