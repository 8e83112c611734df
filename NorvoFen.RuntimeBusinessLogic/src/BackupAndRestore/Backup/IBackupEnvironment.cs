/*
 * Gives backup code the folder storage manager and a settable flag for reloading the web project
 * when a folder path changes.
 */
using NorvoFen.RuntimeBusinessLogic.FolderStorages;

namespace NorvoFen.RuntimeBusinessLogic.BackupAndRestore.Backup;

public interface IBackupEnvironment
{
    bool ReloadWebProjectOnFolderPathChange { get; set; }

    FolderStorageManager FolderStorageManager { get; }
}
