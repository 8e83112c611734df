/*
 * Gathers files for a backup in an in-memory list and then writes them all into one zip archive in
 * a destination folder. StartBackup clears the queue and the set of seen source paths and stores
 * the folder. AddFile queues each source file once, after the optional ProcessFile hook may swap
 * its path, and RemoveFile drops queued entries by relative name. Finish or FinishAsync builds a
 * unique file name, creates the folder and streams every queued file into the archive, checking
 * the token and the Cancelable between entries. Cleanup deletes the zip; calling a finish method
 * without a non-blank folder from StartBackup throws InvalidOperationException.
 */
using System.IO.Compression;
using System.ServiceModel.Syndication;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBusinessLogic.BackupAndRestore.Backup.Targets;
using NorvoFen.RuntimeBusinessLogic.FolderStorages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using ZetaShortPaths;
using Ralvenor.VoyagerLibrary.Common.IO;

namespace NorvoFen.RuntimeBusinessLogic.BackupAndRestore.Backup.Targets;

public class ZipFileBackupTargetWriter : BackupTargetWriterBase
{
    /// <summary>
    /// Only passed to CoreBackupController.GetTitleForFileName when the zip name is built.
    /// </summary>
    private IGlobalFolderEnvironment _globalFolderEnvironment;

    /// <summary>
    /// Optional, null by default; also only used for the file name title.
    /// </summary>
    private string _alternativeWebName;

    /// <summary>
    /// Lower-cased full paths of original source files already queued, so one source is queued once
    /// even if ProcessFile maps it to a different path.
    /// </summary>
    private readonly HashSet<string> _addedFilePaths;

    private string _backupDestinationFolderPath;

    /// <summary>
    /// Queue order is also the order in which entries are written to the archive.
    /// </summary>
    private readonly List<BackupZipEntry> _entries;

    /// <summary>
    /// Null until prepareZipFilePath runs; Cleanup deletes whatever path is stored here.
    /// </summary>
    private string _zipFilePath;

    /// <summary>
    /// Receives the source path by ref and may replace the file whose content is stored; the entry
    /// name inside the zip stays the relative path.
    /// </summary>
    public ProcessFileDelegate ProcessFile { get; set; }

    public override bool CanPublishToWebserver => true;

    public ZipFileBackupTargetWriter(IGlobalFolderEnvironment globalFolderEnvironment, WebProject webProject, string alternativeWebName = null)
        : base(webProject)
    {
        _globalFolderEnvironment = globalFolderEnvironment;
        _alternativeWebName = alternativeWebName;
        _addedFilePaths = new HashSet<string>();
        _entries = new List<BackupZipEntry>();
    }

    /// <summary>
    /// Resets per-run state so one writer can run several backups; _zipFilePath is kept from the
    /// previous run.
    /// </summary>
    public override void StartBackup(string backupDestinationFolderPath)
    {
        _entries.Clear();
        _addedFilePaths.Clear();
        _backupDestinationFolderPath = backupDestinationFolderPath;
    }

    /// <summary>
    /// The first call for a source wins: a second call with the same path, for example differing
    /// only in case or through "..", is ignored even when its relative name differs.
    /// </summary>
    public override void AddFile(string filePath, string relativeFilePath, Cancelable progress)
    {
        string originalFilePath = filePath;
        // Deduplication uses the path before ProcessFile runs, so the key stays stable whatever
        // the hook returns.
        if (!wasFileAdded(originalFilePath))
        {
            ProcessFile?.Invoke(ref filePath);
            _entries.Add(new BackupZipEntry(filePath, relativeFilePath));
            markFileAdded(originalFilePath);
        }
    }

