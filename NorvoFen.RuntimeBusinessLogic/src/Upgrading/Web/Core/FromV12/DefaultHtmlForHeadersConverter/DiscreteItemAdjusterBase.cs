/*
 * Base for upgrade steps that rewrite the files of a web project's local layout folder. Adjust
 * walks four groups in a fixed order: *.html under templates, *.css under _media, *.zptpl and
 * template.xml in the layout folder itself, and configuration.xml under meta. Each non-empty file
 * goes to the subclass's matching Process method, and the result is written back only when it
 * differs. The storage passed in records each processed path, so a file is handled at most once
 * per storage. Subclasses build new content with Replace, which matches text loosely across
 * whitespace and case after renaming old area names.
 */
using System;
using System.Collections.Generic;
using ZetaLongPaths;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBusinessLogic.Upgrading.Template.Core.FromV10;
using NorvoFen.RuntimeBusinessLogic.Template.Layouts;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Tools;
using Ralvenor.VoyagerLibrary.Tools.Storage;
using Cancelable = Ralvenor.VoyagerLibrary.Common.IO.Cancelable;

namespace NorvoFen.RuntimeBusinessLogic.Upgrading.Web.Core.FromV12.DefaultHtmlForHeadersConverter
{
	using WebProject = NorvoFen.RuntimeBusinessLogic.Webbing.Projects.WebProject;
    internal abstract class DiscreteItemAdjusterBase
    {
        #region methods

        /// <summary>
        /// The subclass gets the file's text exactly as read. A null result is treated as empty
        /// text, and since the original was not empty, that clears the file. Unchanged text is not
        /// written back.
        /// </summary>
        public void Adjust(IPersistentPairStorage converterScopeStorage, Cancelable cancelable, WebProject project)
        {
            var htmlFilesFullNameList = getLayoutTemplateHtmlFiles(project);
            foreach (ZlpFileInfo file in htmlFilesFullNameList)
            {
                // Throws when cancellation has been requested; files written before that point
                // keep their new content.
                CancelHelper.CheckThrowCancel(cancelable);

                string oldRawHtml = file.ReadAllText();
                if (!string.IsNullOrEmpty(oldRawHtml) && checkSetCanProcessFile(file,converterScopeStorage))
                {
                    string newRawHtml = this.ProcessOneTemplateHtmlFile(project, oldRawHtml, file) ?? string.Empty;
                    if (oldRawHtml != newRawHtml)
                    {
                        ZlpIOHelper.WriteAllText(file.FullName, newRawHtml);
                    }
                }
            }

            var cssFilesFullNameList = getLayoutTemplateCssFiles(project);
            foreach (ZlpFileInfo file in cssFilesFullNameList)
            {
                CancelHelper.CheckThrowCancel(cancelable);

                string oldCss = file.ReadAllText();
                if (!string.IsNullOrEmpty(oldCss) && checkSetCanProcessFile(file, converterScopeStorage))
                {
                    string newRawCss = ProcessOneTemplateCssFile(project, oldCss, file) ?? string.Empty;
                    if (oldCss != newRawCss)
                    {
                        ZlpIOHelper.WriteAllText(file.FullName, newRawCss);
                    }
                }
            }

            var zptplFilesFullNameList = getLayoutTemplateZptplFiles(project);
            foreach (ZlpFileInfo file in zptplFilesFullNameList)
            {
                CancelHelper.CheckThrowCancel(cancelable);

                string oldZptpl = file.ReadAllText();
                if (!string.IsNullOrEmpty(oldZptpl) && checkSetCanProcessFile(file, converterScopeStorage))
                {
                    string newRawZptpl = ProcessOneTemplateZptplFile(project, oldZptpl, file) ?? string.Empty;
                    if (oldZptpl != newRawZptpl)
                    {
                        ZlpIOHelper.WriteAllText(file.FullName, newRawZptpl);
                    }
                }
            }

            var configurationFilesFullNameList = getLayoutTemplateConfigurationFiles(project);
            // Cancellation is not checked in this loop, so once it starts it runs to the end.
            foreach (ZlpFileInfo file in configurationFilesFullNameList)
            {
                string oldConfigurationXml = file.ReadAllText();
                if (!string.IsNullOrEmpty(oldConfigurationXml) && checkSetCanProcessFile(file, converterScopeStorage))
                {
                    string newRawConfigurationXml = ProcessOneTemplateConfigurationFile(project, oldConfigurationXml, file) ?? string.Empty;
                    if (oldConfigurationXml != newRawConfigurationXml)
                    {
                        ZlpIOHelper.WriteAllText(file.FullName, newRawConfigurationXml);
                    }
                }
            }
        }

