/*
 * Exposes the backup folder and a settable flag for reloading the web project when a folder path
 * changes.
 */
using ZetaLongPaths;

namespace NorvoFen.LegacyRuntimeBusinessLogic.BackupAndRestore.Backup
{
    public interface IBackupEnvironment
    {
        bool ReloadWebProjectOnFolderPathChange { get; set; }

        ZlpDirectoryInfo BackupFolder { get; }
    }
}
