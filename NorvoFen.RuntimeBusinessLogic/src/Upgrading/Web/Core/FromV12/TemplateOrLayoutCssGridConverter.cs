/*
 * Appends a CSS grid block, read from an embedded resource, to a web project's styles.css files,
 * at most once per project. CheckConvert picks the local layout folder and the linked template
 * folders and searches each one recursively from its root. It then stores a didRun flag in the
 * project's dynamic settings and flushes it. processCssFile reads each file, passes the text
 * through coreProcessCssFile and writes it back only if the text changed.
 */
using System;
using NorvoFen.RuntimeBusinessLogic.AppHost;
using NorvoFen.RuntimeBusinessLogic.Template.Layouts;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using Ralvenor.VoyagerLibrary.Common.IO;
using Ralvenor.VoyagerLibrary.Common;
using ZetaLongPaths;
using System.Reflection;
using System.Text.RegularExpressions;
using NorvoFen.RuntimeBusinessLogic.TemplateWebbingConnection;

namespace NorvoFen.RuntimeBusinessLogic.Upgrading.Web.Core.FromV12
{
	using WebProject = NorvoFen.RuntimeBusinessLogic.Webbing.Projects.WebProject;
	public class TemplateOrLayoutCssGridConverter
	{
		private readonly IRuntimeBusinessLogicHost _host;
		private readonly WebProject _project;
		private readonly Cancelable _cancelable;

		public TemplateOrLayoutCssGridConverter(IRuntimeBusinessLogicHost host, WebProject project, Cancelable cancelable)
		{
			this._host=host;
			this._project=project;
			this._cancelable=cancelable;
		}

		public void CheckConvert()
		{
			if(!_project.IsWidgetWebProject && !_project.SettingsDynamic["TemplateOrLayoutCssGridConverter.didRun"].ToBoolean()) {
				var didTreatLayoutFolder=false;

				if(_project.SettingsLayout.IsLayoutDefined && _project.SettingsLayout.ExistsLayout && LocalLayoutHelper.IsLocalLayout(_project, _project.SettingsLayout.Layout)) {
					didTreatLayoutFolder=true;
					modifyStylesFile(_project.SettingsLayout.LayoutFolderPath);
				}

				// Template links are handled only when no layout is defined, or when the local
				// layout was just handled.
				if(!_project.SettingsLayout.IsLayoutDefined || didTreatLayoutFolder) {
					foreach(var webSettingsTemplateLink in _project.SettingsTemplateLink.TemplateLinks) {
						modifyStylesFile(webSettingsTemplateLink.TemplateFolder.FullName);
					}
				}

				// The flag is set only after every file was processed. If file access throws, the
				// flag stays unset and the next call converts again. Files that already have the
				// block are kept as they are because of the zpRow check.
				_project.SettingsDynamic["TemplateOrLayoutCssGridConverter.didRun"]=true;
				_project.SettingsDynamic.Flush();
			}
		}

		private static void modifyStylesFile(string baseFolderPath)
		{
			var files=ZlpIOHelper.GetFiles(baseFolderPath, "styles.css", System.IO.SearchOption.AllDirectories);

			foreach(var file in files) {
				processCssFile(file);
			}
		}

		private static void processCssFile(ZlpFileInfo stylesCssFile)
		{
			var content=stylesCssFile.ReadAllText();
			var newContent=coreProcessCssFile(content);

			if(newContent!=content) {
				ZlpIOHelper.WriteAllText(stylesCssFile.FullName, newContent);
			}
		}

		public static string coreProcessCssFile(string content)
		{
			var cssContent=getCssContent();

			// A blank styles.css becomes the resource CSS alone. Text that contains the whole word
			// zpRow counts as already converted. Any other text gets the CSS appended after one
			// blank line.
			if(String.IsNullOrWhiteSpace(content)) {
				return cssContent;
			} else {
				if(Regex.IsMatch(content, @"\bzpRow\b")) {
					return content;
				} else {
					return content+Environment.NewLine+Environment.NewLine+cssContent;
				}
			}
		}

		private static string getResourceName()
		{
			// Builds the resource name from this class's namespace, giving
			// NorvoFen.RuntimeBusinessLogic.Upgrading.Web.Core.FromV12.css-grid-insert.for-converter.
			return string.Format("{0}.css-grid-insert.for-converter",
				typeof(TemplateOrLayoutCssGridConverter).Namespace
				);
		}

		private static string getCssContent()
		{
			var assembly=Assembly.GetExecutingAssembly();
			var stream=assembly.GetManifestResourceStream(getResourceName());

			// A missing resource yields an empty string instead of an exception.
			if(stream==null) {
				return string.Empty;
			} else {
				using(System.IO.StreamReader file=new System.IO.StreamReader(stream)) {
					return file.ReadToEnd();
				}
			}
		}
	}
}
