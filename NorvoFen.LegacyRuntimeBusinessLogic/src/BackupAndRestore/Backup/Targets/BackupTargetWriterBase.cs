using Ralvenor.VoyagerLibrary.Common.IO;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.LegacyRuntimeBusinessLogic.BackupAndRestore.Backup.Targets
{
    /// <summary>
    /// Subclasses set up per-run state in StartBackup, so it must run before AddFile and Finish;
    /// Cleanup removes what the run produced.
    /// </summary>
    public abstract class BackupTargetWriterBase
    {
        /// <summary>
        /// Gets a value indicating whether the resulting backup can be FTP published to the webserver.
        /// </summary>
        /// <value>
        ///   <c>true</c> if resulting backup can be FTP published to the webserver; otherwise, <c>false</c>.
        /// </value>
        public abstract bool CanPublishToWebserver { get; }

        public abstract void StartBackup(string backupDestinationFolderPath);

        public abstract void AddFile(string filePath, string relativeFilePath, Cancelable progress);

        /// <summary>
        /// Finishes the backup operation.
        /// </summary>
        /// <returns>Destination path of the resulting backup.</returns>
        public abstract string Finish(Cancelable progress);

        public abstract void Cleanup();

        protected BackupTargetWriterBase(WebProject webProject, IRuntimeBusinessLogicHost host)
        {
            WebProject = webProject;
            Host = host;
        }

        public WebProject WebProject { get; private set; }

        public IRuntimeBusinessLogicHost Host { get; private set; }
    }
}
