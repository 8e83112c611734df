using System;
using System.IO;
using System.Linq;
using NorvoFen.RuntimeBase.ThreadPooling;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.Tests.RuntimeBusinessLogic.TestProject;
using NorvoFen.RuntimeBusinessLogic.Upgrading.Core;
using NorvoFen.Upgrading.NewConverterRuntime.Upgrading;
using NorvoFen.Upgrading.NewConverterRuntime.Upgrading.Helper;
using ZetaShortPaths;
using Xunit;

namespace NorvoFen.Tests.NewConverter
{
    public class UpgradeEverythingTests
    {
        /// <summary>
        /// Sets the test project back to an older database version, with its layout's variant "01-Blue", a public address
        /// and what step 244 removes (a dynamically linked asset), and closes it.
        /// </summary>
        internal static void SetBack(WebProject project, int databaseVersion)
        {
            // A variant of the project's layout.
            project.SettingsLayout.VariantFolderName = "01-Blue";
            project.SettingsLayout.Store();
            // The public address, which the sitemap of a build names.
            project.SettingsGeneral.WwwAddress = "https://www.example.com/";
            project.SettingsGeneral.Store();

            project.DataQuerier.ExecuteNonQuery("INSERT INTO [Asset] ([Name], [IsDynamicallyLinked]) VALUES ('Linked', 1)");
            project.SettingsDynamic["DatabaseVersion"] = databaseVersion;
            project.SettingsDynamic.Persist();
            project.Close(WaitFinishedInfo.MainGroup, true);
        }

        internal static int DatabaseVersionOf(TestWebProject testProject)
        {
            var project = Open(testProject);
            try
            {
                return project.GetDatabaseVersion();
            }
            finally
            {
                project.Close(WaitFinishedInfo.MainGroup, true);
            }
        }

        internal static WebProject Open(TestWebProject testProject)
        {
            var project = testProject.Host.ManufactureNewWebProject(false);
            project.Load(new ZspFileOrDirectoryInfo(testProject.FolderPath));
            return project;
        }

        [Fact]
        public void UpgradeEverythingRaisesAnOlderProjectToTheCurrentVersion()
        {
            using (var testProject = TestWebProject.Create())
            {
                SetBack(testProject.Project, 241);
                var backupFolder = testProject.Host.FolderStorageManager.BackupFolder.FullName;
                var backupsBefore = Directory.GetFiles(backupFolder).Length;

                var upgradeInformation = information(testProject);
                upgradeInformation.Validate = true;
                upgradeInformation.RebuildAtTheEnd = true;
                var result = UpgradeController.UpgradeEverything(upgradeInformation);

                Assert.Empty(result.Exceptions);
                Assert.Equal(testProject.FolderPath, result.ProjectBasePath);
                Assert.Contains("Es wurde eine Verknüpfung entfernt.", result.EndUserInfos);
                // The copy of the project before the upgrade, and the protocol of the upgrade in the project.
                Assert.Equal(backupsBefore + 1, Directory.GetFiles(backupFolder).Length);
                var protocol = Directory.GetFiles(Path.Combine(testProject.FolderPath, "UpgradeResults"), "stage.txt", SearchOption.AllDirectories);
                // (Reports within one second share a folder: the later stage's text stands.)
                Assert.Contains(protocol, p => File.ReadAllText(p) == "Successful upgrading of temporary project." || File.ReadAllText(p) == "After successful validating.");
                Assert.All(protocol, p => Assert.True(File.Exists(Path.Combine(Path.GetDirectoryName(p), "system-environment.txt"))));

                var upgraded = Open(testProject);
                try
                {
                    Assert.Equal(250, upgraded.GetDatabaseVersion());
                    Assert.Equal("12.5", Convert.ToString(upgraded.SettingsDynamic["ProgramVersion"]));
                    Assert.Equal(0, Convert.ToInt32(upgraded.DataQuerier.ExecuteValue("SELECT COUNT(*) FROM [Asset] WHERE [IsDynamicallyLinked] = 1")));
                    // The layout and its variant stay the project's; the site is built anew from them.
                    Assert.Equal(TestWebProject.LayoutFolderName, upgraded.SettingsLayout.LayoutFolderName);
                    Assert.Equal("01-Blue", upgraded.SettingsLayout.VariantFolderName);
                    Assert.True(File.Exists(Path.Combine(upgraded.SettingsOutput.GetOutputBaseFolder().FullName, "index.html")));
                }
                finally
                {
                    upgraded.Close(WaitFinishedInfo.MainGroup, true);
                }
            }
        }

