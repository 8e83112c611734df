/*
 * Appends embedded CSS to the styles.css files of a project's local layout and linked templates,
 * once per project. CheckConvert is guarded by the flag TemplateOrLayoutCssGridConverter2.didRun
 * in the project's dynamic settings, and it sets and flushes that flag after its pass.
 * modifyStylesFile finds every styles.css below a folder. processCssFile rewrites a file only when
 * coreProcessCssFile returns different text. coreProcessCssFile appends the zpTABs.inc resource
 * unless the file already contains the word zpTABs.
 */
#region -using directives--------------------------------------------------------
#endregion ---------------------------------------------------------------------

namespace NorvoFen.LegacyRuntimeBusinessLogic.Upgrading.Web.Core.FromV12
{
    using System;
    using System.IO;
    using System.Reflection;
    using System.Text.RegularExpressions;
    using ZetaLongPaths;
    using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
    using NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts;
    using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;
    using Ralvenor.VoyagerLibrary.Common;
    using Ralvenor.VoyagerLibrary.Common.IO;

    public class TemplateOrLayoutCssGridConverter2
    {
        private readonly IRuntimeBusinessLogicHost _host;
        private readonly WebProject _project;
        private readonly Cancelable _cancelable;

        public TemplateOrLayoutCssGridConverter2(
          IRuntimeBusinessLogicHost host,
          WebProject project,
          Cancelable cancelable
          )
        {
            _host = host;
            _project = project;
            _cancelable = cancelable;
        }

        public void CheckConvert()
        {
            // Widget projects are skipped, and no flag is written for them.
            if (!_project.IsWidgetWebProject && !ConvertHelper.ToBoolean(_project.SettingsDynamic["TemplateOrLayoutCssGridConverter2.didRun"]))
            {
                var didChange = false;

                // With a local, existing layout, both the layout folder and every linked template
                // folder are processed. With no layout defined, only the templates are processed.
                // With a defined layout that is missing or not local, nothing is modified, though
                // the flag is still set below.
                if (_project.SettingsLayout.IsLayoutDefined && _project.SettingsLayout.ExistsLayout && LocalLayoutHelper.IsLocalLayout(_project, _project.SettingsLayout.Layout))
                {
                    didChange = true;
                    modifyStylesFile(_project.SettingsLayout.LayoutFolderPath);
                }
                if (!_project.SettingsLayout.IsLayoutDefined || didChange)
                {
                    foreach (var link in _project.SettingsTemplateLink.TemplateLinks)
                    {
                        modifyStylesFile(link.TemplateFolder.FullName);
                    }
                }

                // The flag is set even when no file changed, so this pass runs at most once per
                // project.
                _project.SettingsDynamic["TemplateOrLayoutCssGridConverter2.didRun"] = true;
                _project.SettingsDynamic.Flush();
            }
        }

        private static void modifyStylesFile(string baseFolderPath)
        {
            var files = ZlpIOHelper.GetFiles(baseFolderPath, "styles.css", SearchOption.AllDirectories);
            foreach (var stylesCssFile in files)
            {
                processCssFile(stylesCssFile);
            }
        }


        private static void processCssFile(ZlpFileInfo stylesCssFile)
        {
            var oldContent = stylesCssFile.ReadAllText();
            var newContent = coreProcessCssFile(oldContent);
            if (newContent != oldContent)
            {
                ZlpIOHelper.WriteAllText(stylesCssFile.FullName, newContent);
            }
        }

        public static string coreProcessCssFile(string content)
        {
            var addContent = getCssContent();

            // Null, empty or whitespace-only content becomes the resource text alone, with no
            // leading line breaks.
            if (string.IsNullOrWhiteSpace(content))
            {
                return addContent;
            }

            // A case-sensitive whole-word test. A file that already contains zpTABs is returned
            // unchanged, so the block is not appended a second time.
            if (Regex.IsMatch(content, @"\bzpTABs\b"))
            {
                return content;
            }

            // For example, "body{}" becomes "body{}", then two line breaks, then the resource
            // text. If the resource is missing, addContent is empty and only the two line breaks
            // are appended.
            return content + Environment.NewLine + Environment.NewLine + addContent;
        }

        private static string getResourceName()
        {
            // The name is built from the namespace of TemplateOrLayoutCssGridConverter, giving
            // that namespace followed by ".zpTABs.inc".
            return string.Format("{0}.zpTABs.inc", typeof(TemplateOrLayoutCssGridConverter).Namespace);
        }

        private static string getCssContent()
        {
            var assembly = Assembly.GetExecutingAssembly();
            var stream = assembly.GetManifestResourceStream(getResourceName());
            // A missing resource yields an empty string instead of an exception.
            if (stream == null)
                return string.Empty;

            // Disposing the reader also closes the resource stream.
            using (var streamReader = new StreamReader(stream))
            {
                return streamReader.ReadToEnd();
            }
        }
    }
}