        /// <summary>
        /// The key is built only from the full path, as
        /// 'discreteItemAdjuster-hasProcessedFile-&lt;full path&gt;', with no subclass name.
        /// Different adjusters sharing one storage therefore skip each other's files. The mark is
        /// persisted before the subclass runs, so a file whose processing throws still counts as
        /// processed.
        /// </summary>
        private static bool checkSetCanProcessFile(ZlpFileInfo file, IPersistentPairStorage converterScopeStorage)
        {
            string sKey = string.Format("discreteItemAdjuster-hasProcessedFile-{0}", file.FullName);

            bool hasProcessed = ConvertHelper.ToBoolean(converterScopeStorage.RetrieveValue(sKey));
            if (hasProcessed) return false;
            
            converterScopeStorage.PersistValue(sKey, true);
            return true;
        }

        private static IEnumerable<ZlpFileInfo> getLayoutTemplateHtmlFiles(WebProject project)
        {
            string folder1 = ZlpPathHelper.Combine(project.SettingsLayout.LayoutFolderPath, "templates");
            // A missing templates folder gives no files.
            if (!ZlpIOHelper.DirectoryExists(folder1)) return new ZlpFileInfo[0];

            IEnumerable<ZlpFileInfo> files = ZlpIOHelper.GetFiles(folder1, "*.html");
            return files;
        }

        private static IEnumerable<ZlpFileInfo> getLayoutTemplateCssFiles(WebProject project)
        {
            string folder2 = ZlpPathHelper.Combine(project.SettingsLayout.LayoutFolderPath, "_media");
            if (!ZlpIOHelper.DirectoryExists(folder2)) return new ZlpFileInfo[0];
            
            ZlpFileInfo[] files2 = ZlpIOHelper.GetFiles(folder2, "*.css");
            return files2;
        }

        private static IEnumerable<ZlpFileInfo> getLayoutTemplateZptplFiles(WebProject project)
        {
            var fileList = new List<ZlpFileInfo>();

            // Both patterns are read from the layout folder itself, and template.xml files follow
            // all .zptpl files in the list.
            if (ZlpIOHelper.DirectoryExists(project.SettingsLayout.LayoutFolderPath))
            {
                ZlpFileInfo[] files1 = ZlpIOHelper.GetFiles(project.SettingsLayout.LayoutFolderPath, "*.zptpl");
                if (files1.Length > 0)
                {
                    fileList.AddRange(files1);
                }

                ZlpFileInfo[] files2 = ZlpIOHelper.GetFiles(project.SettingsLayout.LayoutFolderPath, "template.xml");
                if (files2.Length > 0)
                {
                    fileList.AddRange(files2);
                }
            }

            return fileList;
        }

        private static IEnumerable<ZlpFileInfo> getLayoutTemplateConfigurationFiles(WebProject project)
        {
            string folder = ZlpPathHelper.Combine(project.SettingsLayout.LayoutFolderPath, "meta");
            if (!ZlpIOHelper.DirectoryExists(folder)) return new ZlpFileInfo[0];

            ZlpFileInfo[] files = ZlpIOHelper.GetFiles(folder, "configuration.xml");
            return files;
        }

        #endregion

        #region abstract methods

        protected abstract string ProcessOneTemplateHtmlFile(WebProject project, string templateHtmlFileContent, ZlpFileInfo file);
        protected abstract string ProcessOneTemplateCssFile(WebProject project, string templateHtmlFileContent, ZlpFileInfo file);
        protected abstract string ProcessOneTemplateZptplFile(WebProject project, string templateHtmlFileContent, ZlpFileInfo file);
        protected abstract string ProcessOneTemplateConfigurationFile(WebProject project, string templateHtmlFileContent, ZlpFileInfo file);
        
        #endregion

        #region static methods

