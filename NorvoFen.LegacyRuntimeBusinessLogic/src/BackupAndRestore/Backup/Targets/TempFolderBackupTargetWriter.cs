/*
 * Writes the backup's files into a plain folder instead of an archive. That folder is either a
 * fresh GUID-named folder under the temp directory or one the caller supplies. StartBackup fixes
 * and creates the folder, AddFile copies each file under it by its relative path and checks for
 * cancellation on copy progress, and Finish just returns the folder path. Cleanup deletes the
 * folder only when this writer generated it, and publishing to the webserver is reported as
 * unsupported.
 */
using Ralvenor.VoyagerLibrary.Common.IO;
using ZetaLongPaths;
using NorvoFen.CommonInterfaces;
using NorvoFen.LegacyRuntimeBase.Sys;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.LegacyRuntimeBusinessLogic.BackupAndRestore.Backup.Targets
{
    public class TempFolderBackupTargetWriter : BackupTargetWriterBase
    {
        private string _temporaryFolderPath;
        private readonly bool _canCleanup;

        public TempFolderBackupTargetWriter(WebProject webProject, IRuntimeBusinessLogicHost host, string alternativeBaseFolderPath = null) :
            base(webProject, host)
        {
            _temporaryFolderPath = alternativeBaseFolderPath;
            // Ownership rule: a folder supplied by the caller is never deleted by Cleanup, and
            // only a generated temp folder belongs to this writer.
            _canCleanup = string.IsNullOrEmpty(alternativeBaseFolderPath);
        }

        public override bool CanPublishToWebserver => false;

        public override void StartBackup(string backupDestinationFolderPath)
        {
            // A path is generated only when none was supplied, so a given base folder is used as
            // is. An empty or null argument yields <temp directory>\<new GUID> instead.
            if (string.IsNullOrEmpty(_temporaryFolderPath))
            {
                _temporaryFolderPath = ZlpPathHelper.Combine(ZlpPathHelper.GetTempDirectoryPath(), System.Guid.NewGuid().ToString());
            }

            ZlpIOHelper.CreateDirectory(_temporaryFolderPath);
        }

        public override void AddFile(string filePath, string relativeFilePath, Cancelable progress)
        {
            // The relative path keeps the source layout, e.g. "Data\a.txt" lands at
            // <folder>\Data\a.txt, and StartBackup must have run so that the folder path is set.
            string destinationFilePath = ZlpPathHelper.Combine(_temporaryFolderPath, relativeFilePath);

            ProducerFileHelper.CopyFile(new ZlpFileInfo(filePath), new ZlpFileInfo(destinationFilePath), new CopySink(progress));
        }

        public override string Finish(Cancelable progress)
        {
            return _temporaryFolderPath;
        }

        public override void Cleanup()
        {
            if (_canCleanup)
            {
                ZlpSafeFileOperations.SafeDeleteDirectory(_temporaryFolderPath);
            }
        }

        private class CopySink : ICopyFileEventsSink
        {
            private readonly Cancelable _progress;

            public CopySink(Cancelable progress)
            {
                _progress = progress;
            }

            /// <summary>
            /// Every progress report from the copy becomes a cancellation check against the
            /// Cancelable passed to AddFile.
            /// </summary>
            void ICopyFileEventsSink.OnProgress(string sourcePath, int totalBytes)
            {
                CancelHelper.CheckThrowCancel(_progress, null);
            }
        }
    }
}
