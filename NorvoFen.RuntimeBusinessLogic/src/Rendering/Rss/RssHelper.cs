/*
 * Stores a per-project WantDeleteRss flag in the project's dynamic settings; reading converts the
 * stored value with ConvertHelper.ToBoolean, and writing flushes the settings at once.
 */
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using Ralvenor.VoyagerLibrary.Common;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Rss
{
    public static class RssHelper
    {
        #region fields

        private const string Key = "WantDeleteRss";

        #endregion

        public static bool GetWantDeleteRss(WebProject webProject)
        {
            return ConvertHelper.ToBoolean(webProject.SettingsDynamic[Key]);
        }

        public static void SetWantDeleteRss(WebProject webProject, bool want)
        {
            webProject.SettingsDynamic[Key] = want;
            webProject.SettingsDynamic.Flush();
        }
    }
}