        /// <summary>
        /// Replaces every match of findWhat, ignoring case. replaceCounter goes up by one per call
        /// that changes the text, not per occurrence, so two matches in one call add 1. The result
        /// is built from the area-renamed input, so it can differ from searchIn even when nothing
        /// matched, and that difference is not counted. An empty searchIn or findWhat returns
        /// searchIn unchanged and counts nothing.
        /// </summary>
        protected static string Replace(bool whitespaceAsOneOrMore, ref int replaceCounter, string searchIn, string findWhat, string replaceWith)
        {
            if (string.IsNullOrEmpty(searchIn) || string.IsNullOrEmpty(findWhat))
            {
                return searchIn;
            }

            // The same area renaming is applied to the input, the search text and the replacement,
            // so all three use the current area names before matching.
            string searchInOriginal = applyAreaNameReplacer(searchIn);

            // NOTE: findWhat is a Regex value string! (findWhat MUST BE non-Regex when it is present here!)
            string findWhatRx = PrepareTextForRegExMatch(applyAreaNameReplacer(findWhat), whitespaceAsOneOrMore);
            
            // NOTE: replaceWith is also a Regex value string! (replaceWith MUST BE non-Regex when it is present here!)
            string replaceWithRx = PrepareTextForRegExReplacement(applyAreaNameReplacer(replaceWith ?? string.Empty));

            // Example: findWhat '<div  class="x">' with whitespaceAsOneOrMore true yields a
            // pattern that also matches '<div' followed by a newline and spaces and then
            // 'class="x">'. With false it also matches '<divclass="x">'.
            var replaced = System.Text.RegularExpressions.Regex.Replace(searchInOriginal, findWhatRx, replaceWithRx, System.Text.RegularExpressions.RegexOptions.IgnoreCase);

            bool hasChanged = (replaced != searchInOriginal);
            replaceCounter += hasChanged ? 1 : 0;

            return replaced;
        }

        /// <summary>
        /// The area rename runs before the V10 content check; null or empty text is returned as is.
        /// </summary>
        private static string applyAreaNameReplacer(string text)
        {
            // NOTE: the code below is needed, otherwise we can not upgrade old templates easily
            // Because of the new area concept, any replacements in templates which might happen
            // on non-English cultures will no longer be enough... e.g. DE (Standard) has
            // become US (Standard).
            // When the replacers process fed contents which is from an older template version,
            // the replacers will fail. Unless we do the general area rename task to fix those
            // broken replacers... we do that here! all raw texts are passed into upgradeFile

            if (!string.IsNullOrEmpty(text))
            {
                text = TemplateProjectUpgradeHelper.CheckInsertAndModifyV10TemplateFileContent(LocalLayoutAreaRenamer.coreProcessTemplateFile(text));
            }

            return text;
        }

        /// <summary>
        /// Turns literal text into a pattern in which whitespace matches flexibly. Runs of
        /// whitespace are first collapsed to one space, and the rest is escaped by
        /// StringHelper.EscapeRXPattern with the space passed as its second argument. Each space
        /// then becomes \s+ or \s*.
        /// </summary>
        private static string PrepareTextForRegExMatch(string text, bool whitespaceAsOneOrMore)
        {
            if (string.IsNullOrEmpty(text))
            {
                return text;
            }

            text = replaceMultipleWhiteSpaceByOne(text);
            text = StringHelper.EscapeRXPattern(text, ' ');
            // With \s* the space becomes optional, so 'a b' also matches 'ab'; with \s+ at least
            // one whitespace character is required.
            text = text.Replace(" ", whitespaceAsOneOrMore ? "\\s+" : "\\s*");

            return text;
        }

        private static string PrepareTextForRegExReplacement(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return text;
            }

            // Regex.Replace reads '$' sequences in a replacement as group references, so the
            // literal text goes through StringHelper.EscapeRXReplacement first.
            text = StringHelper.EscapeRXReplacement(text);

            return text;
        }

        private static string replaceMultipleWhiteSpaceByOne(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return text;
            }

            // Only runs of two or more whitespace characters are replaced; a tab followed by a
            // newline, for example, becomes one space. A single tab or newline is left as it is,
            // so the space replacement in PrepareTextForRegExMatch does not make it flexible.
            System.Text.RegularExpressions.Regex mlWSsROne = new System.Text.RegularExpressions.Regex(@"\s{2,}", System.Text.RegularExpressions.RegexOptions.Singleline);
            return mlWSsROne.Replace(text, " ");
        }

        #endregion
    }
}
