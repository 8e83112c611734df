/*
 * Copies single files and whole folder trees, with progress callbacks, retries and optional
 * cloning of file dates, and supplies helpers for emptying folders, picking unique file and folder
 * names, comparing file freshness and moving or renaming files. CopyFile and CopyFileAsync delete
 * the destination, stream the source through a pooled buffer of CopyFileBufferSize and then copy
 * the source dates. The "if newer" methods ask IsSourceFileNewerThanDestinationFile first, and the
 * tree copiers call CopyFile for each file before recursing into subfolders. Unique destination
 * names come from generateUniqueDestinationFilePath, which counts up a trailing number found by
 * DetectLastNumberInString and padded by MakeNumLen. The class keeps no mutable state; only
 * constants and one static regular expression are shared.
 */
namespace NorvoFen.RuntimeBase.Files;

using System.Buffers;
using System.Globalization;
using System.Text.RegularExpressions;
using App;
using CommonInterfaces;
using Sys;
using ZetaShortPaths;

/// <summary>
/// Assorted file functions
/// </summary>
public static partial class ProducerFileHelper
{
    /// <summary>
    /// Callback signature that receives a failed file copy, the retry number and the exception, and
    /// answers with a CheckHandleExceptionResult such as Retry, Error or Ignore.
    /// </summary>
    public delegate Ralvenor.VoyagerLibrary.Tools.Storage.CheckHandleExceptionResult CopyFileErrorDelegate(FileInfo sourceFilePath, FileInfo destinationFilePath, int currentRetryNumber, Exception x);

    /// <summary>
    /// The same kind of callback for a folder that could not be created.
    /// </summary>
    public delegate Ralvenor.VoyagerLibrary.Tools.Storage.CheckHandleExceptionResult CopyFolderErrorDelegate(DirectoryInfo folderPath, int currentRetryNumber, Exception x);

    public delegate bool CopyFileDelegate(FileInfo sourceFilePath, FileInfo destinationFilePath);

    public delegate bool CopyFolderDelegate(DirectoryInfo sourceFolderPath, DirectoryInfo destinationFolderPath);


    /// <summary>
    /// Copies source file to a new location if conditions are met.
    /// </summary>
    /// <param name="sourceFilePath">Source file to copy.</param>
    /// <param name="destinationFilePath">Destination file path.</param>
    /// <param name="sink">Event sink.</param>
    /// <param name="allowCopyProtect">Sets if copy protection is allowed.</param>
    /// <param name="garbageCollectBeforeCopy">Has no effect.</param>
    /// <param name="beforeCopy">This action is called before file copy process begins.</param>
    /// <param name="wantCloneFileDates">
    /// If true, clone file write and access date from source to destination.
    /// </param>
    public static void CopyFile(FileInfo sourceFilePath, FileInfo destinationFilePath, ICopyFileEventsSink sink = null,
                                bool allowCopyProtect = true,
                                bool garbageCollectBeforeCopy = false, Action beforeCopy = null,
                                bool wantCloneFileDates = true)
    {
        // Both paths are checked before any work, so the protected lambda never runs with null
        // arguments.
        if (sourceFilePath == null)
            throw new ArgumentNullException(nameof(sourceFilePath));

        if (destinationFilePath == null)
            throw new ArgumentNullException(nameof(destinationFilePath));

        // Everything from deleting the old destination to cloning the dates runs inside
        // ZspSimpleFileAccessProtector.Protect; allowCopyProtect only sets the Use flag of its
        // options.
        ZspSimpleFileAccessProtector.Protect(() =>
        {
            // Any existing destination is removed first and its folder is created when missing, so
            // the copy starts from an empty target in an existing directory.
            destinationFilePath.SafeDelete();

            if (!destinationFilePath.Directory.SafeExists())
                destinationFilePath.Directory.CheckCreate();

            try
            {
                LogAndTraceHelper.LogInfo($"Copying from file „{sourceFilePath.FullName}“ to file „{destinationFilePath.FullName}“.");

                // beforeCopy runs after the log entry but before either stream is opened.
                beforeCopy?.Invoke();

                // The source is opened read-only with FileShare.Read and SequentialScan, so other
                // readers may keep it open while it is streamed from front to back.
                using (FileStream source = new FileStream(
                    sourceFilePath.FullName,
                    FileMode.Open,
                    FileAccess.Read,
                    FileShare.Read,
                    CopyFileBufferSize,
                    FileOptions.SequentialScan))
                {
                    using (FileStream destination = new FileStream(
                        destinationFilePath.FullName,
                        FileMode.Create,
                        FileAccess.Write,
                        FileShare.Write,
                        CopyFileBufferSize))
                    {
                        // The progress total is the source length clamped to int.MaxValue, so
                        // files larger than about 2 GiB report int.MaxValue; the sink receives
                        // this same total after every chunk, not a running byte count.
                        int totalBytes = source.Length > int.MaxValue ? int.MaxValue : (int)source.Length;

                        // ArrayPool may return a larger array than requested, so the reads below
                        // are limited to CopyFileBufferSize; the array goes back to the pool in
                        // the finally block even if a read or write throws.
                        byte[] buffer = ArrayPool<byte>.Shared.Rent(CopyFileBufferSize);
                        try
                        {
                            int bytesRead;
                            // Read returns 0 only at the end of the stream, and each chunk is
                            // written with its actual length; a 300 KB file is typically copied as
                            // chunks of 128, 128 and 44 KB.
                            while ((bytesRead = source.Read(buffer, 0, CopyFileBufferSize)) > 0)
                            {
                                destination.Write(buffer, 0, bytesRead);
                                sink?.OnProgress(sourceFilePath.FullName, totalBytes);
                            }
                        }
                        finally
                        {
                            ArrayPool<byte>.Shared.Return(buffer);
                        }
                    }
                }
            }
            catch (Exception x)
            {
                // Both paths are added to the exception's Data dictionary, and the bare throw
                // rethrows the same exception with its original stack trace.
                x.Data["Source file path"] = sourceFilePath.FullName;
                x.Data["Destination file path"] = destinationFilePath.FullName;

                throw;
            }

            // Dates are cloned only after both streams have been disposed, so no later write
            // touches the destination; this step sits outside the try, so its failures carry no
            // path data.
            if (wantCloneFileDates)
                cloneFileDates(sourceFilePath, destinationFilePath);
        }, new ZspSimpleFileAccessProtectorInformation { Use = allowCopyProtect });
    }

