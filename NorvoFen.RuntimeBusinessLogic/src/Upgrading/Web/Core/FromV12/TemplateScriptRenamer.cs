/*
 * Rewrites a script expression in a project's HTML templates, changing each
 * imageAsset.VirtualPathRelative into a call to imageAsset.GetVirtualPathRelative("cc").
 * CheckRename skips widget projects and visits the templates folder of a local layout. It also
 * visits the templates folders of all linked templates when no layout is defined or the layout is
 * local. There is no run flag, but the replacement text does not match the pattern again, so
 * repeated runs leave the files unchanged.
 */
#region Using Directives

using System;
using System.IO;
using System.Text.RegularExpressions;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Common.IO;
using ZetaLongPaths;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBusinessLogic.AppHost;
using NorvoFen.RuntimeBusinessLogic.Template.Layouts;
using NorvoFen.RuntimeBusinessLogic.TemplateWebbingConnection;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

#endregion

namespace NorvoFen.RuntimeBusinessLogic.Upgrading.Web.Core.FromV12
{
	using WebProject = NorvoFen.RuntimeBusinessLogic.Webbing.Projects.WebProject;
	public class TemplateScriptRenamer
	{
		private readonly Cancelable _cancelable;
		private readonly IRuntimeBusinessLogicHost _host;
		private readonly WebProject _project;

		public TemplateScriptRenamer(IRuntimeBusinessLogicHost host, WebProject project, Cancelable cancelable)
		{
			_host = host;
			_project = project;
			_cancelable = cancelable;
		}

		public void CheckRename()
		{
			if (_project.IsWidgetWebProject == false)
			{
				bool modifyTemplates = false;
				if (_project.SettingsLayout.IsLayoutDefined && _project.SettingsLayout.ExistsLayout &&
				    LocalLayoutHelper.IsLocalLayout(_project, _project.SettingsLayout.Layout))
				{
					modifyTemplates = true;
					modifyTemplateFiles(ZlpPathHelper.Combine(_project.SettingsLayout.LayoutFolderPath, "templates"));
				}

				if (!_project.SettingsLayout.IsLayoutDefined || modifyTemplates)
				{
					foreach (WebSettingsTemplateLink si in _project.SettingsTemplateLink.TemplateLinks)
					{
						modifyTemplateFiles(ZlpPathHelper.Combine(si.TemplateFolder.FullName, "templates"));
					}
				}
			}
		}

		private void modifyTemplateFiles(string baseFolderPath)
		{
			ZlpFileInfo[] stylesCssFiles = ZlpIOHelper.GetFiles(baseFolderPath, "*.html", SearchOption.AllDirectories);
			foreach (ZlpFileInfo stylesCssFile in stylesCssFiles)
			{
				// Checking before each file lets a cancel stop between files. Files already
				// rewritten keep their changes.
				CancelHelper.CheckThrowCancel(_cancelable);
				processTemplateFile(stylesCssFile);
			}
		}

		private static void processTemplateFile(ZlpFileInfo stylesCssFile)
		{
			string content = stylesCssFile.ReadAllText();
			string modifiedContent = coreProcessTemplateFile(content);
			if (modifiedContent != content)
			{
				ZlpIOHelper.WriteAllText(stylesCssFile.FullName, modifiedContent, null);
			}
		}

		/// <summary>
		/// Example: "&lt;$= imageAsset.VirtualPathRelative $&gt;" becomes "&lt;$=
		/// imageAsset.GetVirtualPathRelative("cc") $&gt;". Case is ignored, and the word boundaries
		/// leave longer names such as imageAsset.VirtualPathRelativeX untouched. Blank content is
		/// returned as it is.
		/// </summary>
		public static string coreProcessTemplateFile(string content)
		{
			if (String.IsNullOrWhiteSpace(content))
			{
				return content;
			}

			var retval = content;
			retval = Regex.Replace(retval, @"\bimageAsset\.VirtualPathRelative\b",
				"imageAsset.GetVirtualPathRelative(\"cc\")", RegexOptions.IgnoreCase);
			return retval;
		}
	}
}
