/*
 * Decides whether a layout folder is incomplete by checking for required files and subfolders. The
 * header and web project overloads both resolve to a folder path and call the path overload.
 */
using System.Linq;
using ZetaLongPaths;
using NorvoFen.RuntimeBusinessLogic.Template.Layouts.HeaderInformation;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.TemplateWebbingConnection;

namespace NorvoFen.RuntimeBusinessLogic.Template.Layouts
{
    public static class IncompleteLayoutHelper 
    {
        public static bool IsLayoutIncomplete(LayoutHeaderInformation layout)
        {
            string layoutFolderPath = layout.BaseFolderPath;

            return IsLayoutIncomplete(
                layoutFolderPath
            );
        }

        /// <summary>
        /// Incomplete when the top folder has no *.zptpl file or lacks a _media or templates
        /// subfolder. When those exist and a variants folder is present, the result is true if any
        /// *.xml entry there has a Length of 1024 or less. Without a variants folder, a layout that
        /// passes the first checks is complete.
        /// </summary>
        public static bool IsLayoutIncomplete(string layoutFolderPath)
        {
            // if this missing at minimum, it is a broken layout
            if (ZlpIOHelper.GetFiles(layoutFolderPath, "*.zptpl").Length > 0
                && ZlpIOHelper.DirectoryExists(
                    ZlpPathHelper.Combine(layoutFolderPath, "_media"))
                && ZlpIOHelper.DirectoryExists(
                    ZlpPathHelper.Combine(layoutFolderPath, "templates")))
            {
                var variantFolderPath = ZlpPathHelper.Combine(
                    layoutFolderPath,
                    "variants");
                if (ZlpIOHelper.DirectoryExists(variantFolderPath))
                {
                    return ZlpIOHelper.GetFiles(variantFolderPath, "*.xml").Any(
                        variantsFilePath => variantsFilePath.Length <= 1024
                    );
                }
            } else
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Null projects, widget projects and projects without a defined, existing layout are
        /// reported as complete (false).
        /// </summary>
        public static bool IsLayoutIncomplete(WebProject webProject)
        {
            if (webProject != null
                && !webProject.IsWidgetWebProject
                && webProject.SettingsLayout.IsLayoutDefined
                && webProject.SettingsLayout.ExistsLayout)
            {
                var layoutHeader = new LayoutHeaderInformation();
                layoutHeader.LoadFromFolder(webProject.SettingsLayout.LayoutFolderPath);

                return IsLayoutIncomplete(
                    layoutHeader
                );
            }

            return false;
        }
    }
}
