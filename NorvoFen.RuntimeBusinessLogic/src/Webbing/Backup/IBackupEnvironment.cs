using ZetaLongPaths;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Backup
{
    /// <summary>
    /// Represents the backup environment object.
    /// </summary>
    public interface IBackupEnvironment
    {
        /// <summary>
        /// Describes in case of restore the project should reloaded on StationaryReceiveProjectFolder change.
        /// </summary>
        bool ReloadWebProjectOnFolderPathChange { set; get; }
        /// <summary>
        /// Represents the folder where the project for restore will be placed.
        /// </summary>
        ZlpDirectoryInfo StationaryReceiveProjectFolder { get;}
        /// <summary>
        /// Represents the folder for backup. This folder contains all backups.
        /// </summary>
        ZlpDirectoryInfo BackupFolder { get; }
    }
}
