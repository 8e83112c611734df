/*
 * Options passed to CoreBackupController.CreateBackup. They set the destination folder handed to
 * the target writer, flags choosing which project parts are added, whether to download online data
 * or publish online, the cancel token, and a flag negated for the cache scavenging pauser.
 */
using Ralvenor.VoyagerLibrary.Common.IO;
using ZetaLongPaths;

namespace NorvoFen.LegacyRuntimeBusinessLogic.BackupAndRestore.Backup
{
    public class CoreBackupInformation
    {
        public ZlpDirectoryInfo BackupDestinationFolderPath { get; set; }

        public bool CopyWholeProjectRootTree { get; set; }
        public bool IncludeMedia { get; set; }
        public bool IncludeTemplates { get; set; }
        public bool IncludeOutputFolder { get; set; }
        public bool IncludeCurrentLayout { get; set; }
        public bool WantPublishToWebServer { get; set; }
        public bool DownloadOnlineData { get; set; }

        public Cancelable Progress { get; set; }

        public bool DisableDbScaveningPauser { get; set; }
    }
}