        [Fact]
        public void QuickPathUpgradesInPlaceWithoutACopy()
        {
            // From 243 on, every step may run without a backup: the project is upgraded where it is.
            using (var testProject = TestWebProject.Create())
            {
                SetBack(testProject.Project, 243);
                var backupFolder = testProject.Host.FolderStorageManager.BackupFolder.FullName;
                var backupsBefore = Directory.GetFiles(backupFolder).Length;

                var result = UpgradeController.UpgradeEverything(information(testProject));

                Assert.Empty(result.Exceptions);
                Assert.Contains("Es wurde eine Verknüpfung entfernt.", result.EndUserInfos);
                Assert.Equal(backupsBefore, Directory.GetFiles(backupFolder).Length);
                Assert.False(Directory.Exists(Path.Combine(testProject.FolderPath, "UpgradeResults")));
                Assert.Equal(250, DatabaseVersionOf(testProject));
            }
        }

        [Fact]
        public void MajorUpgradeKeepsTheOldProjectBesideTheUpgradedOne()
        {
            using (var testProject = TestWebProject.Create())
            {
                SetBack(testProject.Project, 241);
                var upgradeInformation = information(testProject);
                upgradeInformation.IsMajorUpgrade = true;

                var result = UpgradeController.UpgradeEverything(upgradeInformation);

                // The project stays in the projects folder under its name; the one there before is renamed.
                Assert.Equal(testProject.FolderPath, result.ProjectBasePath);
                var old = Directory.GetDirectories(Path.GetDirectoryName(testProject.FolderPath), Path.GetFileName(testProject.FolderPath) + " - Old - *");
                try
                {
                    Assert.Single(old);
                    Assert.True(File.Exists(Path.Combine(old[0], TestWebProject.ConfigurationFileName)));
                    Assert.Equal(250, DatabaseVersionOf(testProject));
                }
                finally
                {
                    foreach (var folder in old) Directory.Delete(folder, true);
                }
            }
        }

        private static UpgradeInformation information(TestWebProject testProject) => new UpgradeInformation
        {
            WebProjectContext = testProject.Project.Context,
            BackupEnvironment = testProject.Host,
            CurrentProjectBaseFolderPath = testProject.FolderPath,
            DestinationProjectBaseFolderPath = testProject.FolderPath,
            LatestProgramVersion = new Version(12, 5),
            KeepTemporaryProjectOnError = true,
        };

        [Fact]
        public void ProjectsOutsideTheConvertersVersionsAreRefused()
        {
            using (var testProject = TestWebProject.Create())
            {
                SetBack(testProject.Project, 150);
                var tooOld = Assert.Throws<ApplicationException>(() => UpgradeController.UpgradeEverything(information(testProject)));
                Assert.Equal("Database (version 150) is older than the program (version 199) expects.", tooOld.Message);
            }

            // A project of a newer program: the temporary copy is kept for the caller (as asked), the project is left as it was.
            using (var testProject = TestWebProject.Create())
            {
                SetBack(testProject.Project, 251);
                var tooNew = Assert.Throws<UpgradeException>(() => UpgradeController.UpgradeEverything(information(testProject)));
                Assert.IsType<MustUpdateProgramException>(tooNew.InnerException);
                var temporaryFolderPath = (string)tooNew.Data["TemporaryProjectOnErrorFolderPath"];
                Assert.NotEqual(testProject.FolderPath, temporaryFolderPath);
                Assert.True(Directory.Exists(temporaryFolderPath));
                Directory.Delete(temporaryFolderPath, true);
                Assert.Equal(251, DatabaseVersionOf(testProject));
            }
        }
    }
}
