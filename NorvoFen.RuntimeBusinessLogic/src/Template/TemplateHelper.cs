/*
 * Maps lowercase keywords onto grid, grid template and item template enum values, and finds the
 * template file a page uses. The three converters are independent. Each lowercases its input with
 * the invariant culture and falls back to an Unknown member for any word it does not list.
 * GetPageTemplateFilePath takes a name from the page, then from its project folder, then uses
 * "default". It then asks the template project's file manager for files with that name and any
 * extension.
 */
using System;
using System.IO;
using ZetaLongPaths;
using NorvoFen.RuntimeBusinessLogic.Properties;
using NorvoFen.RuntimeBusinessLogic.Template.Core.Entities;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;

namespace NorvoFen.RuntimeBusinessLogic.Template
{
    public static class TemplateHelper
    {
        public static GridType GetHtmlGridDefinitionGridTypeByString(string str)
        {
            // Matching ignores case, so "TopMenu_Item" becomes "topmenu_item" and yields
            // TopMenuItem. A null string throws a NullReferenceException here.
            switch (str.ToLowerInvariant())
            {
                case "area":return GridType.Area;
                case "menu":return GridType.Menu;
                case "topmenu_item":return GridType.TopMenuItem;
                case "xmenu": return GridType.XMenu;
                case "toc": return GridType.Toc;
                case "path": return GridType.Path;
                // The keyword "data" does not share its name with the enum member it selects.
                case "data": return GridType.WebArticleOverview;
                case "database": return GridType.Database;
            }

            // Any string not listed above, including an empty one, ends here.
            return GridType.Unknown;
        }

        public static GridTemplate.GridTemplateType GetGridTemplateTypeByString(string str)
        {
            switch (str.ToLowerInvariant())
            {
                case "area": return GridTemplate.GridTemplateType.Area;
                case "navigation": return GridTemplate.GridTemplateType.Navigation;
                // The grid template keyword for an overview is "overview", while the grid type
                // keyword is "data".
                case "overview": return GridTemplate.GridTemplateType.WebArticleOverview;
                case "toc": return GridTemplate.GridTemplateType.Toc;
                case "database": return GridTemplate.GridTemplateType.Database;
                case "form": return GridTemplate.GridTemplateType.Form;
            }

            return GridTemplate.GridTemplateType.Unknown;
        }

        /// <summary>
        /// This uses the same keywords as the grid template converter, except that "article"
        /// replaces "area".
        /// </summary>
        public static ItemTemplateType GetItemTemplateTypeByString(string str)
        {
            switch (str.ToLowerInvariant())
            {
                case "article": return ItemTemplateType.Article;
                case "navigation": return ItemTemplateType.Navigation;
                case "overview": return ItemTemplateType.WebArticleOverview;
                case "toc": return ItemTemplateType.Toc;
                case "database": return ItemTemplateType.Database;
                case "form": return ItemTemplateType.Form;
            }

            return ItemTemplateType.Unknown;
        }

        /// <summary>
        /// The template file of a page: the page's own template name, else its project folder's, else
        /// "default"; any extension. Throws a TemplateException when no file of the project matches.
        /// </summary>
        public static ZlpFileInfo GetPageTemplateFilePath(WebPage page, TemplateProject templateProject)
        {
            // A null page leaves the name empty, so the lookup falls through to the "default"
            // mask.
            var templateFileName = page == null ? string.Empty : page.TemplateFile;

            // The project folder's template is consulted only when the page names none of its own.
            if (string.IsNullOrEmpty(templateFileName) && page?.ProjectFolder != null)
            {
                templateFileName = page.ProjectFolder.TemplateFile;
            }

            string templateFileNameMask;
            if (string.IsNullOrEmpty(templateFileName))
            {
                if (templateProject == null)
                {
                    throw new TemplateException(Resources.Str_TemplateProjectsManager_NoTemplateInTheProject);
                }
                templateFileNameMask = "default.*";
            }
            else
            {
                // For example, TemplateFile "news" gives the mask "news.*", which matches any
                // extension such as news.html.
                templateFileNameMask = templateFileName + ".*";
            }

            var allTemplateFilePaths = templateProject.TemplateFileManager.GetFilePaths(templateFileNameMask);
            if (allTemplateFilePaths.Length > 0)
            {
                // When several files match, the first one returned by GetFilePaths wins.
                return allTemplateFilePaths[0];
            }

            throw new TemplateException(
                string.Format(Resources.Str_TemplateProjectsManager_TemplateFileNotFound, templateFileNameMask));
        }
    }
} 
