/*
 * Walks the template files in a web project's layout folder and rewrites them through four
 * abstract hooks, one per file group. Each file is saved only when its text changed. Adjust
 * handles HTML files under templates, CSS files under _media, .zptpl and template.xml files in the
 * layout folder itself, and configuration.xml under meta, in that order. A flag kept per full path
 * in the converter-scope storage lets each file be handled at most once for that storage.
 * Subclasses build their hooks on the protected Replace helper, which turns a literal snippet into
 * a case-insensitive, whitespace-tolerant regex before substituting.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Common.IO;
using Ralvenor.VoyagerLibrary.Tools.Storage;
using ZetaLongPaths;
using NorvoFen.CommonInterfaces;
using NorvoFen.LegacyRuntimeBusinessLogic.Upgrading.Template.Core.FromV10;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Upgrading.Web.Core.FromV12.DefaultHtmlForHeadersConverter
{
	internal abstract class DiscreteItemAdjusterBase
	{
		/// <summary>
		/// Each hook gets the file's text, which is never empty, and returns the new text. Adjust
		/// treats a null result as empty text, so the file would then be overwritten with empty
		/// text.
		/// </summary>
		protected abstract string ProcessOneTemplateHtmlFile(WebProject project, string templateHtmlFileContent, ZlpFileInfo file);
		protected abstract string ProcessOneTemplateCssFile(WebProject project, string templateHtmlFileContent, ZlpFileInfo file);
		protected abstract string ProcessOneTemplateZptplFile(WebProject project, string templateHtmlFileContent, ZlpFileInfo file);
		protected abstract string ProcessOneTemplateConfigurationFile(WebProject project, string templateHtmlFileContent, ZlpFileInfo file);
		
		public void Adjust(IPersistentPairStorage converterScopeStorage, Cancelable cancelable, WebProject project)
		{
			IEnumerable<ZlpFileInfo> files = getLayoutTemplateHtmlFiles(project);
			foreach (ZlpFileInfo file in files)
			{
				// Cancellation is checked before each file is read, so a cancel keeps the files
				// already written and leaves the rest untouched.
				CancelHelper.CheckThrowCancel(cancelable, null);

				string content = file.ReadAllText();
				// Empty files fail the first test before the storage check runs, so they are never
				// flagged as processed and will be looked at again on a later run.
				if (!string.IsNullOrEmpty(content) && checkSetCanProcessFile(file, converterScopeStorage))
				{
					string newContent = ProcessOneTemplateHtmlFile(project, content, file) ?? string.Empty;
					// Replace returns text that has already been through the area-name renamer, so
					// a file can be written back even when none of the snippets matched.
					if (content != newContent)
					{
						ZlpIOHelper.WriteAllText(file.FullName, newContent, null);
					}
				}
			}

			files = getLayoutTemplateCssFiles(project);
			foreach (ZlpFileInfo file in files)
			{
				CancelHelper.CheckThrowCancel(cancelable, null);

				string content = file.ReadAllText();
				if (!string.IsNullOrEmpty(content) && checkSetCanProcessFile(file, converterScopeStorage))
				{
					string newContent = ProcessOneTemplateCssFile(project, content, file) ?? string.Empty;
					if (content != newContent)
					{
						ZlpIOHelper.WriteAllText(file.FullName, newContent, null);
					}
				}
			}

			files = getLayoutTemplateZptplFiles(project);
			foreach (ZlpFileInfo file in files)
			{
				CancelHelper.CheckThrowCancel(cancelable, null);

				string content = file.ReadAllText();
				if (!string.IsNullOrEmpty(content) && checkSetCanProcessFile(file, converterScopeStorage))
				{
					string newContent = ProcessOneTemplateZptplFile(project, content, file) ?? string.Empty;
					if (content != newContent)
					{
						ZlpIOHelper.WriteAllText(file.FullName, newContent, null);
					}
				}
			}

			files = getLayoutTemplateConfigurationFiles(project);
			foreach (ZlpFileInfo file in files)
			{
				string content = file.ReadAllText();
				if (!string.IsNullOrEmpty(content) && checkSetCanProcessFile(file, converterScopeStorage))
				{
					string newContent = ProcessOneTemplateConfigurationFile(project, content, file) ?? string.Empty;
					if (content != newContent)
					{
						ZlpIOHelper.WriteAllText(file.FullName, newContent, null);
					}
				}
			}
		}

		/// <summary>
		/// The flag is stored before the caller runs the hook, so a file whose processing throws
		/// still counts as done for this storage. The key holds the full path, so files with the
		/// same name in different folders get separate flags.
		/// </summary>
		private static bool checkSetCanProcessFile(ZlpFileInfo file, IPersistentPairStorage converterScopeStorage)
		{
			string hasProcessedFileStorageKey = string.Format("discreteItemAdjuster-hasProcessedFile-{0}", file.FullName);

			bool alreadyHasProcessedFile = ConvertHelper.ToBoolean(converterScopeStorage.RetrieveValue(hasProcessedFileStorageKey));
			if (alreadyHasProcessedFile)
			{
				return false;
			}
			else
			{
				converterScopeStorage.PersistValue(hasProcessedFileStorageKey, true);
				return true;
			}
		}

		/// <summary>
		/// A missing folder gives an empty sequence instead of an error, so a layout without that
		/// folder simply skips the group.
		/// </summary>
		private static IEnumerable<ZlpFileInfo> getLayoutTemplateHtmlFiles(WebProject project)
		{
			var dir = ZlpPathHelper.Combine(project.SettingsLayout.LayoutFolderPath, "templates");
			if (!ZlpIOHelper.DirectoryExists(dir))
			{
				return new ZlpFileInfo[0];
			}
			return ZlpIOHelper.GetFiles(dir, "*.html");
		}

		private static IEnumerable<ZlpFileInfo> getLayoutTemplateCssFiles(WebProject project)
		{
			var dir = ZlpPathHelper.Combine(project.SettingsLayout.LayoutFolderPath, "_media");
			if (!ZlpIOHelper.DirectoryExists(dir))
			{
				return new ZlpFileInfo[0];
			}
			return ZlpIOHelper.GetFiles(dir, "*.css");
		}

		private static IEnumerable<ZlpFileInfo> getLayoutTemplateZptplFiles(WebProject project)
		{
			var entries = new List<ZlpFileInfo>();

			if (ZlpIOHelper.DirectoryExists(project.SettingsLayout.LayoutFolderPath))
			{
				// Both searches look in the layout folder itself, and they run only when it
				// exists; otherwise the empty list is returned.
				entries.AddRange(ZlpIOHelper.GetFiles(project.SettingsLayout.LayoutFolderPath, "*.zptpl"));
				entries.AddRange(ZlpIOHelper.GetFiles(project.SettingsLayout.LayoutFolderPath, "template.xml"));
			}
			return entries;
		}

		private static IEnumerable<ZlpFileInfo> getLayoutTemplateConfigurationFiles(WebProject project)
		{
			var dir = ZlpPathHelper.Combine(project.SettingsLayout.LayoutFolderPath, "meta");
			if (!ZlpIOHelper.DirectoryExists(dir))
			{
				return new ZlpFileInfo[0];
			}
			return ZlpIOHelper.GetFiles(dir, "configuration.xml");
		}

		#region textual replacement

		/// <summary>
		/// Returns searchIn unchanged when it or findWhat is null or empty. Otherwise the source,
		/// pattern and replacement all pass through the area-name renamer, so snippets written
		/// against old area names still line up with the renamed file text. replaceCounter grows by
		/// one for each call that changed anything, not for each match: two matches in one call
		/// still add 1.
		/// </summary>
		protected static string Replace(bool whitespaceAsOneOrMore, ref int replaceCounter, string searchIn, string findWhat, string replaceWith)
		{
			if (string.IsNullOrEmpty(searchIn) || string.IsNullOrEmpty(findWhat))
			{
				return searchIn;
			}

			string comparedSource = applyAreaNameReplacer(searchIn);
			string comparedFindWhat = PrepareTextForRegExMatch(applyAreaNameReplacer(findWhat), whitespaceAsOneOrMore);
			// The replacement is escaped because Regex.Replace expands $ sequences. For example,
			// "$('#slides')" contains "$'", which would otherwise insert the text that follows the
			// match.
			string comparedReplaceWith = PrepareTextForRegExReplacement(applyAreaNameReplacer(replaceWith ?? String.Empty));

			// Matching ignores case, so a pattern also hits text that differs from the snippet
			// only in letter case.
			string output = Regex.Replace(comparedSource, comparedFindWhat, comparedReplaceWith, RegexOptions.IgnoreCase);
			replaceCounter += (output == comparedSource) ? 0 : 1;

			return output;
		}

		private static string applyAreaNameReplacer(string text)
		{
			if (!String.IsNullOrEmpty(text))
				return TemplateProjectUpgradeHelper.CheckInsertAndModifyV10TemplateFileContent(
					LocalLayoutAreaRenamer.coreProcessTemplateFile(text));
			return text;
		}

		private static string PrepareTextForRegExMatch(string text, bool whitespaceAsOneOrMore)
		{
			if (string.IsNullOrEmpty(text))
			{
				return text;
			}

			// Trace: "a\r\n\t\tb" becomes "a b" here and ends as "a\s+b", or "a\s*b" when
			// whitespaceAsOneOrMore is false.
			text = replaceMultipleWhiteSpaceByOne(text);

			text = Ralvenor.VoyagerLibrary.Tools.StringHelper.EscapeRXPattern(text, new char[] { ' ' });

			// With \s+ every space in the snippet needs at least one whitespace character in the
			// file. With \s* the whitespace may be missing entirely.
			text = text.Replace(" ", whitespaceAsOneOrMore ? "\\s+" : "\\s*");

			return text;
		}

		private static string PrepareTextForRegExReplacement(string text)
		{
			if (string.IsNullOrEmpty(text))
			{
				return text;
			}

			text = Ralvenor.VoyagerLibrary.Tools.StringHelper.EscapeRXReplacement(text, new char[0]);

			return text;
		}

		private static string replaceMultipleWhiteSpaceByOne(string text)
		{
			if (string.IsNullOrEmpty(text))
			{
				return text;
			}

			// Only runs of two or more whitespace characters collapse. A lone tab or newline stays
			// as it is and is not turned into a whitespace class.
			Regex regex = new Regex(@"\s{2,}", RegexOptions.Singleline);
			return regex.Replace(text, " ");
		}

		#endregion
	}
}
