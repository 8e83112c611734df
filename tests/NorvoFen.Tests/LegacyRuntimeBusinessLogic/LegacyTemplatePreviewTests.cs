using System;
using System.IO;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts.Preview;
using Ralvenor.VoyagerLibrary.Common.IO;
using ZetaLongPaths;
using Xunit;

namespace NorvoFen.Tests.LegacyRuntimeBusinessLogic
{
    /// <summary>
    /// The layout editor's template preview through the older render engine.
    /// </summary>
    public class LegacyTemplatePreviewTests
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "legacy-preview-" + Guid.NewGuid().ToString("N"));

        [Fact]
        public void PreviewRendersThePageThroughTheLayoutIntoItsPreviewFolder()
        {
            var host = new LegacyTestHost(Path.Combine(_folder, "host"));
            var folder = LegacyTestHost.MakeProject(Path.Combine(_folder, "Test"), 194);
            // A layout in the project's own layouts folder: the project's template with another page
            // template, which shows two layout items (a default value and a formula).
            var layoutFolder = Path.Combine(folder, "Layouts", "Blue");
            Directory.CreateDirectory(Path.Combine(layoutFolder, "templates"));
            Directory.CreateDirectory(Path.Combine(layoutFolder, "meta"));
            Directory.CreateDirectory(Path.Combine(layoutFolder, "_media"));
            File.Copy(Path.Combine(folder, "Template.zptpl"), Path.Combine(layoutFolder, "Template.zptpl"));
            File.Copy(Path.Combine(folder, "_media", "site.css"), Path.Combine(layoutFolder, "_media", "site.css"));
            File.WriteAllText(Path.Combine(layoutFolder, "templates", "default.html"),
                "<html><head><title>#page(title)</title></head><body class=\"blue\"><h1 style=\"color: #text(color)\">#text(headline)</h1>" +
                "<zp:grid type=\"area\">Main<zp:param name=\"grid-template\" value=\"Main\" /><zp:param name=\"area-name\" value=\"Standard\" /></zp:grid></body></html>");
            File.WriteAllText(Path.Combine(layoutFolder, "meta", "configuration.xml"),
                "<layout id=\"1\" name=\"Blue\"><categories><category name=\"Texts\"><group name=\"Head\">" +
                "<item uniqueID=\"headline\" name=\"Headline\" editorType=\"zeta.text\" defaultValue=\"Blue headline\" />" +
                "<item uniqueID=\"color\" name=\"Color\" editorType=\"zeta.colorselection\" formula=\"#336699\" /></group></category></categories></layout>");
            var project = host.ManufactureNewWebProject(false);
            project.Events.CheckOpen.Add((sender, e) => e.Success = true);
            project.Load(new ZlpFileOrDirectoryInfo(folder));
            var layout = host.LayoutManager.GetLayoutByFolderName("Blue", project.SettingsGeneral.LocalLayoutsFolder);

            // The page selected in the main window: Home.
            var generator = new LayoutEditorPreviewGeneratorAccurate(host, project, 2);
            generator.Initialize(layout);
            generator.CreatePreview(_ => CancelMode.None);

            Assert.Equal(Path.Combine(layoutFolder, "preview", "index.html"), generator.PreviewFilePath.FullName);
            var html = File.ReadAllText(generator.PreviewFilePath.FullName);
            Assert.Contains("<body class=\"blue\"><h1 style=\"color: #336699\">Blue headline</h1>", html);
            Assert.Contains("Hello legacy world.", html);
            Assert.True(File.Exists(Path.Combine(layoutFolder, "preview", "_media", "site.css")));
            generator.Uninitialize();
            // The preview works on a clone: the project's own output folder stays as it was.
            Assert.Equal(Path.Combine(folder, "Output"), project.SettingsOutput.GetOutputBaseFolder().FullName);
            Assert.False(File.Exists(Path.Combine(folder, "Output", "index.html")));
        }
    }
}
