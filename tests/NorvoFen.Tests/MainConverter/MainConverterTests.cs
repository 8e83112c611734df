using System;
using System.Data.Common;
using System.Data.SqlServerCe;
using System.IO;
using NorvoFen.Tests.LegacyRuntimeBusinessLogic;
using NorvoFen.Upgrading.ClientLibrary.Helper;
using NorvoFen.Upgrading.NewConverterRuntime.Webbing;
using VistaDB.Provider;
using Xunit;

namespace NorvoFen.Tests.MainConverter
{
    public class MainConverterTests
    {
        // The job as 010 starts it: --input (010's JSON), --output, --skin; text progress in the progress file; exit code 0.
        // A major upgrade that is not forced into its folder goes to the projects folder (below the packaging folder).
        [Fact]
        public void ProjectGivenBy010sJsonContractIsConverted()
        {
            var folder = ZpUpgrader.NewFolder("json-contract");
            var project = ZpUpgrader.CopyTestProject(folder, "Website");
            var packaging = Path.Combine(folder, "Packaging");
            Directory.CreateDirectory(packaging);
            string json(string value) => Newtonsoft.Json.JsonConvert.ToString(value);
            var errorLog = Path.Combine(folder, "errors.log");
            var progress = Path.Combine(folder, "input.json.progress.json");
            File.WriteAllText(errorLog, string.Empty);
            var input = Path.Combine(folder, "input.json");
            File.WriteAllText(input, $"{{ \"WebProjectFileOrFolderPath\": {json(project)}, \"AlternativePackagingBaseFolderPath\": {json(packaging)}" +
                ", \"MainVersion\": \"17.2.0.0\", \"ShowUI\": false, \"Force\": true, \"IsMajorVersionUpgrade\": true, \"MajorUpgradeFromVersion\": 16" +
                $", \"TempErrorLogFilePath\": {json(errorLog)}, \"ProgressFilePath\": {json(progress)} }}");
            var output = Path.Combine(folder, "output.json");

            Assert.Equal(0, ZpUpgrader.Run($"--input=\"{input}\" --output=\"{output}\" --skin=\"light\"", out var text));

            Assert.Equal(string.Empty, File.ReadAllText(errorLog));
            Assert.Equal("\"Schritt 3 von 3 ‒ Projekt verschieben\"", File.ReadAllText(progress));
            var result = Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(output));
            var converted = Path.Combine(packaging, "Projects", "Website");
            Assert.Equal(converted, (string)result["ProjectBasePath"]);
            Assert.Empty(result["Exceptions"]);
            Assert.Equal("250", new WebProjectDynamicSettingsHelper(converted).GetValue("DatabaseVersion"));
        }

        // The converter on its own, the project given with -p: it shows its progress dialog ("Bitte warten") while it
        // converts; the project's database version tells that it is a major upgrade (into the projects folder).
        [Fact]
        public void ProjectOnTheCommandLineIsConvertedWithTheProgressDialogShown()
        {
            var folder = ZpUpgrader.NewFolder("command-line");
            var project = ZpUpgrader.CopyTestProject(folder, "Website");
            var packaging = Path.Combine(folder, "Packaging");
            Directory.CreateDirectory(packaging);
            var dialogShown = false;

            Assert.Equal(0, ZpUpgrader.Run($"-p \"{project}\" -a \"{packaging}\"", out _,
                () => dialogShown |= ZpUpgrader.WindowTitles().Contains("\"Bitte warten\"")));

            Assert.True(dialogShown);
            Assert.Equal("250", new WebProjectDynamicSettingsHelper(Path.Combine(packaging, "Projects", "Website")).GetValue("DatabaseVersion"));
        }

        // The layout download on the way: the project's layout is a global one (below the root installation folder that
        // 010's contract passes); the backend that zpupgrader.exe.config names (the stand-in, on its port) has a newer
        // version of it, which replaces the layout's folder.
        [Fact]
        public void NewerGlobalLayoutIsDownloadedFromTheBackend()
        {
            var folder = ZpUpgrader.NewFolder("layout-download");
            var project = ZpUpgrader.CopyTestProject(folder, "Website");
            using (DbConnection connection = new SqlCeConnection("Data Source=" + Path.Combine(project, "content", "content.sdf")))
            {
                connection.Open();
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = "UPDATE [Settings] SET [Value]='<settings layoutFolderName=\"Clean\" />' WHERE [Name]='layoutSettings'";
                    command.ExecuteNonQuery();
                }
            }
            void layout(string layoutFolder, string version)
            {
                Directory.CreateDirectory(Path.Combine(layoutFolder, "templates", "pages"));
                File.WriteAllText(Path.Combine(layoutFolder, "layout.json"), "{ \"settings\": { \"id\": \"clean\", \"version\": \"" + version + "\" } }");
                File.WriteAllText(Path.Combine(layoutFolder, "templates", "pages", "default.html"), "<html><body></body></html>");
            }
            var root = Path.Combine(folder, "Root");
            layout(Path.Combine(root, "Layouts", "Clean"), "1.0");
            var content = Path.Combine(folder, "Backend");
            layout(Path.Combine(content, "layouts", "Clean"), "2.1");
            File.WriteAllText(Path.Combine(content, "layouts", "Clean", "style.css"), "body { color: black; }");
            string json(string value) => Newtonsoft.Json.JsonConvert.ToString(value);
            var input = Path.Combine(folder, "input.json");
            File.WriteAllText(input, $"{{ \"WebProjectFileOrFolderPath\": {json(project)}, \"RootInstallationFolderPath\": {json(root)}" +
                $", \"AlternativePackagingBaseFolderPath\": {json(Directory.CreateDirectory(Path.Combine(folder, "Packaging")).FullName)}" +
                ", \"MainVersion\": \"17.2.0.0\", \"ShowUI\": false, \"Force\": true, \"IsMajorVersionUpgrade\": true, \"MajorUpgradeFromVersion\": 16 }");