    /// <summary>
    /// Asynchronously copies a source file to a new location if conditions are met.
    /// </summary>
    public static async Task CopyFileAsync(FileInfo sourceFilePath, FileInfo destinationFilePath,
                                           ICopyFileEventsSink sink = null,
                                           bool allowCopyProtect = true,
                                           bool garbageCollectBeforeCopy = false, Action beforeCopy = null,
                                           bool wantCloneFileDates = true,
                                           CancellationToken cancellationToken = default)
    {
        if (sourceFilePath == null)
            throw new ArgumentNullException(nameof(sourceFilePath));

        if (destinationFilePath == null)
            throw new ArgumentNullException(nameof(destinationFilePath));

        await ZspSimpleFileAccessProtector.Protect(async () =>
        {
            // The token is checked before the destination is deleted and again after beforeCopy,
            // and is then passed to every read and write.
            cancellationToken.ThrowIfCancellationRequested();

            destinationFilePath.SafeDelete();

            if (!destinationFilePath.Directory.SafeExists())
                destinationFilePath.Directory.CheckCreate();

            try
            {
                LogAndTraceHelper.LogInfo($"Copying from file „{sourceFilePath.FullName}“ to file „{destinationFilePath.FullName}“.");

                beforeCopy?.Invoke();

                cancellationToken.ThrowIfCancellationRequested();

                using FileStream sourceStream = new FileStream(
                    sourceFilePath.FullName,
                    FileMode.Open,
                    FileAccess.Read,
                    FileShare.Read,
                    CopyFileBufferSize,
                    FileOptions.SequentialScan | FileOptions.Asynchronous);

                using FileStream destinationStream = new FileStream(
                    destinationFilePath.FullName,
                    FileMode.Create,
                    FileAccess.Write,
                    FileShare.Write,
                    CopyFileBufferSize,
                    FileOptions.Asynchronous);

                // The using declarations dispose both streams when the try block ends, before
                // cloneFileDates runs; the total is clamped the same way as in CopyFile.
                int totalBytes = sourceStream.Length > int.MaxValue ? int.MaxValue : (int)sourceStream.Length;

                byte[] buffer = ArrayPool<byte>.Shared.Rent(CopyFileBufferSize);
                try
                {
                    int bytesRead;
                    // ConfigureAwait(false) keeps each await from resuming on the caller's
                    // synchronization context; the protector's task is awaited the same way.
                    while (
                        (bytesRead = await sourceStream
                            .ReadAsync(buffer.AsMemory(0, CopyFileBufferSize), cancellationToken)
                            .ConfigureAwait(false)) > 0)
                    {
                        await destinationStream
                            .WriteAsync(buffer.AsMemory(0, bytesRead), cancellationToken)
                            .ConfigureAwait(false);

                        sink?.OnProgress(sourceFilePath.FullName, totalBytes);
                    }
                }
                finally
                {
                    ArrayPool<byte>.Shared.Return(buffer);
                }
            }
            catch (Exception x)
            {
                x.Data["Source file path"] = sourceFilePath.FullName;
                x.Data["Destination file path"] = destinationFilePath.FullName;

                throw;
            }

            if (wantCloneFileDates)
                cloneFileDates(sourceFilePath, destinationFilePath);
        }, new ZspSimpleFileAccessProtectorInformation { Use = allowCopyProtect }).ConfigureAwait(false);
    }
    /// <summary>
    /// Copy source file to destination path if source file is deemed newer.
    /// Don't do anything if source file is not newer.
    /// </summary>
    /// <param name="allowFileByteSizeComparison">true, if file byte size is to be checked in the file time comparison, false otherwise.</param>
    /// <returns>true if copied, false otherwise.</returns>
    public static bool CopySourceFileIfNewerThanDestinationFile(FileInfo sourceFilePath, FileInfo destinationFilePath,
                                                                ICopyFileEventsSink sink, bool garbageCollectBeforeCopy,
                                                                Action beforeCopy, bool wantCloneFileDates, bool allowFileByteSizeComparison)
    {
        // The copy happens only when the comparison says the source is newer, and copy protection
        // is then fixed to true while the caller's other options are passed through.
        if (IsSourceFileNewerThanDestinationFile(sourceFilePath, destinationFilePath, allowFileByteSizeComparison))
        {
            destinationFilePath.Directory.CheckCreate();

            CopyFile(sourceFilePath, destinationFilePath, sink, true, garbageCollectBeforeCopy, beforeCopy, wantCloneFileDates);

            return true;
        }

        // A skipped copy is logged, not treated as an error; false tells the caller that nothing
        // was written.
        LogAndTraceHelper.LogInfo($"Not copying source file „{sourceFilePath.FullName}“ to „{destinationFilePath.FullName}“ because it is not newer.");

        return false;
    }


