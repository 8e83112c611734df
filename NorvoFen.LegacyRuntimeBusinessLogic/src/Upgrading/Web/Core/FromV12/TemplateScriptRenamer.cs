/*
 * Rewrites one template expression in the HTML templates of a project's local layout and linked
 * templates. CheckRename picks folders under the same conditions as
 * TemplateOrLayoutCssGridConverter2, but looks in their templates subfolders. It keeps no run-once
 * flag, so it does its work on every call. modifyTemplates checks for cancellation before each
 * *.html file. coreProcessTemplateFile turns the property access imageAsset.VirtualPathRelative
 * into a call to GetVirtualPathRelative("cc").
 */
#region -Imports-----------------------------------------------------------------
using System;
using System.IO;
using System.Text.RegularExpressions;
using ZetaLongPaths;
using NorvoFen.CommonInterfaces;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;
using Ralvenor.VoyagerLibrary.Common.IO;
#endregion -Imports----------------------------------------------------------------

namespace NorvoFen.LegacyRuntimeBusinessLogic.Upgrading.Web.Core.FromV12
{
    public class TemplateScriptRenamer
    {
        private readonly IRuntimeBusinessLogicHost _host;
        private readonly WebProject _project;
        private readonly Cancelable _cancelable;

        public TemplateScriptRenamer(
          IRuntimeBusinessLogicHost host,
          WebProject project,
          Cancelable cancelable
          )
        {
            _host = host;
            _project = project;
            _cancelable = cancelable;
        }

        public void CheckRename()
        {
            if (!_project.IsWidgetWebProject)
            {
                var didChange = false;

                // A local, existing layout brings in the linked templates as well. With no layout
                // defined, only the templates are processed. A defined layout that is missing or
                // not local leaves everything unchanged.
                if (_project.SettingsLayout.IsLayoutDefined && _project.SettingsLayout.ExistsLayout && LocalLayoutHelper.IsLocalLayout(_project, _project.SettingsLayout.Layout))
                {
                    didChange = true;
                    modifyTemplates(ZlpPathHelper.Combine(_project.SettingsLayout.LayoutFolderPath, "templates"));
                }
                if (!_project.SettingsLayout.IsLayoutDefined || didChange)
                {
                    foreach (var link in _project.SettingsTemplateLink.TemplateLinks)
                    {
                        modifyTemplates(ZlpPathHelper.Combine(link.TemplateFolder.FullName, "templates"));
                    }
                }
            }
        }

        private void modifyTemplates(string baseFolderPath)
        {
            // The search is recursive below the templates folder.
            var files = ZlpIOHelper.GetFiles(baseFolderPath, "*.html", SearchOption.AllDirectories);
            foreach (var stylesCssFile in files)
            {
                CancelHelper.CheckThrowCancel(_cancelable, null);
                processTemplateFile(stylesCssFile);
            }
        }


        private static void processTemplateFile(ZlpFileInfo stylesCssFile)
        {
            var oldContent = stylesCssFile.ReadAllText();
            var newContent = coreProcessTemplateFile(oldContent);
            // A file is written only when the replacement changed something.
            if (newContent != oldContent)
            {
                ZlpIOHelper.WriteAllText(stylesCssFile.FullName, newContent);
            }
        }

        public static string coreProcessTemplateFile(string content)
        {
            // Null, empty or whitespace-only content is returned as it is, so such files are never
            // written.
            if (string.IsNullOrWhiteSpace(content))
            {
                return content;
            }

            // For example, "<%= imageAsset.VirtualPathRelative %>" becomes "<%=
            // imageAsset.GetVirtualPathRelative("cc") %>". The match ignores case, so
            // "ImageAsset.virtualPathRelative" is also replaced, by the exact form written here.
            // The trailing \b leaves longer names such as VirtualPathRelativeUrl untouched. The
            // replaced text no longer matches, so later runs change nothing.
            content = Regex.Replace(content, @"\bimageAsset\.VirtualPathRelative\b", "imageAsset.GetVirtualPathRelative(\"cc\")", RegexOptions.IgnoreCase);
            return content;
        }
    }
}
