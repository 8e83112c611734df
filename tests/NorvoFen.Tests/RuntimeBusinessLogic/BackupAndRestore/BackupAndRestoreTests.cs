using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml;
using NorvoFen.RuntimeBusinessLogic.BackupAndRestore.Backup;
using NorvoFen.RuntimeBusinessLogic.BackupAndRestore.Backup.Targets;
using NorvoFen.RuntimeBusinessLogic.BackupAndRestore.Restore;
using NorvoFen.RuntimeBusinessLogic.Webbing.PublishingSettings;
using NorvoFen.Tests.RuntimeBusinessLogic.Publishing;
using NorvoFen.Tests.RuntimeBusinessLogic.TestProject;
using Xunit;
using ZetaShortPaths;

namespace NorvoFen.Tests.RuntimeBusinessLogic.BackupAndRestore
{
    /// <summary>
    /// Backs the test project up to a ZIP file and restores it as a new project; the scheduled
    /// backup also puts the ZIP file on the FTP server and keeps its history there.
    /// </summary>
    public class BackupAndRestoreTests
    {
        [Fact]
        public void BacksUpAProjectAndRestoresItAsANewOne()
        {
            using var testProject = TestWebProject.Create();
            var project = testProject.Project;
            var host = testProject.Host;
            File.WriteAllText(Path.Combine(testProject.FolderPath, "marker.txt"), "kept");
            File.WriteAllText(Path.Combine(project.SettingsOutput.GetOutputBaseFolder().CheckCreate().FullName, "index.html"), "built");
            var destination = Directory.CreateDirectory(Path.Combine(testProject.FolderPath, "..", Guid.NewGuid().ToString("N")));
            string restored = null;
            try
            {
                var backup = new CoreBackupController(project, host, project.Context.CachingEnvironment, project.Context.LayoutAndVariantLocator,
                        new ZipFileBackupTargetWriter(host, project))
                    .CreateBackup(new CoreBackupInformation
                    {
                        BackupDestinationFolderPath = destination, WantRegularDestination = true,
                        IncludeMedia = true, IncludeTemplates = true, IncludeCurrentLayout = true
                    });
                Assert.True(File.Exists(backup.ResultingFileOrFolderPath));

                var name = "Restored " + Guid.NewGuid().ToString("N");
                var result = new ProjectRestoreBackupController(project.Context, host, null, null, host, project.Context.CachingEnvironment, null, null)
                    .RestoreBackup(project, new RestoreBackupInformation { BackupZipFilePath = new FileInfo(backup.ResultingFileOrFolderPath), NewWebName = name });
                restored = result.DestinationFolderPath;

                Assert.Equal(host.ProjectsFolder.FullName.TrimEnd('/'), Path.GetDirectoryName(restored));
                Assert.Equal("kept", File.ReadAllText(Path.Combine(restored, "marker.txt")));
                Assert.False(Directory.Exists(Path.Combine(restored, "Output")));
                Assert.Equal(
                    Directory.GetFiles(testProject.FolderPath, "*.sdf", SearchOption.AllDirectories).Select(Path.GetFileName).OrderBy(n => n),
                    Directory.GetFiles(restored, "*.sdf", SearchOption.AllDirectories).Select(Path.GetFileName).OrderBy(n => n));
            }
            finally
            {
                destination.Delete(true);
                if (restored != null && Directory.Exists(restored)) Directory.Delete(restored, true);
            }
        }

        /// <summary>
        /// The scheduled backup uploads its ZIP file next to the site, records it in the project's
        /// online backup history, and removes the uploads that the history lists as too old.
        /// </summary>
        [Fact]
        public async Task TheScheduledBackupGoesOnTheFtpServerAndOldOnesLeaveIt()
        {
            var site = Path.Combine(NorvoFen.Tests.Publishing.ServerEngineTests.Home, "backup-" + Guid.NewGuid().ToString("N"));
            using var testProject = TestWebProject.Create();
            var project = testProject.Project;
            var destination = Directory.CreateDirectory(Path.Combine(testProject.FolderPath, "..", Guid.NewGuid().ToString("N")));
            try
            {
                project.SettingsPublishing.PublishingServer = PublishingTests.Server(project, WebPublishingProtocolType.Ftp, site);
                project.SettingsPublishing.Store();
                var settings = new ProjectBackupSettings(project, testProject.Host)
                {
                    DestinationFolderPath = destination, PublishToFtp = true, ScheduledBackupDeleteOldBackups = true,
                    CloudLocationUniqueNames = new string[0]
                };
                Directory.CreateDirectory(site);
                Process.Start("chmod", "777 " + site).WaitForExit();
                File.WriteAllText(Path.Combine(site, "Backup - old.zip"), "old");
                project.SettingsDynamic["onlineBackup.files"] = "<files><file date=\"01/01/2000 00:00:00\" fileName=\"Backup - old.zip\" /></files>";
                project.SettingsDynamic.Flush();

                var result = await new ProjectBackupController(project, testProject.Host, null).CreateScheduledBackupAsync(default);

                var uploaded = Path.GetFileName(result.ResultingFileOrFolderPath);
                Assert.Equal(File.ReadAllBytes(result.ResultingFileOrFolderPath), File.ReadAllBytes(Path.Combine(site, uploaded)));
                Assert.False(File.Exists(Path.Combine(site, "Backup - old.zip")));
                project.SettingsDynamic.Reload();
                var history = new XmlDocument();
                history.LoadXml((string)project.SettingsDynamic["onlineBackup.files"]);
                Assert.Equal(new[] { uploaded }, history.SelectNodes("/files/file/@fileName").Cast<XmlNode>().Select(n => n.Value));
            }
            finally
            {
                destination.Delete(true);
                if (Directory.Exists(site)) Directory.Delete(site, true);
            }
        }
    }
}