    /// <summary>
    /// Copy source file to destination path if source file is deemed newer.
    /// Don't do anything if source file is not newer.
    /// </summary>
    /// <param name="allowFileByteSizeComparison">true, if file byte size is to be checked in the file time comparison, false otherwise.</param>
    /// <returns>true if copied, false otherwise.</returns>
    public static async Task<bool> CopySourceFileIfNewerThanDestinationFileAsync(FileInfo sourceFilePath, FileInfo destinationFilePath, ICopyFileEventsSink sink, bool garbageCollectBeforeCopy, Action beforeCopy,
                                                                                 bool wantCloneFileDates, bool allowFileByteSizeComparison, CancellationToken cancellationToken = default)
    {
        // The token is checked once before the comparison and then handed on to CopyFileAsync.
        cancellationToken.ThrowIfCancellationRequested();
        
        if (IsSourceFileNewerThanDestinationFile(sourceFilePath, destinationFilePath, allowFileByteSizeComparison))
        {
            destinationFilePath.Directory.CheckCreate();

            await CopyFileAsync(sourceFilePath, destinationFilePath, sink, true, garbageCollectBeforeCopy, beforeCopy, wantCloneFileDates, cancellationToken).ConfigureAwait(false);

            return true;
        }

        LogAndTraceHelper.LogInfo($"Not copying source file „{sourceFilePath.FullName}“ to „{destinationFilePath.FullName}“ because it is not newer.");

        return false;
    }

    /// <summary>
    /// Copies source folder tree to destination folder.
    /// </summary>
    public static void CopyFolderTree(DirectoryInfo sourceFolderPath, DirectoryInfo destinationFolderPath, ICopyFileEventsSink2 sink)
    {
        if (sourceFolderPath == null)
            throw new ArgumentNullException(nameof(sourceFolderPath));

        if (destinationFolderPath == null)
            throw new ArgumentNullException(nameof(destinationFolderPath));

        DirectoryInfo destinationFolder = destinationFolderPath;

        // The destination folder is created up front, even when every file is later vetoed.
        destinationFolder.CheckCreate();

        foreach (FileInfo sourceFile in sourceFolderPath.SafeGetFiles())
        {
            string filename = sourceFile.Name;

            FileInfo destinationFile = destinationFolder.CombineFile(filename);

            // The sink may veto each file; without a sink every file is copied, and the same sink
            // also receives byte progress from CopyFile.
            bool doCopyFile = sink?.OnProgressFile(sourceFile, destinationFile) ?? true;

            if (doCopyFile)
                CopyFile(sourceFile, destinationFile, sink, true, false, null, true);
        }

        foreach (DirectoryInfo sourceSubDir in sourceFolderPath.SafeGetDirectories())
        {
            DirectoryInfo sourceSubFolder = sourceSubDir;

            // The subfolder name is the rest of its full path after the source path, e.g. source
            // C:\a and subfolder C:\a\b give \b, which is then combined onto the destination
            // folder.
            string subFolderName =
                sourceSubFolder
                    .FullName.Substring(sourceFolderPath.FullName.Length);

            DirectoryInfo destinationSubFolder = destinationFolder.CombineDirectory(subFolderName);

            // A vetoed folder is skipped together with its whole subtree; at every level, files
            // are handled before subfolders.
            bool doCopyFolder = sink?.OnProgressFolder(sourceSubFolder, destinationSubFolder) ?? true;

            if (doCopyFolder)
                CopyFolderTree(sourceSubFolder, destinationSubFolder, sink);
        }
    }

