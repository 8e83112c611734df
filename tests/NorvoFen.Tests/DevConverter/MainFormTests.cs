using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using NorvoFen.DevConverter.Main;
using NorvoFen.Tests.Backend;
using NorvoFen.Tests.MainConverter;
using NorvoFen.Tests.SolsaRel;
using NorvoFen.Upgrading.NewConverterRuntime.Webbing;
using Xunit;

namespace NorvoFen.Tests.DevConverter
{
    /// <summary>
    /// 026's window, driven in the test process on the shared UI thread; the converter that it runs is the built 027
    /// (app setting upgraderExeFilePath, as the program's .config may set it).
    /// </summary>
    [Collection(UiThread.Collection)]
    public class MainFormTests
    {
        public MainFormTests()
        {
            BackendFixture.SetAppSettings(("upgraderExeFilePath", ZpUpgrader.ExeFilePath));
        }

        private static T find<T>(Form form, string name) where T : Control => (T)form.Controls.Find(name, true)[0];

        /// <summary>
        /// Shows the window, enters the folders, clicks Convert and waits until the worker has ended; returns the log.
        /// </summary>
        private static string convert(string source, string destination)
        {
            string log = null;
            UiThread.Run(() =>
            {
                using (var form = new MainForm())
                {
                    form.Show();
                    find<TextBox>(form, "sourceFolderPathTextBox").Text = source;
                    find<TextBox>(form, "destinationFolderPathTextBox").Text = destination;
                    var button = find<Button>(form, "buttonConvert");
                    Assert.True(button.Enabled);
                    button.PerformClick();
                    var logBox = find<TextBox>(form, "logTextBox");
                    var started = DateTime.Now;
                    while (!logBox.Text.Contains("Verarbeitung beendet") && DateTime.Now - started < TimeSpan.FromSeconds(50))
                    {
                        Application.DoEvents();
                        Thread.Sleep(50);
                    }
                    log = logBox.Text;
                    Assert.True(button.Enabled);
                }
            });
            return log;
        }

        [Fact]
        public void ConvertMakesTheConvertedCopyInTheDestination()
        {
            var folder = ZpUpgrader.NewFolder("dev-converter");
            var source = ZpUpgrader.CopyTestProject(folder, "Website");
            var destination = Path.Combine(folder, "Konvertiert");

            var log = convert(source, destination);

            Assert.Contains("Erfolgreich konvertiert.", log);
            Assert.Contains("Erstellt im Ordner: " + Path.Combine(destination, "Website"), log);
            Assert.Equal("250", new WebProjectDynamicSettingsHelper(Path.Combine(destination, "Website")).GetValue("DatabaseVersion"));
        }

        // A copy of the same name in the destination stays: the new one gets the name with "-<ticks>". The name is the
        // source folder's, also when its path ends in a separator.
        [Fact]
        public void ConvertIntoATakenNameMakesATicksFolder()
        {
            var folder = ZpUpgrader.NewFolder("dev-converter");
            var source = ZpUpgrader.CopyTestProject(folder, "Website");
            var destination = Path.Combine(folder, "Konvertiert");
            Directory.CreateDirectory(Path.Combine(destination, "Website"));

            var log = convert(source + "/", destination);

            var created = Regex.Match(log, "Erstellt im Ordner: (.*)").Groups[1].Value.Trim();
            Assert.Matches("^Website-[0-9]{15,}$", Path.GetFileName(created));
            Assert.Equal(destination, Path.GetDirectoryName(created));
            Assert.True(File.Exists(Path.Combine(created, "content", "content.sdf")));
            Assert.Empty(Directory.GetFileSystemEntries(Path.Combine(destination, "Website")));
        }

        // The converter fails (a project whose database holds only its settings): the window lists the exception and ends
        // with "Mit Fehlern konvertiert".
        [Fact]
        public void FailingConversionEndsWithErrors()
        {
            var folder = ZpUpgrader.NewFolder("dev-converter");
            var source = ZpUpgrader.MakeSettingsOnlyProject(folder, "Broken");

            var log = convert(source, Path.Combine(folder, "Konvertiert"));

            Assert.Contains("Ausnahmen = ", log);
            Assert.Contains("Mit Fehlern konvertiert.", log);
            Assert.DoesNotContain("Erfolgreich konvertiert.", log);
        }

        // The folders are saved when the window closes (and on Convert) and shown again at the next start.
        [Fact]
        public void SavedFoldersAreShownAtTheNextStart()
        {
            var folder = ZpUpgrader.NewFolder("dev-converter");
            UiThread.Run(() =>
            {
                using (var form = new MainForm())
                {
                    form.Show();
                    find<TextBox>(form, "sourceFolderPathTextBox").Text = folder;
                    find<TextBox>(form, "destinationFolderPathTextBox").Text = Path.Combine(folder, "Konvertiert");
                    form.Close();
                }
                using (var form = new MainForm())
                {
                    form.Show();
                    Assert.Equal(folder, find<TextBox>(form, "sourceFolderPathTextBox").Text);
                    Assert.Equal(Path.Combine(folder, "Konvertiert"), find<TextBox>(form, "destinationFolderPathTextBox").Text);
                    Assert.True(find<Button>(form, "buttonConvert").Enabled);
                }
            });
        }

        // Convert is enabled only for an existing source and an absolute destination other than the source.
        [Fact]
        public void ConvertStaysDisabledForTheSourceAsDestinationOrAMissingSource()
        {
            var folder = ZpUpgrader.NewFolder("dev-converter");
            UiThread.Run(() =>
            {
                using (var form = new MainForm())
                {
                    form.Show();
                    var source = find<TextBox>(form, "sourceFolderPathTextBox");
                    var destination = find<TextBox>(form, "destinationFolderPathTextBox");
                    var button = find<Button>(form, "buttonConvert");

                    source.Text = folder;
                    destination.Text = Path.Combine(folder, "Konvertiert");
                    Assert.True(button.Enabled);

                    destination.Text = folder;
                    Assert.False(button.Enabled);
                    destination.Text = folder + "/";
                    Assert.False(button.Enabled);

                    source.Text = Path.Combine(folder, "Missing");
                    destination.Text = Path.Combine(folder, "Konvertiert");
                    Assert.False(button.Enabled);
                }
            });
        }
    }
}
