/*
 * Appends the zpTABs CSS, read from an embedded resource, to the styles.css files of a project's
 * local layout or its linked templates, once per project. CheckConvert skips widget projects and
 * projects whose dynamic setting records an earlier run. It converts the local layout's folder,
 * and converts the template folders when no layout is defined or the layout is local. It then sets
 * and flushes the run flag. Each styles.css found under those folders goes through
 * coreProcessCssFile and is rewritten only when its text changed.
 */
#region Using Directives

using System;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Common.IO;
using ZetaLongPaths;
using NorvoFen.RuntimeBusinessLogic.AppHost;
using NorvoFen.RuntimeBusinessLogic.Template.Layouts;
using NorvoFen.RuntimeBusinessLogic.TemplateWebbingConnection;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

#endregion

namespace NorvoFen.RuntimeBusinessLogic.Upgrading.Web.Core.FromV12
{
	using WebProject = NorvoFen.RuntimeBusinessLogic.Webbing.Projects.WebProject;
	public class TemplateOrLayoutCssGridConverter2
	{
		private readonly Cancelable _cancelable;
		private readonly IRuntimeBusinessLogicHost _host;
		private readonly WebProject _project;

		public TemplateOrLayoutCssGridConverter2(IRuntimeBusinessLogicHost host, WebProject project, Cancelable cancelable)
		{
			_host = host;
			_project = project;
			_cancelable = cancelable;
		}

		public void CheckConvert()
		{
			if (_project.IsWidgetWebProject == false)
			{
				// The flag is set even when no file was touched, for example when a defined layout
				// is not local, so the conversion does not run again for that project.
				if (_project.SettingsDynamic["TemplateOrLayoutCssGridConverter2.didRun"].ToBoolean() == false)
				{
					bool convertTemplates = false;
					if (_project.SettingsLayout.IsLayoutDefined && _project.SettingsLayout.ExistsLayout &&
					    LocalLayoutHelper.IsLocalLayout(_project, _project.SettingsLayout.Layout))
					{
						convertTemplates = true;
						modifyStylesFile(_project.SettingsLayout.LayoutFolderPath);
					}

					// Templates are handled when no layout is defined, or together with a local
					// layout. A defined layout that is missing or not local skips both.
					if (!_project.SettingsLayout.IsLayoutDefined || convertTemplates)
					{
						foreach (WebSettingsTemplateLink si in _project.SettingsTemplateLink.TemplateLinks)
						{
							modifyStylesFile(si.TemplateFolder.FullName);
						}
					}

					_project.SettingsDynamic["TemplateOrLayoutCssGridConverter2.didRun"] = true;
					_project.SettingsDynamic.Flush();
				}
			}
		}

		private static void modifyStylesFile(string baseFolderPath)
		{
			ZlpFileInfo[] stylesCssFiles =
				ZlpIOHelper.GetFiles(baseFolderPath, "styles.css", SearchOption.AllDirectories);
			foreach (ZlpFileInfo stylesCssFile in stylesCssFiles)
			{
				processCssFile(stylesCssFile);
			}
		}

		private static void processCssFile(ZlpFileInfo stylesCssFile)
		{
			string content = stylesCssFile.ReadAllText();
			string newContent = coreProcessCssFile(content);
			if (newContent != content)
			{
				ZlpIOHelper.WriteAllText(stylesCssFile.FullName, newContent, null);
			}
		}

		public static string coreProcessCssFile(string content)
		{
			// An empty or whitespace-only file becomes just the addendum. A file that already
			// contains the word zpTABs is returned unchanged. Any other file gets a blank line and
			// the addendum appended. If the resource is missing, the addendum is empty, and such
			// files gain only the two line breaks.
			string addendum = getCssContent();

			if (String.IsNullOrWhiteSpace(content))
			{
				return addendum;
			}

			if (Regex.IsMatch(content, @"\bzpTABs\b"))
			{
				return content;
			}

			return content + Environment.NewLine + Environment.NewLine + addendum;
		}

		private static string getResourceName()
		{
			// The result must equal the manifest resource name exactly, including the namespace
			// prefix; otherwise getCssContent returns an empty string.
			string name = String.Format("{0}.zpTABs.inc", typeof(TemplateOrLayoutCssGridConverter).Namespace);
			return name;
		}

		private static string getCssContent()
		{
			Assembly thisAssembly = Assembly.GetExecutingAssembly();
			Stream stream = thisAssembly.GetManifestResourceStream(getResourceName());
			if (stream == null)
			{
				return String.Empty;
			}
			using (var reader = new StreamReader(stream))
			{
				return reader.ReadToEnd();
			}
		}
	}
}