            int exitCode;
            using (new BackendServer.BackendService(content, 49581))
            {
                exitCode = ZpUpgrader.Run($"--input=\"{input}\" --output=\"{Path.Combine(folder, "output.json")}\"", out _);
            }

            Assert.Equal(0, exitCode);
            Assert.Contains("\"2.1\"", File.ReadAllText(Path.Combine(root, "Layouts", "Clean", "layout.json")));
            Assert.True(File.Exists(Path.Combine(root, "Layouts", "Clean", "style.css")));
        }

        // The pre-checks before any conversion (-p, as the converter runs on its own): a project older than 0.9 (database
        // version below 47, no 0.9-beta settings), and one of an older program (below 199) whose layout is no longer supported.
        [Fact]
        public void TooOldProjectAndDisallowedLayoutAreRefused()
        {
            var packaging = ZpUpgrader.NewFolder("packaging");

            var tooOld = LegacyTestHost.MakeProject(ZpUpgrader.NewFolder("too-old"), 40);
            using (DbConnection connection = new VistaDBConnection("Data Source=" + Path.Combine(tooOld, "web", "web.vdb4")))
            {
                connection.Open();
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = "DELETE FROM [Settings] WHERE [Name]='WebSettingsXml'";
                    command.ExecuteNonQuery();
                }
            }
            Assert.Equal(1, ZpUpgrader.Run($"-p \"{tooOld}\" -a \"{packaging}\"", out var output));
            Assert.Equal("Project is too old to upgrade by additional checks.", File.ReadAllText(ZpUpgrader.ExceptionMessageFilePath));

            var popart = LegacyTestHost.MakeProject(ZpUpgrader.NewFolder("popart"), 180);
            LegacyTestHost.SetSetting(popart, "layoutSettings", "<settings layoutFolderName=\"Popart\" />");
            Assert.Equal(1, ZpUpgrader.Run($"-p \"{popart}\" -a \"{packaging}\"", out output));
            Assert.Equal("Das Projekt kann nicht aktualisiert werden, weil es das nicht mehr unterstützte Layout 'Popart' verwendet.",
                File.ReadAllText(ZpUpgrader.ExceptionMessageFilePath));
        }

        // A failure inside the conversion (a project whose database holds only its settings: the pre-checks pass, the
        // conversion fails), run as 010 runs it: the exception is appended to the error log that 010 named, written beside
        // the exe (serialized and as text), and the result still goes to --output; exit code 1.
        [Fact]
        public void ConverterErrorIsWrittenToTheErrorLogAndTheExceptionFiles()
        {
            var folder = ZpUpgrader.NewFolder("converter-error");
            var project = ZpUpgrader.MakeSettingsOnlyProject(folder, "Broken");
            var errorLog = Path.Combine(folder, "errors.log");
            File.WriteAllText(errorLog, string.Empty);
            var input = Path.Combine(folder, "input.json");
            File.WriteAllText(input, "{ \"WebProjectFileOrFolderPath\": " + Newtonsoft.Json.JsonConvert.ToString(project) +
                ", \"MainVersion\": \"17.2.0.0\", \"ShowUI\": false, \"Force\": true, \"IsMajorVersionUpgrade\": true, \"MajorUpgradeFromVersion\": 16" +
                ", \"TempErrorLogFilePath\": " + Newtonsoft.Json.JsonConvert.ToString(errorLog) + " }");
            var output = Path.Combine(folder, "output.json");

            Assert.Equal(1, ZpUpgrader.Run($"--input=\"{input}\" --output=\"{output}\" --skin=\"light\"", out _));

            var message = File.ReadAllText(ZpUpgrader.ExceptionMessageFilePath);
            Assert.StartsWith("Fehler beim", message);
            Assert.Contains(message, File.ReadAllText(errorLog));
            var exception = SerializationHelper.DeserializeFromFile<Exception>(ZpUpgrader.ExceptionFilePath);
            Assert.Equal(message, exception.Message);
            Assert.Contains(project, File.ReadAllText(output));
        }

        // Converted where it lies (-n true: no copy, no move), a failed conversion leaves the project's folder in place
        // (with the upgrade's protocol); only a copy that the converter made is thrown away.
        [Fact]
        public void FailedConversionInPlaceKeepsTheProjectFolder()
        {
            var folder = ZpUpgrader.NewFolder("in-place-error");
            var project = ZpUpgrader.MakeSettingsOnlyProject(folder, "Broken");

            Assert.Equal(1, ZpUpgrader.Run($"-p \"{project}\" -a \"{Directory.CreateDirectory(Path.Combine(folder, "Packaging")).FullName}\" -n true", out _));

            Assert.StartsWith("Fehler beim", File.ReadAllText(ZpUpgrader.ExceptionMessageFilePath));
            Assert.True(File.Exists(Path.Combine(project, "Broken.zpproject")));
            Assert.True(File.Exists(Path.Combine(project, "content", "content.sdf")));
        }
    }
}
