using System;
using System.IO;
using System.Linq;
using ICSharpCode.SharpZipLib.Zip;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.Backup;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.Tests.RuntimeBusinessLogic.TestProject;
using Xunit;
using ZetaLongPaths;

namespace NorvoFen.Tests.RuntimeBusinessLogic.Backup
{
    public class BackupRestoreTests
    {
        /// <summary>The editor's backup settings: a folder of its own, no stationary project to start a restore from.</summary>
        private sealed class BackupEnvironment : IBackupEnvironment
        {
            public BackupEnvironment(string folderPath) => BackupFolder = new ZlpDirectoryInfo(folderPath);
            public bool ReloadWebProjectOnFolderPathChange { get; set; } = true;
            public ZlpDirectoryInfo StationaryReceiveProjectFolder => new ZlpDirectoryInfo(System.IO.Path.Combine(BackupFolder.FullName, "stationary"));
            public ZlpDirectoryInfo BackupFolder { get; }
        }

        [Fact]
        public void ZipBackupIsRestoredAsANewProject()
        {
            using var testProject = TestWebProject.Create();
            var project = testProject.Project;
            var page = project.PageManager.GetAllProjectFolders().First().ChildPages.Cast<WebPage>().First();
            page.Title = "Opening hours and holidays";
            page.Store(StoreInformation.All);
            var backupFolderPath = Path.Combine(testProject.FolderPath, "backups");
            Directory.CreateDirectory(backupFolderPath);
            var environment = new BackupEnvironment(backupFolderPath);
            var controller = new WebProjectBackupController(project, environment, testProject.Host);

            controller.CreateBackup(environment.BackupFolder, true, false, false, false, false, null);

            var zipFilePath = Assert.Single(Directory.GetFiles(backupFolderPath, WebProjectBackupController.AllBackupsSearchFileNameWildcard));
            using (var zip = new ZipFile(zipFilePath))
            {
                Assert.NotNull(zip.GetEntry("Database-Dump/database-table-Page.xml"));
            }
            Assert.Equal(project.SettingsGeneral.Title,
                WebProjectBackupController.ExtractWebProjectNameFromZipFileName(Path.GetFileNameWithoutExtension(zipFilePath).Replace(".zpautobackup", ""), true),
                ignoreCase: true);

            var restoredFolderPath = controller.RestoreBackup(new ZlpFileInfo(zipFilePath), "Restored " + Guid.NewGuid().ToString("N"), null);
            try
            {
                Assert.Equal(restoredFolderPath.TrimEnd('/'), project.BaseFolderPath.FullName.TrimEnd('/'));
                Assert.Contains(project.PageManager.GetAllPagesDeep(PageActiveMode.All, PageDirtyMode.All, StoreInformation.All),
                    p => p.Title == "Opening hours and holidays");
            }
            finally
            {
                project.Close(NorvoFen.RuntimeBase.ThreadPooling.WaitFinishedInfo.MainGroup, false);
                Directory.Delete(restoredFolderPath, true);
            }
        }

        /// <summary>
        /// The scheduled backup with the project's default options: made when due, this project's archives older than four
        /// periods pruned (another project's kept), not due again right after.
        /// </summary>
        [Fact]
        public void ScheduledBackupPrunesOnlyThisProjectsOldArchives()
        {
            using var testProject = TestWebProject.Create();
            var environment = new BackupEnvironment(Path.Combine(testProject.FolderPath, "backups"));
            var controller = new WebProjectBackupController(testProject.Project, environment, testProject.Host);
            var backupFolderPath = controller.DestinationFolderPath.FullName;
            string oldArchive(string title)
            {
                var filePath = Path.Combine(backupFolderPath, $"Backup - {title} - 2020-01-01 10_00_00 - 0.zpautobackup.zip");
                File.WriteAllText(filePath, "old");
                File.SetLastWriteTime(filePath, DateTime.Now.AddDays(-40));
                return filePath;
            }
            var ownOldArchive = oldArchive(Path.GetFileName(testProject.FolderPath).ToLowerInvariant());
            var otherOldArchive = oldArchive("another-project");
            var prefixedOldArchive = oldArchive(Path.GetFileName(testProject.FolderPath).ToLowerInvariant() + " - shop");
            Assert.True(controller.ShouldCreateScheduledBackupNow);

            controller.CreateScheduledBackup(null, null);

            Assert.False(File.Exists(ownOldArchive));
            Assert.True(File.Exists(otherOldArchive));
            Assert.True(File.Exists(prefixedOldArchive));
            Assert.Equal(3, Directory.GetFiles(backupFolderPath, WebProjectBackupController.AllBackupsSearchFileNameWildcard).Length);
            Assert.False(controller.ShouldCreateScheduledBackupNow);
        }
    }
}
