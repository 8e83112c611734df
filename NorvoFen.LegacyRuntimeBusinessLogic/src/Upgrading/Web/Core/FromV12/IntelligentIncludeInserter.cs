/*
 * Appends a zetainclude comment block for css-grid.inc to styles.css files that do not yet mention
 * that file. Insert first handles the styles.css in the media folder of each linked template. It
 * then handles every styles.css below the local layouts folder. It returns true if at least one
 * file was rewritten, with the result collected through the shared ref flag.
 */
#region -using directives--------------------------------------------------------
using System;
using System.IO;
using System.Text;
using ZetaLongPaths;
using NorvoFen.LegacyRuntimeBase.Sys;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;
#endregion ---------------------------------------------------------------------

namespace NorvoFen.LegacyRuntimeBusinessLogic.Upgrading.Web.Core.FromV12
{
    public class IntelligentIncludeInserter
    {

        public bool Insert(WebProject webProject)
        {
            var anything = false;

            processTemplates(ref anything, webProject);
            processLayouts(ref anything, webProject);

            return anything;
        }

        private static void processLayouts(ref bool anything, WebProject webProject)
        {
            var layoutFolder = webProject.SettingsGeneral.LocalLayoutsFolder;
            // This search is recursive, while the template branch looks only at the top level of
            // each media folder.
            var styleSheets = layoutFolder.GetFiles("styles.css", SearchOption.AllDirectories);
            foreach (var styleSheet in styleSheets)
            {
                processStylesCssFile(ref anything, styleSheet);
            }
        }

        private static void processTemplates(ref bool anything, WebProject webProject)
        {
            foreach (var link in webProject.SettingsTemplateLink.TemplateLinks)
            {
                var template = link.GetTemplateProject();
                var currentStylesCssFilePath = new ZlpFileInfo(ZlpPathHelper.Combine(template.Settings.MediaFolder.FullName, "styles.css"));
                processStylesCssFile(ref anything, currentStylesCssFilePath);
            }
        }

        private static void processStylesCssFile(ref bool anything, ZlpFileInfo stylesFilePath)
        {
            // A missing file is skipped without error and leaves the flag as it was.
            if (stylesFilePath.Exists)
            {
                Encoding encoding;
                var content = UnicodeString.ReadTextFile(stylesFilePath, out encoding);
                // An ordinal, case-sensitive check for the bare file name. A file already naming
                // css-grid.inc anywhere is left alone, so repeated runs append nothing.
                if (content.IndexOf("css-grid.inc", StringComparison.Ordinal) < 0)
                {
                    content += Environment.NewLine;
                    content += Environment.NewLine;
                    content += "/* #zetainclude \"${ZPIncludes+2}..\\..\\..\\ZPIncludes\\css-grid.inc\" */" + Environment.NewLine;
                    content += "/* #endzetainclude */" + Environment.NewLine;

                    // The file is written back in the encoding it was read with.
                    UnicodeString.WriteTextFile(stylesFilePath, content, encoding, true, UnicodeString.HtmlCharSetChange.Leave);
                    anything = true;
                }
            }
        }

    }
}
