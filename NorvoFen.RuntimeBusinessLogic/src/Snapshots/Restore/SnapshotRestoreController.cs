/*
 * Restores a snapshot by handing its archive to ProjectRestoreBackupController as a backup zip
 * file under the new project name. It then reports the restored project's folder and whether a
 * rebuild is wanted.
 */
using NorvoFen.RuntimeBusinessLogic.BackupAndRestore.Restore;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Snapshots.Restore
{
    public sealed class SnapshotRestoreController
    {
        private readonly WebProject project;

        public SnapshotRestoreController(WebProject project)
        {
            this.project = project;
        }

        public SnapshotRestoreResult RestoreSnapshot(SnapshotRestoreInformation info)
        {
            var myController = new ProjectRestoreBackupController(
                this.project.Context,
                info.GlobalFolderEnvironment,
                info.LayoutDownloadProcessImplementer,
                info.WidgetDownloadProcessImplementer,
                info.BackupEnvironment,
                info.CachingEnvironment,
                info.Cancelable,
                info.UpgradeProject);

            // Only the archive path, the new name and progress go into RestoreBackupInformation;
            // everything else travels through the controller's constructor.
            var result = myController.RestoreBackup(
                this.project,
                new RestoreBackupInformation
                {
                    Progress = info.Cancelable,
                    BackupZipFilePath = info.SnapshotFilePath,
                    NewWebName = info.NewProjectName
                });

            // The destination folder path is wrapped in a ZspFileOrDirectoryInfo through
            // target-typed new.
            return new SnapshotRestoreResult
            {
                RestoredProjectPath = new(result.DestinationFolderPath),
                WantRebuild = result.WantRebuild,
            };
        }
    }
}