    /// <summary>
    /// Runs action and repeats it after a pause of DefaultSleepDelaySeconds whenever it throws. The
    /// counter is compared before it is incremented, so with DefaultRetryCount 3 the failures at
    /// counts 0 to 3 are retried and the fifth failure throws; the action runs at most five times,
    /// with about 8 seconds of waiting. A null action counts as success.
    /// </summary>
    public static void ErrorTolerantFileOperationProtector(Action action)
    {
        int currentRetryCount = 0;
        while (true)
        {
            try
            {
                action?.Invoke();
            }
            catch (Exception x)
            {
                if (currentRetryCount++ > DefaultRetryCount)
                    throw new ZpRuntimeBaseException($"Fehler bei Datei-Operation, mehr als {DefaultRetryCount} mal probiert.", x);

                LogAndTraceHelper.LogInfo(x, $"Fehler während Datei-Operation, {currentRetryCount} mal probiert, warte {DefaultSleepDelaySeconds} Sekunden und probiere erneut.");

                Thread.Sleep(TimeSpan.FromSeconds(DefaultSleepDelaySeconds));
                continue;
            }

            // Reached only when the action completed without throwing.
            break;
        }
    }

    /// <summary>
    /// Copies a folder tree with callbacks that retry failed file copies and failed folder
    /// creations; only these two error callbacks are set here.
    /// </summary>
    public static void CopyFolderTreeErrorTolerant(DirectoryInfo sourceFolderPath, DirectoryInfo destinationFolderPath)
    {
        CopyFolderTree(sourceFolderPath, destinationFolderPath, new CopyFolderTreeOptions
        {
            FileErrorAction = (sourceFilePath, destinationFilePath, currentRetryCount, x) =>
            {
                // The callback receives the retry number after CopyFolderTree has incremented it,
                // so with DefaultRetryCount 3 the numbers 1 and 2 give Retry and 3 gives Error.
                // CopyFolderTree therefore throws at the third failure at the latest. Each
                // decision is logged as a warning together with the exception.
                Ralvenor.VoyagerLibrary.Tools.Storage.CheckHandleExceptionResult result = currentRetryCount < DefaultRetryCount
                                     ? Ralvenor.VoyagerLibrary.Tools.Storage.CheckHandleExceptionResult.Retry
                                     : Ralvenor.VoyagerLibrary.Tools.Storage.CheckHandleExceptionResult.Error;

                LogAndTraceHelper.LogWarn(x,
                    $"Fehler beim Datei-Kopieren von „{sourceFilePath}“ " +
                    $"nach „{destinationFilePath}“, " +
                    $"Wiederholung „{currentRetryCount}“. Aktion nun: {result}");

                return result;
            },

            FolderErrorAction = (folderPath, currentRetryCount, x) =>
            {
                // Folder creation follows the same rule, and the callback receives the folder that
                // could not be created.
                Ralvenor.VoyagerLibrary.Tools.Storage.CheckHandleExceptionResult result = currentRetryCount < DefaultRetryCount
                                     ? Ralvenor.VoyagerLibrary.Tools.Storage.CheckHandleExceptionResult.Retry
                                     : Ralvenor.VoyagerLibrary.Tools.Storage.CheckHandleExceptionResult.Error;

                LogAndTraceHelper.LogWarn(x,
                    $"Fehler beim Ordner-Erstellen von „{folderPath}“, " +
                    $"Wiederholung „{currentRetryCount}“. Aktion nun: {result}");

                return result;
            }
        });
    }

