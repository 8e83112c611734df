/*
 * Renames numbered layout area names in a web project's HTML templates, so "2 - News" becomes
 * "News". CheckRename picks the folders, and modifyTemplates walks every *.html file below each
 * folder's "templates" subfolder. processTemplateFile reads each file, passes the text through
 * coreProcessTemplateFile and writes it back only when the text changed. Widget web projects are
 * left alone. There is no run-once marker, but a file that was already converted matches none of
 * the patterns and is not rewritten.
 */
using System.Text.RegularExpressions;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBusinessLogic.AppHost;
using NorvoFen.RuntimeBusinessLogic.Template.Layouts;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using Ralvenor.VoyagerLibrary.Common.IO;
using ZetaLongPaths;
using System;
using NorvoFen.RuntimeBusinessLogic.TemplateWebbingConnection;

namespace NorvoFen.RuntimeBusinessLogic.Upgrading.Web.Core.FromV12
{
	using WebProject = NorvoFen.RuntimeBusinessLogic.Webbing.Projects.WebProject;
	public class LocalLayoutAreaRenamer
	{
		private readonly IRuntimeBusinessLogicHost _host;
		private readonly WebProject _project;
		private readonly Cancelable _cancelable;

		public LocalLayoutAreaRenamer(IRuntimeBusinessLogicHost host, WebProject project, Cancelable cancelable)
		{
			this._host=host;
			this._project=project;
			this._cancelable=cancelable;
		}

		public void CheckRename()
		{
			if(!_project.IsWidgetWebProject) {
				var didTreatLayoutFolder = false;

				if(_project.SettingsLayout.IsLayoutDefined && _project.SettingsLayout.ExistsLayout && LocalLayoutHelper.IsLocalLayout(_project, _project.SettingsLayout.Layout)) {
					didTreatLayoutFolder = true;
					modifyTemplates(ZlpPathHelper.Combine(_project.SettingsLayout.LayoutFolderPath, "templates"));
				}

				// Linked template folders are handled when no layout is set, or when the layout is
				// local and was just processed. A defined layout that is missing or not local
				// skips them entirely.
				if(!_project.SettingsLayout.IsLayoutDefined || didTreatLayoutFolder) {
					foreach(var webSettingsTemplateLink in _project.SettingsTemplateLink.TemplateLinks) {
						modifyTemplates(ZlpPathHelper.Combine(webSettingsTemplateLink.TemplateFolder.FullName, "templates"));
					}
				}
			}
		}

		private void modifyTemplates(string baseFolderPath)
		{
			var files=ZlpIOHelper.GetFiles(baseFolderPath, "*.html",System.IO.SearchOption.AllDirectories);

			foreach(var file in files) {
				// Cancellation is checked before each file, so a cancel leaves earlier files
				// converted and later ones untouched.
				CancelHelper.CheckThrowCancel(_cancelable, null);
				processTemplateFile(file);
			}
		}

		private static void processTemplateFile(ZlpFileInfo stylesCssFile)
		{
			var content=stylesCssFile.ReadAllText();
			var newContent=coreProcessTemplateFile(content);

			if(newContent!=content) {
				ZlpIOHelper.WriteAllText(stylesCssFile.FullName, newContent);
			}
		}


		public static string coreProcessTemplateFile(string content)
		{
			if(String.IsNullOrWhiteSpace(content)) {
				return content;
			} else {

				var newContent=content;

				// Word boundaries leave "11 - Standard" and "1 - Standards" unchanged. IgnoreCase
				// lets "1 - standard" match, and it is still written as "Standard".
				newContent=Regex.Replace(newContent, @"\b1 - Standard\b", "Standard", RegexOptions.IgnoreCase);
				newContent=Regex.Replace(newContent, @"\b2 - News\b", "News", RegexOptions.IgnoreCase);
				newContent=Regex.Replace(newContent, @"\b3 - Header\b", "Header", RegexOptions.IgnoreCase);

				return newContent;
			}
		}
	}
}