    /// <summary>
    /// Removes every queued entry whose relative path matches; the source stays marked as added, so
    /// a later AddFile of the same source is ignored.
    /// </summary>
    public override void RemoveFile(string relativeFilePath, Cancelable progress)
    {
        _entries.RemoveAll((BackupZipEntry i) => ZspExtensions.EqualsNoCase(i.RelativeFilePath, relativeFilePath));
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

    /// <summary>
    /// Null, empty or whitespace-only input becomes string.Empty; otherwise the path is made
    /// absolute against the current directory and lower-cased, e.g. "C:\Data\..\Web\A.TXT" becomes
    /// "c:\web\a.txt".
    /// </summary>
    private static string normalize(string filePath)
    {
        if (string.IsNullOrEmpty(filePath) || filePath.Trim().Length <= 0)
        {
            return string.Empty;
        }
        filePath = Path.GetFullPath(filePath);
        filePath = filePath.ToLowerInvariant();
        return filePath;
    }

    /// <summary>
    /// Picks and stores the file name before writing, so if writing throws, Cleanup can still
    /// delete the partly written file; only the Cancelable can stop this run.
    /// </summary>
    public override string Finish(Cancelable progress)
    {
        string result = prepareZipFilePath();
        writeZipFile(progress, CancellationToken.None);
        return result;
    }

    public override async Task<string> FinishAsync(Cancelable progress, CancellationToken cancellationToken)
    {
        string zipFilePath = prepareZipFilePath();
        await writeZipFileAsync(progress, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
        return zipFilePath;
    }

    /// <summary>
    /// Deletes the archive produced by the last finish call.
    /// </summary>
    public override void Cleanup()
    {
        ZspSafeFileOperations.SafeDeleteFile(_zipFilePath);
    }

    private string prepareZipFilePath()
    {
        if (string.IsNullOrWhiteSpace(_backupDestinationFolderPath))
        {
            throw new InvalidOperationException("Backup-Zielordner wurde nicht initialisiert.");
        }
        // Local time uses underscores instead of colons, which Windows file names forbid, and the
        // GUID in "N" format adds 32 hex digits, so two backups in the same second still get
        // different names.
        string zipFileName = $"Backup - {CoreBackupController.GetTitleForFileName(_globalFolderEnvironment, base.WebProject, _alternativeWebName)} - {DateTime.Now:yyyy-MM-dd HH_mm_ss} - {Guid.NewGuid():N}.zpautobackup.zip";
        _zipFilePath = ZspPathHelper.Combine(_backupDestinationFolderPath, zipFileName);
        // Does nothing when the folder already exists.
        Directory.CreateDirectory(_backupDestinationFolderPath);
        return _zipFilePath;
    }

    /// <summary>
    /// FileMode.Create overwrites an existing file; an empty queue still yields a valid empty
    /// archive, and the archive is disposed before the stream so its directory gets written.
    /// </summary>
    private void writeZipFile(Cancelable progress, CancellationToken cancellationToken)
    {
        if (string.IsNullOrWhiteSpace(_zipFilePath))
        {
            throw new InvalidOperationException("Backup-ZIP-Dateipfad wurde nicht initialisiert.");
        }
        // Checked before the file is created, so a run that is already cancelled leaves no file
        // behind.
        cancellationToken.ThrowIfCancellationRequested();
        CancelHelper.CheckThrowCancel(progress);
        using FileStream stream = new FileStream(_zipFilePath, FileMode.Create, FileAccess.Write, FileShare.None);
        using ZipArchive archive = new ZipArchive(stream, ZipArchiveMode.Create);
        foreach (BackupZipEntry entry in _entries)
        {
            cancellationToken.ThrowIfCancellationRequested();
            CancelHelper.CheckThrowCancel(progress);
            writeEntry(archive, entry, progress, cancellationToken);
        }
    }

    /// <summary>
    /// Uses a 131072-byte (128 KiB) buffer with asynchronous sequential I/O; the archive is
    /// disposed inside the try, before the stream is disposed in finally.
    /// </summary>
    private async Task writeZipFileAsync(Cancelable progress, CancellationToken cancellationToken)
    {
        if (string.IsNullOrWhiteSpace(_zipFilePath))
        {
            throw new InvalidOperationException("Backup-ZIP-Dateipfad wurde nicht initialisiert.");
        }
        cancellationToken.ThrowIfCancellationRequested();
        CancelHelper.CheckThrowCancel(progress);
        FileStream zipStream = new FileStream(_zipFilePath, FileMode.Create, FileAccess.Write, FileShare.None, 131072, FileOptions.SequentialScan | FileOptions.Asynchronous);
        try
        {
            using ZipArchive archive = new ZipArchive(zipStream, ZipArchiveMode.Create);
            foreach (BackupZipEntry entry in _entries)
            {
                cancellationToken.ThrowIfCancellationRequested();
                CancelHelper.CheckThrowCancel(progress);
                await writeEntryAsync(archive, entry, progress, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
            }
        }
        finally
        {
            if (zipStream != null)
            {
                await zipStream.DisposeAsync();
            }
        }
    }

    /// <summary>
    /// The entry is created before the source opens; FileShare.Read lets other readers in but fails
    /// if another process has the file open for writing.
    /// </summary>
    private static void writeEntry(ZipArchive archive, BackupZipEntry backupEntry, Cancelable progress, CancellationToken cancellationToken)
    {
        FileInfo sourceFile = new FileInfo(backupEntry.FilePath);
        ZipArchiveEntry archiveEntry = createEntry(archive, backupEntry, sourceFile);
        using (FileStream fileStream = new FileStream(sourceFile.FullName, FileMode.Open, FileAccess.Read, FileShare.Read))
        {
            using Stream destination = archiveEntry.Open();
            fileStream.CopyTo(destination);
            // Cancellation is checked only after the whole file is copied; the synchronous copy
            // cannot stop midway.
            cancellationToken.ThrowIfCancellationRequested();
            CancelHelper.CheckThrowCancel(progress);
        }
    }

    private static async Task writeEntryAsync(ZipArchive archive, BackupZipEntry backupEntry, Cancelable progress, CancellationToken cancellationToken)
    {
        FileInfo sourceFile = new FileInfo(backupEntry.FilePath);
        ZipArchiveEntry archiveEntry = createEntry(archive, backupEntry, sourceFile);
        FileStream sourceStream = new FileStream(sourceFile.FullName, FileMode.Open, FileAccess.Read, FileShare.Read, 131072, FileOptions.SequentialScan | FileOptions.Asynchronous);
        try
        {
            Stream destinationStream = archiveEntry.Open();
            try
            {
                // The token goes into CopyToAsync, so a large file can stop mid-copy; the
                // destination is disposed before the source.
                await sourceStream.CopyToAsync(destinationStream, 131072, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
                cancellationToken.ThrowIfCancellationRequested();
                CancelHelper.CheckThrowCancel(progress);
            }
            finally
            {
                if (destinationStream != null)
                {
                    await destinationStream.DisposeAsync();
                }
            }
        }
        finally
        {
            if (sourceStream != null)
            {
                await sourceStream.DisposeAsync();
            }
        }
    }

    private static ZipArchiveEntry createEntry(ZipArchive archive, BackupZipEntry backupEntry, FileInfo sourceFile)
    {
        // The entry name uses forward slashes, and CompressionLevel.Optimal favours size over
        // speed.
        ZipArchiveEntry zipArchiveEntry = archive.CreateEntry(normalizeEntryName(backupEntry.RelativeFilePath), CompressionLevel.Optimal);
        // Zip timestamps cannot hold years before 1980 and setting one throws, so older files, or
        // missing files that report a very old time, keep the time CreateEntry gave.
        if (sourceFile.LastWriteTime.Year >= 1980)
        {
            zipArchiveEntry.LastWriteTime = new DateTimeOffset(sourceFile.LastWriteTime);
        }
        return zipArchiveEntry;
    }

    private static string normalizeEntryName(string relativeFilePath)
    {
        // Zip entry names use "/" and must be relative, e.g. "\css\site.css" becomes
        // "css/site.css".
        return relativeFilePath.Replace('\\', '/').TrimStart('/');
    }

    /// <summary>
    /// FilePath may be the path ProcessFile swapped in; RelativeFilePath is the name before
    /// normalizing.
    /// </summary>
    private sealed record BackupZipEntry(string FilePath, string RelativeFilePath);

    public delegate void ProcessFileDelegate(ref string filePath);
}
