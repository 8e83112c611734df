/*
 * Decides whether a style folder lacks its widget definition by looking only at the top-level
 * files in that folder.
 */
using System.IO;
using System.Linq;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles
{
    public static class IncompleteArticleStyleHelper
    {
        /// <summary>
        /// Styles without a recorded folder, or whose folder no longer exists, are reported as
        /// complete (false).
        /// </summary>
        public static bool IsArticleStyleIncomplete(WebArticleStyle articleStyle)
        {
            if (articleStyle?.LoadedFromJsonFolderPath == null)
            {
                return false;
            }

            if (!articleStyle.LoadedFromJsonFolderPath.SafeDirectoryExists())
            {
                return false;
            }

            return IsArticleStyleIncomplete(new DirectoryInfo(articleStyle.LoadedFromJsonFolderPath));
        }

        /// <summary>
        /// A null or missing folder gives false. A folder with zero or one file always counts as
        /// incomplete, even if that single file is widget.json. With two or more files, it is
        /// incomplete only when none is named widget.json, ignoring case.
        /// </summary>
        public static bool IsArticleStyleIncomplete(DirectoryInfo articleStyleFolderPath)
        {
            if (articleStyleFolderPath == null)
            {
                return false;
            }

            if (!articleStyleFolderPath.SafeDirectoryExists())
            {
                return false;
            }

            var files = articleStyleFolderPath.GetFiles().ToArray();
            if (files.Length > 1)
            {
                return !files.Any(file => file.Name.EqualsNoCase("widget.json"));
            }

            return true;
        }
    }
}
