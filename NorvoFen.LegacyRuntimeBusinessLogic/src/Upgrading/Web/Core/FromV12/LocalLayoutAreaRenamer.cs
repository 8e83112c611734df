/*
 * Rewrites numbered area names in the HTML template files of a non-widget web project: "1 -
 * Standard", "2 - News" and "3 - Header" become "Standard", "News" and "Header". CheckRename picks
 * the folders to scan. These are the "templates" subfolder of a local layout, plus the "templates"
 * subfolder of every linked template when the layout is local or no layout is defined.
 * modifyTemplates walks each folder recursively, and coreProcessTemplateFile does the text
 * replacement.
 */
using System;
using System.Text.RegularExpressions;
using NorvoFen.CommonInterfaces;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts;
using NorvoFen.LegacyRuntimeBusinessLogic.TemplateWebbingConnection;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Base;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;
using Ralvenor.VoyagerLibrary.Common.IO;
using Ralvenor.VoyagerLibrary.Tools;
using ZetaLongPaths;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Upgrading.Web.Core.FromV12
{
	public class LocalLayoutAreaRenamer
	{
		// ------------------------------------------------------------

		readonly IRuntimeBusinessLogicHost _host;
		readonly WebProject _project;
		readonly Cancelable _cancelable;

		// ------------------------------------------------------------

		public LocalLayoutAreaRenamer(
			IRuntimeBusinessLogicHost host,
			WebProject project,
			Cancelable cancelable)
		{
			_host = host;
			_project = project;
			_cancelable = cancelable;
		}

		// ------------------------------------------------------------

		public void CheckRename()
		{
			if (_project.IsWidgetWebProject == false)
			{
				var hasTemplates = false;
				// A layout that is defined but missing or not local leaves both the layout and the
				// linked templates untouched, because the check below then fails as well.
				if (
					_project.SettingsLayout.IsLayoutDefined == true
					&& _project.SettingsLayout.ExistsLayout == true
					&& LocalLayoutHelper.IsLocalLayout(_project, _project.SettingsLayout.Layout) == true)
				{
					var layoutCssPath = ZlpPathHelper.Combine(_project.SettingsLayout.LayoutFolderPath, "templates");
					hasTemplates = true;
					modifyTemplates(layoutCssPath);
				}

				if (_project.SettingsLayout.IsLayoutDefined == false || hasTemplates)
				{
					foreach (var twlk in _project.SettingsTemplateLink.TemplateLinks)
					{
						var templateCssPath = ZlpPathHelper.Combine(twlk.TemplateFolder.FullName, "templates");
						modifyTemplates(templateCssPath);
					}
				}
			}
		}

		void modifyTemplates(string baseFolderPath)
		{
			var files = ZlpIOHelper.GetFiles(
				baseFolderPath,
				"*.html",
				System.IO.SearchOption.AllDirectories);
			foreach (var file in files)
			{
				// The cancel check runs once per file, so cancelling stops between files and files
				// already written stay converted.
				CancelHelper.CheckThrowCancel(_cancelable);
				processTemplateFile(file);
			}
		}

		static void processTemplateFile(ZlpFileInfo stylesCssFile)
		{
			var content = stylesCssFile.ReadAllText();
			var newContent = coreProcessTemplateFile(content);
			// Files whose text did not change are not rewritten, so a second run performs no
			// writes.
			if (newContent != content)
			{
				ZlpIOHelper.WriteAllText(stylesCssFile.FullName, newContent, null);
			}
		}

		public static string coreProcessTemplateFile(string content)
		{
			var result = content;

			if (string.IsNullOrWhiteSpace(result))
			{
				return result;
			}

			// The word boundaries keep near-misses intact: "11 - Standard" and "1 - Standards"
			// stay as they are, while "1 - standard" becomes "Standard" in exactly that casing.
			result = Regex.Replace(result, @"\b1 - Standard\b", "Standard", RegexOptions.IgnoreCase);
			result = Regex.Replace(result, @"\b2 - News\b", "News", RegexOptions.IgnoreCase);
			result = Regex.Replace(result, @"\b3 - Header\b", "Header", RegexOptions.IgnoreCase);
			return result;
		}
	}
}
