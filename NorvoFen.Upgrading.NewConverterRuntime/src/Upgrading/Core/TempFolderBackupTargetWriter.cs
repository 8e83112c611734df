/*
 * Backup target that writes each file into a plain folder instead of an archive. StartBackup fixes
 * the folder, AddFile and RemoveFile work relative to it, Finish returns it and Cleanup may delete
 * it. Given an alternative path, the writer writes there and keeps it; otherwise StartBackup
 * creates a new ZP-Temp-<guid> folder in the temp directory, which Cleanup deletes.
 */
using Ralvenor.VoyagerLibrary.Common.IO;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBase.Files;
using NorvoFen.RuntimeBusinessLogic.BackupAndRestore.Backup.Targets;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using ZetaShortPaths;

namespace NorvoFen.Upgrading.NewConverterRuntime.Upgrading.Core;

public class TempFolderBackupTargetWriter(
    WebProject webProject,
    string alternativeBaseFolderPath = null)
    : BackupTargetWriterBase(webProject)
{
    private string? baseFolderPath = alternativeBaseFolderPath;

    /// <summary>
    /// Decided from the constructor argument alone, so a folder created by StartBackup may be
    /// deleted, while a folder supplied by the caller never is.
    /// </summary>
    private readonly bool _canCleanup = string.IsNullOrEmpty(alternativeBaseFolderPath);

    public override bool CanPublishToWebserver => false;

    public override void StartBackup(string backupDestinationFolderPath)
    {
        if (string.IsNullOrEmpty(baseFolderPath))
        {
            baseFolderPath = ZspPathHelper.Combine(
                ZspPathHelper.GetTempDirectoryPath(),
                "ZP-Temp-" + Guid.NewGuid()
            );
        }

        Directory.CreateDirectory(baseFolderPath);
    }

    public override void AddFile(string filePath, string relativeFilePath, Cancelable progress)
    {
        // When no folder was given, baseFolderPath stays null until StartBackup runs, so
        // StartBackup must come first.
        var destPath = ZspPathHelper.Combine(baseFolderPath!, relativeFilePath);
        // Skips the copy when source and destination are the same path, ignoring case.
        if (!string.Equals(filePath, destPath, StringComparison.InvariantCultureIgnoreCase))
        {
            ProducerFileHelper.CopyFile(
                new FileInfo(filePath),
                new FileInfo(destPath),
                new CopySink(progress));
        }
    }

    private class CopySink(Cancelable progress) : ICopyFileEventsSink
    {
        void ICopyFileEventsSink.OnProgress(string sourcePath, int totalBytes)
        {
            CancelHelper.CheckThrowCancel(progress, null);
        }
    }

    public override void RemoveFile(string relativeFilePath, Cancelable progress)
    {
        var destPath = ZspPathHelper.Combine(baseFolderPath!, relativeFilePath);
        if (ZspSafeFileOperations.SafeFileExists(destPath))
        {
            ZspSafeFileOperations.SafeDeleteFile(destPath);
        }
    }

    public override string Finish(Cancelable progress)
    {
        return baseFolderPath!;
    }

    public override void Cleanup()
    {
        if (_canCleanup)
        {
            ZspSafeFileOperations.SafeDeleteDirectory(baseFolderPath);
        }
    }
}
