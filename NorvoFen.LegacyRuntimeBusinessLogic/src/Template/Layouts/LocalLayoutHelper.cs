using System;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts
{

    /// <summary>
    /// Vermittelt, ob das Layout innerhalb eines Webprojektes liegt.
    /// </summary>
    public static class LocalLayoutHelper
    {
        /// <summary>
        /// Prüft, ob das angegebene Layout im Webprojektverzeichnis liegt.
        /// </summary>
        /// <param name="webProject"></param>
        /// <param name="layoutBaseFolderPath"></param>
        /// <returns></returns>
        public static bool IsLocalLayout(WebProject webProject, string layoutBaseFolderPath)
        {
            // Without a project or a folder path, a layout does not count as local.
            if (webProject == null || string.IsNullOrEmpty(layoutBaseFolderPath))
            {
                return false;
            }

            // The trailing separator is trimmed so the check also matches a layout path given
            // without it.
            string webProjectFolder = webProject.SettingsGeneral.TryGetProjectRoot().FullName.TrimEnd(new char[] { '\\', '/' });

            // This is a plain case-insensitive prefix check, so a sibling folder whose name starts
            // with the project folder name also passes.
            return layoutBaseFolderPath.StartsWith(webProjectFolder, StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Prüft, ob die angegebenen Paths im Webprojektverzeichnis liegen.
        /// </summary>
        /// <param name="webProject"></param>
        /// <param name="layout"></param>
        /// <returns></returns>
        public static bool IsLocalLayout(WebProject webProject, Layout layout)
        {
            if (webProject == null || layout == null)
            {
                return false;
            }

            string webProjectFolder = webProject.SettingsGeneral.TryGetProjectRoot().FullName.TrimEnd(new char[] { '\\', '/' });

            return layout.BaseFolderPath.FullName.StartsWith(webProjectFolder, StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Prüft, ob das angegebene Layout im Webprojektverzeichnis liegt.
        /// </summary>
        /// <param name="webProject"></param>
        /// <returns></returns>
        public static bool IsLocalLayout(WebProject webProject)
        {
            // Without a defined and existing layout the result is false.
            if (webProject != null)
            {
                if (webProject.SettingsLayout.IsLayoutDefined)
                {
                    if (webProject.SettingsLayout.ExistsLayout)
                    {
                        string webProjectFolder = webProject.SettingsGeneral.TryGetProjectRoot().FullName.TrimEnd(new char[] { '\\', '/' });

                        return webProject.SettingsLayout.LayoutFolderPath.StartsWith(webProjectFolder, StringComparison.InvariantCultureIgnoreCase);
                    }
                }
            }
            return false;
        }
    }
}
