/*
 * Writes a fixed set of scheduled-backup defaults into a project: weekly backups into the global
 * backup folder, with media, templates and the current layout included, the output folder
 * excluded, and old backups pruned. Each assignment in the initializer goes through a
 * ProjectBackupSettings setter that writes and flushes the dynamic settings. The general settings
 * are then stored as well.
 */
using System.IO;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.BackupAndRestore.Backup;

public sealed class ProjectBackupDefaultApplier
{
    private WebProject project;
    private IBackupEnvironment backupEnvironment;

    public ProjectBackupDefaultApplier(WebProject project, IBackupEnvironment backupEnvironment)
    {
        this.project = project;
        this.backupEnvironment = backupEnvironment;
    }

    public const int DefaultDays = 7;

    public void Apply()
    {
        var bs = new ProjectBackupSettings(project, this.backupEnvironment)
        {
            WantScheduledBackup = true,
            WantRegularDestination = true,

            ScheduledBackupDownloadOnlineData = true,

            ScheduledBackupIncludeMedia = true,
            ScheduledBackupIncludeTemplates = true,
            ScheduledBackupIncludeOutputFolder = false,
            BackupCurrentLayoutFolder = true,

            DestinationFolderPath = new DirectoryInfo(this.backupEnvironment.FolderStorageManager.BackupFolder.FullName),
            ScheduledBackupFrequencyDays = DefaultDays,
            ScheduledBackupDeleteOldBackups = true,
        };

        this.project.SettingsGeneral.Store();
    }
}
