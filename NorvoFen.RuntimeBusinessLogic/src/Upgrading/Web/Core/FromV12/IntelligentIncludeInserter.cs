/*
 * Appends a commented css-grid.inc include block to styles.css files that do not yet mention it.
 * Insert first handles the styles.css in the media folder of each linked template project. It then
 * handles every styles.css found anywhere under the local layouts folder. The shared ref flag is
 * only ever set to true, so one rewritten file is enough to make Insert return true.
 */
#region Using Directives

using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Text;
using ZetaLongPaths;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.Template.Core.Entities;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.TemplateWebbingConnection;

#endregion

namespace NorvoFen.RuntimeBusinessLogic.Upgrading.Web.Core.FromV12
{
	using WebProject = NorvoFen.RuntimeBusinessLogic.Webbing.Projects.WebProject;
	public class IntelligentIncludeInserter
	{
		public bool Insert(WebProject webProject)
		{
			var anything = false;

			processTemplates(ref anything, webProject);
			processLayouts(ref anything, webProject);

			return anything;
		}

		[SuppressMessage("Microsoft.Performance", "CA1804:RemoveUnusedLocals", MessageId = "stylesFilePath")]
		private static void processLayouts(ref bool anything, WebProject webProject)
		{
			ZlpFileInfo[] layoutStyles =
				webProject.SettingsGeneral.LocalLayoutsFolder.GetFiles("styles.css", SearchOption.AllDirectories);
			foreach (ZlpFileInfo stylesFilePath in layoutStyles)
			{
				processStylesCssFile(ref anything, stylesFilePath);
			}
		}

		[SuppressMessage("Microsoft.Performance", "CA1804:RemoveUnusedLocals", MessageId = "stylesFilePath")]
		private static void processTemplates(ref bool anything, WebProject webProject)
		{
			foreach (var si in webProject.SettingsTemplateLink.TemplateLinks)
			{
				TemplateProject templateProject = si.GetTemplateProject();
				var stylesFilePath =
					new ZlpFileInfo(ZlpPathHelper.Combine(templateProject.Settings.MediaFolder.FullName, "styles.css"));
				processStylesCssFile(ref anything, stylesFilePath);
			}
		}

		private static void processStylesCssFile(ref bool anything, ZlpFileInfo stylesFilePath)
		{
			if (stylesFilePath.Exists)
			{
				Encoding encoding;
				string styles = UnicodeString.ReadTextFile(stylesFilePath, out encoding);
				// The Ordinal search for "css-grid.inc" makes the step repeatable: a file that
				// already mentions it in any form is left alone, so a second run adds nothing.
				if (styles.IndexOf("css-grid.inc", StringComparison.Ordinal) < 0)
				{
					// The block is added at the end after a blank line. The file is written back
					// with the encoding it was read with.
					styles += Environment.NewLine;
					styles += Environment.NewLine;
					styles += "/* #zetainclude \"${ZPIncludes+2}..\\..\\..\\ZPIncludes\\css-grid.inc\" */" + Environment.NewLine;
					styles += "/* #endzetainclude */" + Environment.NewLine;
					UnicodeString.WriteTextFile(stylesFilePath, styles, encoding, true);
					anything = true;
				}
			}
		}
	}
}
