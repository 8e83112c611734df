/*
 * Writes a diagnostic record of an upgrade stage into the project folder, under UpgradeResults, in
 * a subfolder named after the current local date and time. Log files from the global log folder
 * are first copied to uniquely named temporary files. Those copies are then placed in a logs
 * subfolder beside text files for the stage, the system environment, the error trace, the result
 * entries and the end-user info. Nothing is written when no project folder path is given.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Ralvenor.VoyagerLibrary.Logging;
using NorvoFen.RuntimeBase.Collections;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.FolderStorages;
using ZetaShortPaths;

namespace NorvoFen.Upgrading.NewConverterRuntime.Upgrading.Helper
{
    sealed class UpgradeProtocollController
    {
        private IGlobalFolderEnvironment globalFolderEnvironment;

        public UpgradeProtocollController(IGlobalFolderEnvironment globalFolderEnvironment)
        {
            this.globalFolderEnvironment = globalFolderEnvironment;
        }

        public void Write(string stage, string projectBaseFolderPath, Exception exception, UpgradeResult upgradeResult)
        {
            if (projectBaseFolderPath == null)
                return;

            // Folder names have one-second resolution, so two calls within the same second share a
            // folder and overwrite each other's files.
            var baseFolderPath = ZspPathHelper.Combine(projectBaseFolderPath, "UpgradeResults",
                string.Format("{0:yyyy-MM-dd} # {0:HH-mm-ss}", DateTime.Now));

            if (Directory.Exists(baseFolderPath) == false)
                Directory.CreateDirectory(baseFolderPath);

            // The log files are copied to temporary files before anything is written, and those
            // copies, not the originals, are handed to ZetaFileDeleter for the length of the using
            // block.
            using (var logFilesDeleter = new ZetaFileDeleter(getLogFiles()))
            {
                var errorMessage = Logger.MakeTraceMessage(exception);
                var environment = LoggingInformation.All;
                var resultText = getResultText(upgradeResult);
                var infoText = getInfoText(upgradeResult);

                // The stage and environment files are always written; the error, result and info
                // files are written only when their text is not empty.
                createFile(baseFolderPath, stage, "stage.txt");
                createFile(baseFolderPath, environment, "system-environment.txt");

                if (logFilesDeleter.FilePaths != null && logFilesDeleter.FilePaths.Length > 0)
                    copyFiles(baseFolderPath, logFilesDeleter.FilePaths, "logs");

                if (string.IsNullOrEmpty(errorMessage) == false)
                    createFile(baseFolderPath, errorMessage, "error-message.txt");

                if (string.IsNullOrEmpty(resultText) == false)
                    createFile(baseFolderPath, resultText, "upgrade-result.txt");

                if (string.IsNullOrEmpty(infoText) == false)
                    createFile(baseFolderPath, infoText, "upgrade-info.txt");
            }
        }

        private void copyFiles(string baseFolderPath, IEnumerable<string> sourceFilePaths, string subFolder)
        {
            var folderPath = ZspPathHelper.Combine(baseFolderPath, subFolder);

            foreach (var sourceFilePath in sourceFilePaths)
            {
                // Each file keeps its name and goes into the subfolder, which is created for the
                // first file if missing; an existing file with that name is overwritten.
                var destinationFilePath =
                    ZspPathHelper.Combine(folderPath, ZspPathHelper.GetNameWithExtension(sourceFilePath));
                var driveAndDirectory = ZspPathHelper.GetDriveOrShareAndDirectory(destinationFilePath);

                if (driveAndDirectory != null && Directory.Exists(driveAndDirectory) == false)
                    Directory.CreateDirectory(driveAndDirectory);

                if (destinationFilePath != null)
                    File.Copy(sourceFilePath, destinationFilePath, true);
            }
        }

        private static void createFile(string baseFolderPath, string content, string fileName)
        {
            File.WriteAllText(ZspPathHelper.Combine(baseFolderPath, fileName), content);
        }

        private static string getInfoText(UpgradeResult upgradeResult)
        {
            return (upgradeResult.EndUserInfos ?? string.Empty);
        }

        private static string getResultText(UpgradeResult upgradeResult)
        {
            var builder = new StringBuilder();

            // Each entry becomes '[type] message' followed by a blank line, and Trim drops the
            // trailing blank lines. With no entries the result is an empty string, so
            // upgrade-result.txt is skipped.
            foreach (var tuple in upgradeResult.ErrorsWarningsAndInfos)
            {
                var (entryType, message) = tuple;

                builder.AppendLine($"[{entryType}] {message}");
                builder.AppendLine();
            }

            return builder.ToString().Trim();
        }

        private string[] getLogFiles()
        {
            var fileInfos = getLogFilesPaths();

            if (fileInfos == null || fileInfos.Length <= 0)
                return new string[] { };

            var list = new StringCollection();
            var index = 1;

            foreach (var fileInfo in fileInfos)
            {
                // Each copy gets an index padded to two digits plus a GUID, so the first becomes
                // '01-<guid>.log', and every copy ends in .log whatever its original name.
                var newPath = ZspPathHelper.Combine(Path.GetTempPath(), $"{index:00}" + "-" + Guid.NewGuid() + ".log");
                File.Copy(fileInfo.FullName, newPath, true);
                list.Add(newPath);
                index++;
            }

            return list.ToArray();
        }

        private FileInfo[] getLogFilesPaths()
        {
            var logsDirectory = this.globalFolderEnvironment.FolderStorageManager.LogFilesFolder;
            var resultList = new List<FileInfo>();

            // Collects both '*.log' files and names with text after '.log', such as rotated logs;
            // a null or missing folder gives an empty array.
            if (logsDirectory != null && Directory.Exists(logsDirectory.FullName))
            {
                resultList.AddRange(ZspSafeFileOperations.SafeGetFiles(logsDirectory?.FullName, "*.log")
                    .Select(d => new FileInfo(d.FullName)));
                resultList.AddRange(ZspSafeFileOperations.SafeGetFiles(logsDirectory?.FullName, "*.log.*")
                    .Select(d => new FileInfo(d.FullName)));
            }

            return resultList.ToArray();
        }
    }
}
