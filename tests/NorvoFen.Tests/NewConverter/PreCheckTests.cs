using System;
using System.Data.Common;
using System.IO;
using NorvoFen.Tests.LegacyRuntimeBusinessLogic;
using NorvoFen.Upgrading.NewConverterRuntime.Webbing;
using NorvoFen.Upgrading.NewConverterRuntime.Webbing.BruteChecks;
using VistaDB.Provider;
using ZetaLongPaths;
using Xunit;

namespace NorvoFen.Tests.NewConverter
{
    /// <summary>
    /// The checks and readers that 027 runs on a project before converting it, on pre-1.25 projects (VistaDB) made
    /// by the legacy tests' project maker.
    /// </summary>
    public class PreCheckTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "new-converter-checks-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            VistaDBConnection.ClearAllPools();
            if (Directory.Exists(_folder)) Directory.Delete(_folder, true);
        }

        private string makeProject(string name, int databaseVersion) =>
            LegacyTestHost.MakeProject(Path.Combine(_folder, name), databaseVersion);

        private static void execute(string projectFolder, string sql)
        {
            using (DbConnection connection = new VistaDBConnection("Data Source=" + Path.Combine(projectFolder, "web", "web.vdb4")))
            {
                connection.Open();
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = sql;
                    command.ExecuteNonQuery();
                }
            }
        }

        [Fact]
        public void SettingsAndDatabaseKindAreRead()
        {
            var folder = makeProject("Read", 180);

            Assert.Equal("180", new WebProjectDynamicSettingsHelper(folder).GetValue("DatabaseVersion"));
            var information = WebProjectDatabaseInformationFactory.Create(new ZlpFileOrDirectoryInfo(folder));
            Assert.Equal(WebProjectDatabaseType.VistaDB, information.DatabaseType);
            Assert.Equal(Path.Combine(folder, "web", "web.vdb4"), information.DatabaseFilePath.FullName);
        }

        [Fact]
        public void TooOldProjectIsRefused()
        {
            // Version 40 with the settings XML of a newer 0.9 beta passes; without that XML it is too old.
            var folder = makeProject("Old", 40);
            new BruteTooOldChecker(folder).CheckV09OrGreater();

            execute(folder, "DELETE FROM [Settings] WHERE [Name]='WebSettingsXml'");
            Assert.Throws<ApplicationException>(() => new BruteTooOldChecker(folder).CheckV09OrGreater());
        }

        [Fact]
        public void DisallowedLayoutIsRefused()
        {
            var globalLayouts = Directory.CreateDirectory(Path.Combine(_folder, "GlobalLayouts", "Travel")).Parent.FullName;
            string check(string layoutFolderName, bool disableCheck = false)
            {
                var folder = makeProject(layoutFolderName, 180);
                LegacyTestHost.SetSetting(folder, "layoutSettings", $"<settings layoutFolderName=\"{layoutFolderName}\" />");
                try
                {
                    new BruteValidLayoutChecker(new ZlpDirectoryInfo(globalLayouts), folder).Check(disableCheck);
                    return null;
                }
                catch (Exception x)
                {
                    return x.Message;
                }
            }

            Assert.Contains("nicht mehr unterstützte Layout 'Popart'", check("Popart"));
            Assert.Contains("Nicht-Standard-Layout 'Own'", check("Own"));
            Assert.Null(check("Own2", disableCheck: true));
            // An old name that the mapping leads to a global layout.
            Assert.Null(check("Travel Neutral"));
        }
    }
}
