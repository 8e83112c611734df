/*
 * Finds and strips conditional page-title blocks in the HTML templates of a project's layout.
 * HasShowPageTitleAttributeInDefault reports whether any *.html file in the layout's templates
 * folder mentions show_pagetitle. RemovePageTitleFromDefault uses that check as a gate. It then
 * removes each matching if-block from every such file and writes back only the files whose text
 * changed.
 */
#region -using directives--------------------------------------------------------
using System;
using System.Diagnostics;
using System.Text.RegularExpressions;
using ZetaLongPaths;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts;
#endregion ---------------------------------------------------------------------

namespace NorvoFen.LegacyRuntimeBusinessLogic.Upgrading.Web.Core.FromV12.PageHeadlineConverter
{
    static class HeadlineHelper
    {
        public static bool HasShowPageTitleAttributeInDefault(WebProject project)
        {
            var templatesFolderPath = ZlpPathHelper.Combine(project.SettingsLayout.LayoutFolderPath, "templates");
            if (ZlpIOHelper.DirectoryExists(templatesFolderPath))
            {
                var files = ZlpIOHelper.GetFiles(templatesFolderPath, "*.html");
                foreach (var file in files)
                {
                    var content = ZlpIOHelper.ReadAllText(file.FullName);
                    // The match is whole-word and ignores case. "Show_PageTitle" and
                    // "data-show_pagetitle" match. "show_pagetitle2" does not, because the digit
                    // leaves no word boundary.
                    if (content != null && Regex.IsMatch(content, @"\bshow_pagetitle\b", RegexOptions.IgnoreCase))
                    {
                        return true;
                    }
                }
                return false;
            }
            return false;
        }

        public static void RemovePageTitleFromDefault(WebProject project)
        {
            // The folder is scanned once for this check and again for the rewrite below.
            if (HasShowPageTitleAttributeInDefault(project))
            {
                var templatesFolderPath = ZlpPathHelper.Combine(project.SettingsLayout.LayoutFolderPath, "templates");
                if (ZlpIOHelper.DirectoryExists(templatesFolderPath))
                {
                    var files = ZlpIOHelper.GetFiles(templatesFolderPath, "*.html");
                    foreach (var file in files)
                    {
                        var content = ZlpIOHelper.ReadAllText(file.FullName);
                        if (!string.IsNullOrEmpty(content))
                        {
                            var newContent = doRemove(content);
                            // Files whose text is unchanged are not written.
                            if (newContent != content)
                            {
                                ZlpIOHelper.WriteAllText(file.FullName, newContent);
                            }
                        }
                    }
                }
            }
        }

        private static string doRemove(string content)
        {
            // Lazy matching takes the span from an "<$ if" whose tag holds show_pagetitle up to the
            // first "<$ end if $>" after it; without Singleline, "." does not match line breaks, so
            // only blocks on a single line are removed.
            var match = Regex.Match(content, @"<\$\s+if(?:(?!\$>).)+?show_pagetitle.+?<\$\s*end\s+if\s*\$>", RegexOptions.IgnoreCase);
            // Only the first match is traced, while Replace below removes every match. For
            // example, "<$ if show_pagetitle $><h1>Title</h1><$ end if $>" on one line is removed
            // whole. "<$if" with no whitespace after "<$" is not matched.
            if (match.Success)
            {
                Trace.TraceInformation(match.Value);
            }

            var newContent = Regex.Replace(content, @"<\$\s+if(?:(?!\$>).)+?show_pagetitle.+?<\$\s*end\s+if\s*\$>", string.Empty, RegexOptions.IgnoreCase);
            return newContent;
        }

    }
}
