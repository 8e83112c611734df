/*
 * Decides whether bundles must be rebuilt by comparing a hash of the project's used and active
 * style names with the hash stored per output flavor in the project's dynamic settings. Callers
 * check MustCreateBundles, build the bundles, then call MarkBundlesAsCreated, which stores the
 * current hash and flushes the settings so the next check matches.
 */
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Bundling.Rendering.Caching
{
    public sealed class BundleRenderCacheDirtyController
    {
        WebProject _project;
        /// <summary>
        /// Combined with the flavor name, e.g. UsedWidgetStylesOutput, so each output flavor tracks
        /// its own stored hash.
        /// </summary>
        const string KeyUsedWidgetStyles = "UsedWidgetStyles";

        public BundleRenderCacheDirtyController(WebProject project)
        {
            _project = project;
        }

        public bool MustCreateBundles(OutputFlavor outputFlavor, out string reason)
        {
            if (GetCurrentUsedWidgetsHashCode() != GetPreviouslyUsedWidgetsHashCode(outputFlavor))
            {
                reason = "Art der verwendeten Widgets hat sich geändert.";
                return true;
            }
            reason = string.Empty;
            return false;
        }

        public void MarkBundlesAsCreated(OutputFlavor outputFlavor)
        {
            StoreCurrentUsedWidgetsHashCode(outputFlavor);
            _project.SettingsDynamic.Flush();
        }

        int GetCurrentUsedWidgetsHashCode()
        {
            var all = _project.StyleManager.GetAllUsedAndActiveStyleNames();
            if (all.Length == 0) return 0;
            // Names are joined in the order returned, so the same styles in a different order
            // count as a change; no styles at all hash to 0.
            return GetStableHashCode(string.Join(",", all));
        }

        /// <summary>
        /// 32-bit FNV-1a over the string's UTF-16 chars; unlike string.GetHashCode the value is the
        /// same in every process, so it can be stored and compared on a later run.
        /// </summary>
        static int GetStableHashCode(string text)
        {
            unchecked
            {
                var hash = (int)2166136261;
                foreach (var c in text)
                {
                    hash = (hash ^ c) * 16777619;
                }
                return hash;
            }
        }

        int GetPreviouslyUsedWidgetsHashCode(OutputFlavor outputFlavor)
        {
            // default = -1 so that the first usage after project creation never matches
            // the current hash code and the bundles get created.
            return ConvertHelper.ToInt32(_project.SettingsDynamic[KeyUsedWidgetStyles + outputFlavor.ToString()], -1);
        }

        void StoreCurrentUsedWidgetsHashCode(OutputFlavor outputFlavor)
        {
            _project.SettingsDynamic[KeyUsedWidgetStyles + outputFlavor.ToString()] = GetCurrentUsedWidgetsHashCode();
        }
    }

    public static class BundleRenderCacheDirtyControllerExtensions
    {
        public static BundleRenderCacheDirtyController GetBundleRenderCacheDirtyController(this WebProject webProject)
        {
            return new BundleRenderCacheDirtyController(webProject);
        }
    }
}