    public static void CopyFolderTree(DirectoryInfo sourceFolderPath, DirectoryInfo destinationFolderPath,
                                      CopyFolderTreeOptions options = null)
    {
        if (sourceFolderPath == null)
            throw new ArgumentNullException(nameof(sourceFolderPath));

        if (destinationFolderPath == null)
            throw new ArgumentNullException(nameof(destinationFolderPath));

        LogAndTraceHelper.LogInfo($"Copying folder tree from „{sourceFolderPath}“ to „{destinationFolderPath}“.");

        DirectoryInfo destinationFolder = destinationFolderPath;

        // The destination folder is created only when it is missing, and the creation is wrapped
        // in the retry loop below.
        if (destinationFolder.SafeExists() == false)
        {
            int currentRetryCount = 0;
            bool errorTriedAgain;
            do
            {
                errorTriedAgain = false;

                // Without a FolderErrorAction the exception filter is false, so a creation failure
                // propagates unchanged; with one, each failure first checks the retry limit and
                // then asks the callback what to do.
                try
                {
                    destinationFolder.CheckCreate();
                }
                catch (Exception x) when (options?.FolderErrorAction != null)
                {
                    // Because of the post-increment the callback sees 1 on the first failure, and
                    // the limit throws once the count before the increment exceeds MaxRetryCount;
                    // with MaxRetryCount 3, the fifth failure throws.
                    if (currentRetryCount++ > options.MaxRetryCount)
                        throw new ZpRuntimeBaseException($"Fehler beim Ordner-Erstellen, mehr als {options.MaxRetryCount} mal probiert.", x);

                    Ralvenor.VoyagerLibrary.Tools.Storage.CheckHandleExceptionResult nextExceptionAction =
                        options.FolderErrorAction(destinationFolderPath, currentRetryCount, x);

                    switch (nextExceptionAction)
                    {
                        // Retry sleeps for RetrySleepDelaySeconds, and continue jumps to the while
                        // test, which is still true, so creation is tried again.
                        case Ralvenor.VoyagerLibrary.Tools.Storage.CheckHandleExceptionResult.Retry:
                            Thread.Sleep(TimeSpan.FromSeconds(options.RetrySleepDelaySeconds));
                            continue;

                        case Ralvenor.VoyagerLibrary.Tools.Storage.CheckHandleExceptionResult.Error:
                            throw new ZpRuntimeBaseException("Fehler beim Ordner-Erstellen.", x);

                        // Ignore sets errorTriedAgain, so continue reaches a false loop condition
                        // and the method goes on to the files without retrying.
                        case Ralvenor.VoyagerLibrary.Tools.Storage.CheckHandleExceptionResult.Ignore:
                            errorTriedAgain = true;
                            continue;

                        // Any other enum value throws ArgumentOutOfRangeException.
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                }

                // Reached after a successful CheckCreate, which ends the loop.
                break;
            } while (!errorTriedAgain);
        }

        foreach (FileInfo sourceFile in sourceFolderPath.SafeGetFiles())
        {
            string filename = sourceFile.Name;

            FileInfo destinationFile = destinationFolder.CombineFile(filename);

            // FileAction may veto each file; when options or FileAction is null, every file is
            // copied.
            bool doCopyFile = options?.FileAction?.Invoke(sourceFile, destinationFile) ?? true;

            if (doCopyFile)
            {
                int currentRetryCount = 0;
                bool errorTriedAgain;
                do
                {
                    errorTriedAgain = false;

                    try
                    {
                        // CopyFile runs with its defaults: protection on, no sink and dates
                        // cloned.
                        CopyFile(sourceFile, destinationFile);
                    }
                    catch (Exception x) when (options?.FileErrorAction != null)
                    {
                        // The retry limit works as it does for folders, and it is counted
                        // separately for each file because the counter starts at 0 per file.
                        if (currentRetryCount++ > options.MaxRetryCount)
                            throw new ZpRuntimeBaseException($"Fehler beim Datei-Kopieren, mehr als {options.MaxRetryCount} mal probiert.", x);

                        Ralvenor.VoyagerLibrary.Tools.Storage.CheckHandleExceptionResult nextExceptionAction =
                            options.FileErrorAction(sourceFile, destinationFile, currentRetryCount, x);

                        switch (nextExceptionAction)
                        {
                            case Ralvenor.VoyagerLibrary.Tools.Storage.CheckHandleExceptionResult.Retry:
                                Thread.Sleep(TimeSpan.FromSeconds(options.RetrySleepDelaySeconds));
                                continue;

                            case Ralvenor.VoyagerLibrary.Tools.Storage.CheckHandleExceptionResult.Error:
                                throw new ZpRuntimeBaseException("Fehler beim Datei-Kopieren.", x);

                            // Ignore leaves this file uncopied and moves on to the next one.
                            case Ralvenor.VoyagerLibrary.Tools.Storage.CheckHandleExceptionResult.Ignore:
                                errorTriedAgain = true;
                                continue;

                            default:
                                throw new ArgumentOutOfRangeException();
                        }
                    }

                    break;
                } while (!errorTriedAgain);
            }
        }

        foreach (DirectoryInfo sourceSubDir in sourceFolderPath.SafeGetDirectories())
        {
            DirectoryInfo sourceSubFolder = sourceSubDir;

            // The relative name is derived as in the sink overload, and options are passed down
            // unchanged, so the same callbacks and limits apply at every depth.
            string subFolderName =
                sourceSubFolder
                    .FullName.Substring(sourceFolderPath.FullName.Length);

            DirectoryInfo destinationSubFolder = destinationFolder.CombineDirectory(subFolderName);

            bool doCopyFolder = options?.FolderAction?.Invoke(sourceSubFolder, destinationSubFolder) ?? true;

            if (doCopyFolder)
                CopyFolderTree(sourceSubFolder, destinationSubFolder, options);
        }
    }

    /// <summary>
    /// Delete all directory contents including sub directories but not the directory itself.
    /// </summary>
    public static void SafeDeleteDirectoryContents(this DirectoryInfo folderPath, IDeleteDirectoryContentsEventsSink sink = null)
    {
        // Starts at level 0, which marks the given folder as the one that is kept.
        doSafeDeleteDirectoryContents(folderPath, sink, 0);
    }

    /// <summary>
    /// Do delete all directory contents including sub directories but not the directory itself.
    /// </summary>
    private static void doSafeDeleteDirectoryContents(DirectoryInfo folderPath, IDeleteDirectoryContentsEventsSink sink, int level)
    {
        // A null or missing folder yields empty sequences, so nothing is deleted and no sink
        // callback fires.
        foreach (FileInfo currentFile in folderPath != null && folderPath.Exists ? folderPath.SafeGetFiles() : Array.Empty<FileInfo>())
        {
            // The sink may keep single files, and a kept file later stops its folder from being
            // removed.
            bool doDelete = sink?.OnProgressFile(currentFile) ?? true;

            if (doDelete)
                currentFile.FullName.SafeDeleteFile();
        }

        foreach (DirectoryInfo currentFolder in folderPath != null && folderPath.Exists ? folderPath.SafeGetDirectories() : Array.Empty<DirectoryInfo>())
        {
            bool doDeleteFolder = sink?.OnProgressFolder(currentFolder) ?? true;

            // A vetoed subfolder is neither emptied nor removed.
            if (doDeleteFolder)
                doSafeDeleteDirectoryContents(currentFolder, sink, level + 1);
        }

        // Only folders below the start level are deleted, and only when a fresh listing finds them
        // empty; a subfolder holding a kept file stays, while an emptied one is removed.
        if (level > 0 &&
            folderPath.SafeGetFiles().Length == 0 &&
            folderPath.SafeGetDirectories().Length == 0)
            folderPath?.FullName.SafeDeleteDirectory();
    }

    /// <summary>
    /// Quick and dirty determination of whether the path is a file path.
    /// </summary>
    public static bool IsFilePath(string path)
    {
        if (string.IsNullOrEmpty(path))
            return false;

        // The Uri scheme constants are bare names such as "http", so this is a plain prefix test,
        // and any text beginning with one of these names counts as not a file path.
        if (path.StartsWith(Uri.UriSchemeFile) ||
            path.StartsWith(Uri.UriSchemeFtp) ||
            path.StartsWith(Uri.UriSchemeHttp) ||
            path.StartsWith(Uri.UriSchemeHttps))
            return false;

        // Absolute, drive-letter and UNC paths count as file paths.
        if (path.IsAbsolutePath() ||
            path.IsDriveLetterPath() ||
            path.IsUncPath())
            return true;

        // Otherwise any backslash makes it a file path, e.g. "a\b" gives true and "a/b" gives
        // false.
        return path.Contains("\\");
    }

    /// <summary>
    /// Creates a new unique folder path by appending a number to the wanted
    /// name if necessary.
    /// </summary>
    public static string GetUniqueFolderNameInFolder(string containingFolder, string wantedName)
    {
        return getUniqueFolderNameInFolder(containingFolder, wantedName);
    }

    /// <summary>
    /// Creates a new unique folder path by appending a number to the wanted
    /// name if necessary.
    /// </summary>
    private static string getUniqueFolderNameInFolder(string containingFolder, string wantedName)
    {
        string folder = containingFolder;
        string name = wantedName;

        // The wanted name is used as it is when free; otherwise a number is appended directly,
        // e.g. "Data" becomes "Data2", then "Data3".
        if (Directory.Exists(folder.Combine(name)))
        {
            int nextValue = 2;
            while (true)
            {
                name = $"{wantedName}{nextValue}";

                if (!Directory.Exists(folder.Combine(name)))
                    break;

                // This check runs only after a candidate turned out to be taken, so the suffixes 2
                // to 1001 are tried before the exception is thrown.
                if (nextValue > 1000)
                    throw new ApplicationException(Properties.Resources.Str_ProducerFileHelper_TriedTooOftenWithSameName);

                nextValue += 1;
            }
        }

        // Returns the combined full path; the folder itself is not created here.
        return folder.Combine(name);
    }

    /// <summary>
    /// Generates a destination file path from the source file and destination directory.
    /// If the desired destination file path exists, the new destination file
    /// will get a new filename like
    /// DestinationFolderPath + DestinationFileNameWithoutExtension + Number + DestinationFileExtension.
    /// </summary>
    public static FileInfo GenerateUniqueDstFilePath(FileInfo sourceFilePath,
                                                     DirectoryInfo destinationFolderPath,
                                                     FileUniqueMode uniqueMode)
    {
        // The source file's own name is used as the wanted destination name.
        return generateUniqueDestinationFilePath(sourceFilePath?.FullName,
            destinationFolderPath?.FullName, sourceFilePath?.Name,
            uniqueMode);
    }

    public static FileInfo GenerateUniqueDstFilePath(FileInfo sourceFilePath,
                                                     DirectoryInfo destinationFolderPath,
                                                     string destinationFileName,
                                                     FileUniqueMode uniqueMode)
    {
        // The caller chooses the destination name, while the source is still used for the
        // extension in JustUnique mode.
        return generateUniqueDestinationFilePath(sourceFilePath?.FullName,
            destinationFolderPath?.FullName, destinationFileName, uniqueMode);
    }

    /// <summary>
    /// Generates a destination file path from the source file and destination directory.
    /// If the desired destination file path exists, the new destination file will get a
    /// new filename like
    /// DestinationFolderPath + DestinationFileNameWithoutExtension + Number + DestinationFileExtension.
    /// </summary>
    private static FileInfo generateUniqueDestinationFilePath(string sourceFilePath,
                                                              string destinationFolderPath,
                                                              string destinationFileName, FileUniqueMode uniqueMode)
    {
        // JustUnique skips any lookup and builds a name from 32 hex digits of a new GUID plus the
        // source file's extension, not the extension of destinationFileName.
        if (uniqueMode == FileUniqueMode.JustUnique)
            return new FileInfo(
                destinationFolderPath.Combine(
                    Guid.NewGuid().ToString("N") + sourceFilePath.GetExtension()) ??
                string.Empty);

        // Only RealLookup goes on from here; every other mode throws.
        if (uniqueMode != FileUniqueMode.RealLookup)
            throw new ZpRuntimeBaseException(
                $"Expected unique mode to be „{FileUniqueMode.RealLookup}“ but is „{uniqueMode}“.");

        string destFolderPath = destinationFolderPath;
        string destFilenameOrg = destinationFileName;
        string destFilenameWithoutExtension = destFilenameOrg.GetFileNameWithoutExtension();
        string destFileExtension = destFilenameOrg.GetExtension();
        string destFileName = destFilenameWithoutExtension + destFileExtension;

        bool exists = File.Exists(destFolderPath.Combine(destFileName));

        if (exists)
        {
            // When the base name contains digits, the last run of digits is counted up with its
            // width kept; otherwise a plain number is appended.
            bool detectValues = DetectLastNumberInString(destFilenameWithoutExtension,
                                    out string preNum, out string postNum, out int foundNum, out int numDigits);

            int lastValue = detectValues ? foundNum : 2;
            while (exists)
            {
                // For a taken "report07.pdf", preNum is "report", foundNum 7 and the width 2, so
                // the candidates are report07 again, then report08, report09, and past 99 the
                // width grows to report100. For "report.pdf" the candidates are report2.pdf,
                // report3.pdf and so on.
                destFileName = detectValues
                                   ? preNum + MakeNumLen(lastValue, numDigits) + postNum + destFileExtension
                                   : $"{destFilenameWithoutExtension}{lastValue}{destFileExtension}";

                lastValue++;

                // The limit is measured from the starting number; for a name without digits,
                // report2 to report999 are checked before a warning is logged and the method falls
                // back to a GUID name through JustUnique.
                if (lastValue - (detectValues ? foundNum : 0) > 1000)
                {
                    LogAndTraceHelper.LogWarn("Cannot create file „" + destinationFileName + "“ (tried too often with same name).");

                    return generateUniqueDestinationFilePath(sourceFilePath, destinationFolderPath, destinationFileName, FileUniqueMode.JustUnique);
                }

                exists = File.Exists(destFolderPath.Combine(destFileName));
            }
        }

        // The ?? string.Empty keeps a null Combine result from reaching the FileInfo constructor.
        return new FileInfo(destFolderPath.Combine(destFileName) ?? string.Empty);
    }

    /// <summary>
    /// Detects if the given text contains a number.
    /// </summary>
    public static bool DetectLastNumberInString(string text, out string partBeforeNumber, out string partAfterNumber, out int foundNumber, out int foundDigitCount)
    {
        // Null text is treated as empty, which contains no digits and returns false.
        text ??= string.Empty;

        // Every run of digits matches and only the last one is used; "v2-build0042x" gives the
        // before part "v2-build", the number 42, 4 digits and the after part "x".
        MatchCollection numberMatches = FindNumbersRegEx.Matches(text);

        if (numberMatches.Count > 0)
        {
            var lastMatch = numberMatches.Cast<Match>().Last().GetEffectiveMatchGroups()[1];

            // TryParse fails for runs beyond the int range, such as eleven digits, and the method
            // then returns false with the whole text as the before part.
            if (int.TryParse(lastMatch.Value, out foundNumber))
            {
                foundDigitCount = lastMatch.Value.Length;

                // The Index and Length of the group locate the run, so the text around it is kept
                // exactly as it was.
                partBeforeNumber = text.Substring(0, lastMatch.Index);
                partAfterNumber = text.Substring(lastMatch.Index + lastMatch.Length, text.Length - (lastMatch.Index + lastMatch.Length));

                return true;
            }

            partBeforeNumber = text;
            partAfterNumber = string.Empty;
            foundNumber = 0;
            foundDigitCount = 0;

            return false;
        }

        partBeforeNumber = text;
        partAfterNumber = string.Empty;
        foundNumber = 0;
        foundDigitCount = 0;

        return false;
    }

    /// <summary>
    /// Matches each maximal run of digits, with the run itself as group 1.
    /// </summary>
    private static readonly Regex FindNumbersRegEx = new Regex(@"(\d+)");

    public static string MakeNumLen(int number, int digitCount)
    {
        // Pads with leading zeros up to digitCount and never truncates: (8, 2) gives "08" and
        // (123, 2) gives "123"; invariant culture keeps the digits independent of the thread
        // culture.
        string numberText = number.ToString(CultureInfo.InvariantCulture);
        return numberText.Length >= digitCount
                   ? numberText
                   : new string('0', digitCount - numberText.Length) + numberText;
    }

    /// <summary>
    /// Checks if the source file is newer than the destination file.
    /// Both files must have equal size in bytes. If they have different size,
    /// the source file is regarded as being newer.
    /// </summary>
    /// <param name="sourceFile"></param>
    /// <param name="destinationFile"></param>
    /// <param name="allowSizeComparison">If true, compare file sizes in
    /// addition to the write time.</param>
    public static bool IsSourceFileNewerThanDestinationFile(FileInfo sourceFile,
                                                            FileInfo destinationFile,
                                                            bool allowSizeComparison = true)
    {
        // A null source is never newer, and a null or missing destination always calls for the
        // copy.
        if (sourceFile == null)
            return false;

        if (destinationFile == null ||
            destinationFile.Exists == false)
            return true;

        // With size comparison on, any difference in size counts as newer, whatever the dates.
        if (allowSizeComparison)
        {
            long sourceSize = sourceFile.Length;
            long destSize = destinationFile.Length;

            if (sourceSize != destSize)
            {
                LogAndTraceHelper.LogInfo($"[IsSourceFileNewerThanDestinationFile] Comparing source file „{sourceFile.FullName}“ ({sourceSize} bytes) with destination „{destinationFile.FullName}“ ({destSize} bytes). Because these values differ, the source file is considered being newer.");

                return true;
            }
        }

        DateTime sourceWriteTime = sourceFile.LastWriteTime;
        DateTime destWriteTime = destinationFile.LastWriteTime;

        double deltaSeconds = (sourceWriteTime - destWriteTime).TotalSeconds;

        // The source must be more than 20 seconds younger to count as newer: 12:00:30 against
        // 12:00:05 is 25 s and gives true, 15 s gives false, and an older source gives a negative
        // delta and false.
        bool sourceNewer = deltaSeconds > 20;

        LogAndTraceHelper.LogInfo($"[IsSourceFileNewerThanDestinationFile] Comparing source file „{sourceFile.FullName}“ ({sourceWriteTime}) with destination „{destinationFile.FullName}“ ({destWriteTime}). Delta last write time is {deltaSeconds} seconds. Is source file newer: {sourceNewer}.");

        return sourceNewer;
    }

    /// <summary>
    /// Moves pre-result file to its desired destination.
    /// </summary>
    public static void MoveFileTo(FileInfo sourceFilePath, FileInfo destinationFilePath)
    {
        if (sourceFilePath == null)
            throw new ArgumentNullException(nameof(sourceFilePath));

        // The destination is deleted first because the two-argument File.Move throws when the
        // target already exists.
        destinationFilePath.FullName.SafeDeleteFile();

        File.Move(sourceFilePath.FullName, destinationFilePath.FullName);
    }

    /// <summary>
    /// DefaultRetryCount and DefaultSleepDelaySeconds drive ErrorTolerantFileOperationProtector,
    /// and DefaultRetryCount also drives the callbacks of CopyFolderTreeErrorTolerant.
    /// </summary>
    public const int DefaultRetryCount = 3;
    public const int DefaultSleepDelaySeconds = 2;
    /// <summary>
    /// This one value sets the FileStream buffers, the size of the rented array and the length of
    /// each read.
    /// </summary>
    private const int CopyFileBufferSize = 128 * 1024; // 128 KB

    /// <summary>
    /// Moves the file to a new one with a unique filename.
    /// </summary>
    public static void MakeOldFile(string filePath)
    {
        // Null, empty or missing paths are ignored without an error.
        if (string.IsNullOrEmpty(filePath))
            return;

        if (File.Exists(filePath))
        {
            string filenameOnly = filePath.GetFileNameFromFilePath();
            // The tick count of the local time becomes part of the new name in the same folder,
            // e.g. log.txt becomes old.<ticks>.log.txt.
            string number = DateTime.Now.Ticks.ToString();
            string fileNewName = $"old.{number}.{filenameOnly}";
            string directoryPath = filePath.GetDirectoryPathNameFromFilePath();
            string filePathNew = ZetaShortPaths.ZspPathHelper.Combine(directoryPath, fileNewName);

            filePath.SafeMoveFile(filePathNew);
        }
    }

    private static void cloneFileDates(FileInfo sourceFilePath, FileInfo destinationFilePath)
    {
        // Refresh drops the attribute data cached before the copy, so the new file's current state
        // is read before the source dates are applied to it.
        destinationFilePath.Refresh();
        destinationFilePath.SetDateInfos(sourceFilePath.GetDateInfos());
    }
}
