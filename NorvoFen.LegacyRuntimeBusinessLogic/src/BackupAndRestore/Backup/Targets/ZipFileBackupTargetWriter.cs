/*
 * Collects backup files as compression entries and writes them all into one zip archive in the
 * destination folder at the end. StartBackup must run first, because it creates the entry list and
 * records the destination folder. AddFile then queues each source file once, keyed by its
 * normalized full path, and lets the optional ProcessFile hook substitute a different source path.
 * Finish names the archive, writes it and returns its path, which Cleanup later deletes.
 */
using System;
using System.Collections.Generic;
using Ralvenor.VoyagerLibrary.Common.IO;
using Ralvenor.VoyagerLibrary.Common.IO.Compression;
using ZetaLongPaths;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.LegacyRuntimeBusinessLogic.BackupAndRestore.Backup.Targets
{
    public class ZipFileBackupTargetWriter : BackupTargetWriterBase
    {
        private CompressHeterogeneousInfos _compressInfos;
        private string _zipFilePath;
        private readonly string _alternativeWebName;

        #region delegates and events

        /// <summary>
        /// The path is passed by ref so a handler can replace the file that actually goes into the
        /// archive, while the entry keeps the caller's relative path.
        /// </summary>
        public delegate void ProcessFileDelegate(ref string filePath);

        /// <summary> Will be called for every added file. </summary>
        public ProcessFileDelegate ProcessFile;

        #endregion

        public ZipFileBackupTargetWriter(WebProject webProject, IRuntimeBusinessLogicHost host, string alternativeWebName = null) :
            base(webProject, host)
        {
            _alternativeWebName = alternativeWebName;
        }

        public override bool CanPublishToWebserver => true;

        private string _backupDestinationFolderPath;
        private readonly HashSet<string> _addedFilePaths = new HashSet<string>();

        public override void StartBackup(string backupDestinationFolderPath)
        {
            _compressInfos = new CompressHeterogeneousInfos();
            _backupDestinationFolderPath = backupDestinationFolderPath;
        }

        public override void AddFile(string filePath, string relativeFilePath, Cancelable progress)
        {
            // The caller's path is saved because ProcessFile may overwrite filePath. Duplicates
            // are therefore recognised by the path originally passed in, not by the substituted
            // one.
            string wantedFilePath = filePath;

            if (!wasFileAdded(wantedFilePath))
            {
                // The delegate is copied to a local first, so a handler detached between the null
                // check and the call cannot cause a null invocation.
                ProcessFileDelegate processFile = ProcessFile;
                processFile?.Invoke(ref filePath);

                _compressInfos.Add(new CompressHeterogeneousInfo
                {
                    Type = CompressHeterogeneousInfo.InfoType.File,
                    FilePath = filePath,
                    RelativeFilePath = relativeFilePath
                });
                markFileAdded(wantedFilePath);
            }
        }

        private void markFileAdded(string filePath)
        {
            filePath = normalize(filePath);
            _addedFilePaths.Add(filePath);
        }

        private bool wasFileAdded(string filePath)
        {
            filePath = normalize(filePath);
            return _addedFilePaths.Contains(filePath);
        }

        private static string normalize(string filePath)
        {
            // All blank or whitespace-only paths collapse to the empty string. Other paths become
            // lower-cased full paths, so "C:\Web\a.txt" and "c:\web\A.TXT" count as the same file.
            if (string.IsNullOrEmpty(filePath) || filePath.Trim().Length <= 0) return string.Empty;

            filePath = ZlpPathHelper.GetFullPath(filePath);
            filePath = filePath.ToLowerInvariant();

            return filePath;
        }

        public override string Finish(Cancelable progress)
        {
            // The name combines the project title, the local time to the second and a GUID without
            // dashes. Two backups started in the same second therefore still get distinct file
            // names.
            string zipFileName = string.Format("Backup - {0} - {1} - {2}.zpautobackup.zip",
                CoreBackupController.GetTitleForFileName(WebProject, Host, _alternativeWebName), DateTime.Now.ToString("yyyy-MM-dd HH_mm_ss"), Guid.NewGuid().ToString("N"));

            _zipFilePath = ZlpPathHelper.Combine(_backupDestinationFolderPath, zipFileName);

            CompressionHelper.CompressHeterogeneousToFile(_compressInfos, progress, _zipFilePath);

            return _zipFilePath;
        }

        public override void Cleanup()
        {
            ZlpSafeFileOperations.SafeDeleteFile(_zipFilePath);
        }
    }
}
