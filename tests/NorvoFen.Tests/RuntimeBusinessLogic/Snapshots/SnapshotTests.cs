using System;
using System.Drawing;
using System.IO;
using System.Linq;
using NorvoFen.RuntimeBusinessLogic.Snapshots.Create;
using NorvoFen.RuntimeBusinessLogic.Snapshots.Manage;
using NorvoFen.RuntimeBusinessLogic.Snapshots.Restore;
using NorvoFen.Tests.RuntimeBusinessLogic.TestProject;
using Xunit;

namespace NorvoFen.Tests.RuntimeBusinessLogic.Snapshots
{
    /// <summary>
    /// Takes a snapshot of the test project, finds it in the project's list and restores it as a new
    /// project. No screenshot engine runs here: the snapshot keeps the default preview image.
    /// </summary>
    public class SnapshotTests
    {
        [Fact]
        public void TakesASnapshotListsItAndRestoresIt()
        {
            using var testProject = TestWebProject.Create();
            var project = testProject.Project;
            var host = testProject.Host;
            File.WriteAllText(Path.Combine(testProject.FolderPath, "marker.txt"), "before");
            string restored = null;
            try
            {
                using var noScreenshot = new Bitmap(4, 3);
                new SnapshotCreationController(project).CreateSnapshot(new SnapshotCreationInformation
                {
                    Description = "first", IgnoreScreenshotCreationErrors = true, NoScreenshotAvailableImage = noScreenshot,
                    GlobalFolderEnvironment = host, BackupEnvironment = host,
                    CachingEnvironment = project.Context.CachingEnvironment, LayoutAndVariantLocator = project.Context.LayoutAndVariantLocator,
                });
                File.WriteAllText(Path.Combine(testProject.FolderPath, "marker.txt"), "after");

                var snapshot = new SnapshotManagementController(project).GetAllSnapshots().Single();
                Assert.Equal("first", snapshot.Description);
                Assert.NotNull(snapshot.Preview);

                var name = "Snapshot " + Guid.NewGuid().ToString("N");
                var result = new SnapshotRestoreController(project).RestoreSnapshot(new SnapshotRestoreInformation
                {
                    SnapshotFilePath = snapshot.BackupFile, NewProjectName = name,
                    GlobalFolderEnvironment = host, BackupEnvironment = host, CachingEnvironment = project.Context.CachingEnvironment,
                });
                restored = result.RestoredProjectPath.FullName;

                Assert.Equal("before", File.ReadAllText(Path.Combine(restored, "marker.txt")));
                Assert.False(Directory.Exists(Path.Combine(restored, "snapshots")));
                Assert.True(result.WantRebuild);
            }
            finally
            {
                if (restored != null && Directory.Exists(restored)) Directory.Delete(restored, true);
            }
        }
    }
}
