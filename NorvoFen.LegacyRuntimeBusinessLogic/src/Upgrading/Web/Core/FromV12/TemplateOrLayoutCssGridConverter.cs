/*
 * Appends an embedded CSS grid block to every styles.css under the local layout folder. It does
 * the same under each linked template folder when the layout is local or none is defined.
 * CheckConvert runs this only once per project: a dynamic setting records the run and is flushed
 * afterwards, so later upgrades skip the step. coreProcessCssFile decides per file whether to
 * append, and processCssFile writes back only files whose text changed.
 */
using System;
using System.Reflection;
using System.Text.RegularExpressions;
using NorvoFen.CommonInterfaces;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts;
using NorvoFen.LegacyRuntimeBusinessLogic.TemplateWebbingConnection;
using NorvoFen.LegacyRuntimeBusinessLogic.Upgrading.Core;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Base;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Common.IO;
using Ralvenor.VoyagerLibrary.Tools;
using ZetaLongPaths;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Upgrading.Web.Core.FromV12
{
	public class TemplateOrLayoutCssGridConverter
	{
		// ------------------------------------------------------------

		readonly IRuntimeBusinessLogicHost _host;
		readonly WebProject _project;
		readonly Cancelable _cancelable;

		// ------------------------------------------------------------

		public TemplateOrLayoutCssGridConverter(
			IRuntimeBusinessLogicHost host,
			WebProject project,
			Cancelable cancelable)
		{
			_host = host;
			_project = project;
			_cancelable = cancelable;
		}

		// ------------------------------------------------------------

		public void CheckConvert()
		{
			if (_project.IsWidgetWebProject == false)
			{
				// verhindert nicht, dass man die Webs umkonvertiert, aber verhindert,
				// dass die styles.css evt händisch zu sehr verbastelt werden, wenn
				// sie zuerst per converter und dann per edit eingimpft wird.

				if (ConvertHelper.ToBoolean(_project.SettingsDynamic["TemplateOrLayoutCssGridConverter.didRun"]) == false)
				{
					var hasTemplates = false;
					if (
						_project.SettingsLayout.IsLayoutDefined == true
						&& _project.SettingsLayout.ExistsLayout == true
						&& LocalLayoutHelper.IsLocalLayout(_project, _project.SettingsLayout.Layout) == true)
					{
						hasTemplates = true;
						modifyStylesFile(_project.SettingsLayout.LayoutFolderPath);
					}

					if (_project.SettingsLayout.IsLayoutDefined == false || hasTemplates)
					{
						foreach (var twlk in _project.SettingsTemplateLink.TemplateLinks)
						{
							modifyStylesFile(twlk.TemplateFolder.FullName);
						}
					}

					_project.SettingsDynamic["TemplateOrLayoutCssGridConverter.didRun"] = true;
					_project.SettingsDynamic.Flush();
				}
			}
		}

		static void modifyStylesFile(string baseFolderPath)
		{
			// Files are searched recursively by exact name, so styles.css files in nested
			// subfolders are extended too.
			var stylesCssFiles = ZlpIOHelper.GetFiles(
				baseFolderPath,
				"styles.css",
				System.IO.SearchOption.AllDirectories);
			foreach (var stylesCssFile in stylesCssFiles)
			{
				processCssFile(stylesCssFile);
			}
		}

		static void processCssFile(ZlpFileInfo stylesCssFile)
		{
			var content = stylesCssFile.ReadAllText();
			var newContent = coreProcessCssFile(content);
			if (newContent != content)
			{
				ZlpIOHelper.WriteAllText(stylesCssFile.FullName, newContent, null);
			}
		}

		public static string coreProcessCssFile(string content)
		{
			var contentToAdd = getCssContent();

			var result = content;

			// A null, empty or whitespace-only file is replaced by the insert alone.
			if (string.IsNullOrWhiteSpace(result))
			{
				return contentToAdd;
			}

			// Any whole-word "zpRow" counts as already converted: ".zpRow {" matches, "zpRows"
			// does not.
			if (Regex.IsMatch(result, @"\bzpRow\b"))
			{
				return result;
			}

			// Two line breaks separate the existing rules from the appended block.
			result = result + Environment.NewLine + Environment.NewLine + contentToAdd;
			return result;
		}

		static string getResourceName()
		{
			// The resource name is the class namespace plus ".css-grid-insert.for-converter".
			return string.Format("{0}.css-grid-insert.for-converter", typeof(TemplateOrLayoutCssGridConverter).Namespace);
		}

		private static string getCssContent()
		{
			var asm = Assembly.GetExecutingAssembly();
			var resourceStream = asm.GetManifestResourceStream(getResourceName());
			// A missing resource yields an empty insert rather than an exception.
			if (resourceStream == null)
			{
				return string.Empty;
			}
			using (var streamReader = new System.IO.StreamReader(resourceStream))
			{
				return streamReader.ReadToEnd();
			}
		}
	}
}
