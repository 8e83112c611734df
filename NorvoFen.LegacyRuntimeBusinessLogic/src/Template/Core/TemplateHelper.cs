using NorvoFen.RuntimeBase.Sys.ShellLink;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using ZetaLongPaths;
using NorvoFen.LegacyRuntimeBase.Model;
using NorvoFen.LegacyRuntimeBase.Sys;
using NorvoFen.LegacyRuntimeBase.Sys.ShellLink;
using NorvoFen.LegacyRuntimeBusinessLogic.Properties;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Core.Entities;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Template.Core
{
    public static class TemplateHelper
    {
        /// <summary>
        /// Converts a grid definition grid type string to its corresponding <see cref="GridType"/>
        /// </summary>
        public static GridType GetHtmlGridDefinitionGridTypeByString(string str)
        {
            // Matching ignores case; a null argument throws, and unknown strings give
            // GridType.Unknown. "data" maps to WebArticleOverview.
            switch (str.ToLowerInvariant())
            {
                case "area":
                    return GridType.Area;

                case "menu":
                    return GridType.Menu;

                case "topmenu_item":
                    return GridType.TopMenuItem;

                case "xmenu":
                    return GridType.XMenu;

                case "toc":
                    return GridType.Toc;

                case "path":
                    return GridType.Path;

                case "data":
                    return GridType.WebArticleOverview;

                case "database":
                    return GridType.Database;

                default:
                    return GridType.Unknown;
            }
        }

        /// <summary>
        /// Converts a grid definition template type string to its corresponding <see cref="GridTemplate.GridTemplateType"/>
        /// </summary>
        public static GridTemplate.GridTemplateType GetGridTemplateTypeByString(string str)
        {
            // Matching ignores case; a null argument throws, and unknown strings give Unknown.
            // "overview" maps to WebArticleOverview.
            switch (str.ToLowerInvariant())
            {
                case "area":
                    return GridTemplate.GridTemplateType.Area;

                case "navigation":
                    return GridTemplate.GridTemplateType.Navigation;

                case "overview":
                    return GridTemplate.GridTemplateType.WebArticleOverview;

                case "toc":
                    return GridTemplate.GridTemplateType.Toc;

                case "database":
                    return GridTemplate.GridTemplateType.Database;

                case "form":
                    return GridTemplate.GridTemplateType.Form;

                default:
                    return GridTemplate.GridTemplateType.Unknown;
            }
        }


        /// <summary>
        /// Converts a template type string to its corresponding <see cref="ItemTemplateType"/>
        /// </summary>
        public static ItemTemplateType GetItemTemplateTypeByString(string str)
        {
            // Matching ignores case; a null argument throws, and unknown strings give Unknown.
            switch (str.ToLowerInvariant())
            {
                case "article":
                    return ItemTemplateType.Article;

                case "navigation":
                    return ItemTemplateType.Navigation;

                case "overview":
                    return ItemTemplateType.WebArticleOverview;

                case "toc":
                    return ItemTemplateType.Toc;

                case "database":
                    return ItemTemplateType.Database;

                case "form":
                    return ItemTemplateType.Form;

                default:
                    return ItemTemplateType.Unknown;
            }
        }

        /// <summary>
        /// Checks if a given path is a template path.
        /// </summary>
        public static bool IsValidTemplatePath(ZlpFileOrDirectoryInfo path)
        {
            try
            {
                // A path counts as a template only if it exists and its directory holds the fixed
                // configuration file.
                return path.Exists
                       && path.Directory.Exists
                       &&
                       path.Combine(
                           TemplateProjectSettings.GetFixConfigurationFileName(path.Directory)).File.Exists;
            }
            catch (NotSupportedException)
            {
                return false;
            }
            catch (PathTooLongException)
            {
                return false;
            }
        }

        /// <summary>
        /// Gets a list of all valid template paths found in <paramref name="rootDirectory"/>.
        /// This method is not recursive.
        /// Not existing paths will not be returned.
        /// </summary>
        public static IEnumerable<ZlpFileOrDirectoryInfo> GetOpenableTemplatesPathList(ZlpFileOrDirectoryInfo rootDirectory)
        {
            return GetOpenableTemplatesPathList(rootDirectory, new HashSet<string>(StringComparer.OrdinalIgnoreCase));
        }

        private static IEnumerable<ZlpFileOrDirectoryInfo> GetOpenableTemplatesPathList(ZlpFileOrDirectoryInfo rootDirectory, HashSet<string> visitedFolders)
        {
            visitedFolders.Add(rootDirectory.FullName.TrimEnd('\\', '/'));
            var retVal = new List<ZlpFileOrDirectoryInfo>();

            // Checks only the direct subfolders; those that are not templates are skipped.
            foreach (var dir in rootDirectory.Directory.GetDirectories())
            {
                if (IsValidTemplatePath(new ZlpFileOrDirectoryInfo(dir)))
                {
                    retVal.Add(new ZlpFileOrDirectoryInfo(dir));
                }
            }

            // Shortcut files are followed to their target folder, and that folder's direct
            // subfolders are searched the same way. Shortcuts there are followed in turn, except
            // to folders already searched, so shortcuts that point at each other end the search.
            var shortcuts = rootDirectory.Directory.GetFiles("*.lnk");
            foreach (var shortcutFile in shortcuts)
            {
                var shortcut = new ShellShortcut(shortcutFile.FullName);
                var targetFolder = new ZlpFileOrDirectoryInfo(shortcut.Path);
                if (targetFolder.Directory.Exists && visitedFolders.Add(targetFolder.FullName.TrimEnd('\\', '/')))
                {
                    var childRetVal = GetOpenableTemplatesPathList(targetFolder, visitedFolders);
                    if (childRetVal != null)
                    {
                        retVal.AddRange(childRetVal);
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// Gets the .Template file path of a certain page
        /// </summary>
        public static ZlpFileInfo GetPageTemplateFilePath(WebPage page, TemplateProject templateProject)
        {
            // The template name comes from the page first, then from the page's project folder,
            // and otherwise falls back to "default".
            var templateFileName = page == null ? string.Empty : page.TemplateFile;

            if (string.IsNullOrEmpty(templateFileName) && page != null)
            {
                var projectFolder = page.ProjectFolder;

                if (!EmptyHelper.IsNullOrEmpty(projectFolder))
                {
                    templateFileName = projectFolder.TemplateFile;
                }
            }

            string templateFileNameMask;
            if (string.IsNullOrEmpty(templateFileName))
            {
                // Without a template project no file can be looked up, so this fails early. A
                // named template with a null project throws a NullReferenceException at the lookup
                // below instead.
                if (templateProject == null)
                {
                    throw new TemplateException(
                        Resources.Str_TemplateProjectsManager_NoTemplateInTheProject);
                }
                templateFileNameMask = "default.*";
            }
            else
            {
                // Any extension is allowed; e.g. the name "home" gives the mask "home.*".
                templateFileNameMask = templateFileName + ".*";
            }

            var allTemplateFilePaths =
                templateProject.TemplateFileManager.GetFilePaths(templateFileNameMask);

            if (allTemplateFilePaths.Length > 0)
            {
                // When several files match, the first path returned wins.
                return allTemplateFilePaths[0];
            }

            throw new TemplateException(
                string.Format(Resources.Str_TemplateProjectsManager_TemplateFileNotFound,
                              templateFileNameMask));
        }

        /// <summary>
        /// Gets the .Template file contents of a certain page.
        /// If no template is specified in the page, the project's directory will be searched for a file "default".
        /// </summary>
        public static IEnumerable<string> GetPageTemplateFileContents(WebPage page,
                                                                      TemplateProject templateProject)
        {
            var retVal = new List<string>();

            // Throws TemplateException if no template file matches. The result always holds
            // exactly one string, the whole file text.
            var file = GetPageTemplateFilePath(page, templateProject);

            Encoding encoding;
            var fileContent = UnicodeString.ReadTextFile(file, out encoding);

            retVal.Add(fileContent);

            return retVal.ToArray();
        }
    }
}
