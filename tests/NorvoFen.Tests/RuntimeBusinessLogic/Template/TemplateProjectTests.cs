using System;
using System.IO;
using System.Linq;
using NorvoFen.RuntimeBusinessLogic.Template.ColorSchemes;
using NorvoFen.RuntimeBusinessLogic.TemplateWebbingConnection;
using NorvoFen.Tests.RuntimeBusinessLogic.TestProject;
using Xunit;
using ZetaLongPaths;

namespace NorvoFen.Tests.RuntimeBusinessLogic.Template
{
    public class TemplateProjectTests
    {
        internal static string DataFolderPath(string name) =>
            Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "RuntimeBusinessLogic", "Template", "Data", name);

        /// <summary>A copy of a data folder in a new temporary folder.</summary>
        internal static string CopyToTemporaryFolder(string name, string destination = null)
        {
            destination ??= Path.Combine(Path.GetTempPath(), "NorvoFenTemplate-" + Guid.NewGuid().ToString("N"), name);
            TestWebProject.CopyFolder(DataFolderPath(name), destination);
            return destination;
        }

        /// <summary>
        /// The template projects read text templates of the widgets template project too, which lies in the
        /// host's widgets folder (as in the program's installation).
        /// </summary>
        internal static void PutWidgetsTemplateProject(TestHost host)
        {
            Directory.CreateDirectory(host.WidgetsFolder.FullName);
            File.Copy(Path.Combine(DataFolderPath("Widgets"), "widgets.zptpl"), Path.Combine(host.WidgetsFolder.FullName, "widgets.zptpl"), true);
        }

        /// <summary>
        /// A template project loads through the host's template projects manager: its text templates (with
        /// those of the widgets template project in the host's widgets folder) and template files; the host's
        /// themes (a colour derived from its parent) and a colour scheme load too.
        /// </summary>
        [Fact]
        public void LoadsATemplateProjectWithThemesAndColourSchemes()
        {
            var host = TestHost.Instance;
            var folderPath = CopyToTemporaryFolder("TestTemplate");
            PutWidgetsTemplateProject(host);
            var project = new TemplateProjectsManager(host).GetTemplateProjectByFolder(folderPath);

            Assert.Equal("(c) Test", project.TextTemplateManager.GetTextTemplate("copyright").Value);
            Assert.Equal("From the widgets", project.TextTemplateManager.GetTextTemplate("widgetNote").Value);
            Assert.Equal(new[] { "index.html" }, project.TemplateFileManager.GetFilePaths("*.html").Select(f => f.Name).ToArray());
            // A template file added after the file cache was filled is read from disk.
            var addedFile = new ZlpFileInfo(Path.Combine(folderPath, "templates", "added.html"));
            File.WriteAllText(addedFile.FullName, "<html>added</html>");
            Assert.Equal("<html>added</html>", project.TemplateFileManager.GetTemplateFileContent(addedFile, out _));

            // A reloaded project still follows the host's cache clear: its edited file is read again.
            project.Reload();
            var templateFilePath = Path.Combine(folderPath, "test.zptpl");
            File.WriteAllText(templateFilePath, File.ReadAllText(templateFilePath).Replace("(c) Test", "(c) Edited"));
            host.AppCacheManager.ClearAll();
            Assert.Equal("(c) Edited", project.TextTemplateManager.GetTextTemplate("copyright").Value);

            var themeFolderPath = Path.Combine(host.ThemesFolders[0].FullName, "Blue");
            CopyToTemporaryFolder("Blue", themeFolderPath);
            try
            {
                var theme = host.ThemeManager.GetThemeByFolderName("Blue", null);
                Assert.Equal("Blue", theme.Configuration.ThemeName);
                Assert.Equal("#19334C", theme.Configuration.AllItems.GetByUniqueID("light").CalculatedValue);

                // A stored visibility that differs from the item's default survives a reload.
                theme.Configuration.AllItems.GetByUniqueID("main").IsEndUserVisible = false;
                theme.Configuration.Store();
                Assert.False(host.ThemeManager.GetThemeByFolderName("Blue", null).Configuration.AllItems.GetByUniqueID("main").IsEndUserVisible);
            }
            finally
            {
                Directory.Delete(themeFolderPath, true);
            }

            var scheme = new ColorScheme(host, new ZlpDirectoryInfo(DataFolderPath("Sea")));
            Assert.Equal("Sea", scheme.Name);
            Assert.Equal(new[] { System.Drawing.Color.FromArgb(0x33, 0x66, 0x99).ToArgb(), System.Drawing.Color.FromArgb(0xf0, 0xe0, 0xc0).ToArgb() },
                scheme.Colors.DirectColors.Select(c => c.ToArgb()).ToArray());
        }
    }
}
