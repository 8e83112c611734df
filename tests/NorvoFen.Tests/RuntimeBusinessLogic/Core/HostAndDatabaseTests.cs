using System.IO;
using System.Linq;
using NorvoFen.RuntimeBusinessLogic.Webbing.ProjectStorage;
using NorvoFen.Tests.RuntimeBusinessLogic.TestProject;
using Xunit;

namespace NorvoFen.Tests.RuntimeBusinessLogic.Core
{
    public class HostAndDatabaseTests
    {
        [Fact]
        public void Host_starts_unlicensed_and_folder_storages_give_their_folders()
        {
            var host = TestHost.Instance;

            Assert.True(host.IsInitialized);
            // The run is unlicensed: the licence manager holds the freeware licence.
            Assert.True(host.LicenseManager.IsFreeware);
            Assert.Equal("ZP12F", host.ApplicationLicenseShortName);
            // The per-user folders lie below the packaging folder; those with a create are made on access.
            Assert.Equal(Path.Combine(host.PackagingFolderPath, "Backup"), host.BackupFolder.FullName);
            Assert.True(Directory.Exists(host.FolderStorageManager.MiscSettingsFolderPath.FullName));
            Assert.Equal(Path.Combine(host.PackagingFolderPath, "Stationary", "Widgets"), host.WidgetsFolder.FullName);
            Assert.Equal(Path.Combine(host.PackagingFolderPath, "Projects"), host.ProjectsFolder.FullName);
        }

        [Fact]
        public void Project_database_is_created_from_EmptySqlCe_and_the_schema()
        {
            var folderPath = TestWebProject.NewProjectFolderPath();
            TestWebProject.CreateEmptyProject(folderPath);

            var project = TestHost.Instance.ManufactureNewWebProject(false);
            project.Load(new ZetaShortPaths.ZspFileOrDirectoryInfo(folderPath));
            try
            {
                Assert.Equal(WebDatabaseType.SqlCe, project.DatabaseInformation.DatabaseType);
                var tables = project.DataQuerier.GetTableNames();
                Assert.Contains("Page", tables);
                Assert.Contains("PageItem", tables);
                Assert.Contains("Lock", tables);
                Assert.Contains("Asset", tables);
                Assert.Empty(project.PageManager.GetAllProjectFolders());
            }
            finally
            {
                project.Close(NorvoFen.RuntimeBase.ThreadPooling.WaitFinishedInfo.MainGroup, true);
            }
        }

        [Fact]
        public void A_guard_closed_on_a_disposal_path_is_not_reopened_by_OpenAll()
        {
            var file = Path.Combine(Path.GetTempPath(), System.Guid.NewGuid().ToString("N") + ".sdf");
            File.WriteAllText(file, "");
            var guard = new ConnectionPoolGuardingSqlCeConnection(new Ralvenor.VoyagerLibrary.Data.SmartConnectionString("Data Source=" + file));
            var held = guard;

            ConnectionPoolGuardingSqlCeConnection.SafeCloseFully(ref guard, true);
            ConnectionPoolGuardingSqlCeConnection.OpenAll();

            Assert.DoesNotContain("ConnectionState: Open", held.Dump());
        }
    }
}
