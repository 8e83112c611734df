/*
 * Installs a zipped widget package into a destination folder and lets readers keep that folder
 * from being swapped while they use it. Install unpacks the bytes into a new sibling staging
 * folder and checks it: exactly one widget.json at the top, and each itemTemplates fileName must
 * lie inside the folder and exist. Then, under the write side of one static reader/writer lock, it
 * moves the current folder to a backup and the staging folder into its place, retrying on IO and
 * access errors. Readers call EnterRead and dispose the result to release. Staging is always
 * removed afterwards, and the backup too once a destination exists.
 */
using System.IO.Compression;
using System.Text;
using Newtonsoft.Json.Linq;
using NorvoFen.CommonInterfaces;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles.Downloading;

public static class WidgetPackageStorageCoordinator
{
    /// <summary>
    /// Shared by all Install and EnterRead callers in the process. With NoRecursion, a thread that
    /// already holds the read lock and then calls Install gets a LockRecursionException from
    /// EnterWriteLock instead of waiting on itself.
    /// </summary>
    private static readonly ReaderWriterLockSlim AccessLock = new(LockRecursionPolicy.NoRecursion);

    /// <summary>
    /// Four delays give five replace attempts in total. At most 1.85 s of sleeping
    /// (100+250+500+1000 ms) happens, and all of it while the write lock is held, so readers wait
    /// that long.
    /// </summary>
    private static readonly TimeSpan[] ReplaceRetryDelays =
    [
        TimeSpan.FromMilliseconds(100),
        TimeSpan.FromMilliseconds(250),
        TimeSpan.FromMilliseconds(500),
        TimeSpan.FromSeconds(1)
    ];

    /// <summary>
    /// Takes the read lock on the calling thread and returns an object whose Dispose releases it.
    /// ReaderWriterLockSlim locks are thread-affine, so dispose on the same thread, typically with
    /// a using block.
    /// </summary>
    internal static IDisposable EnterRead()
    {
        AccessLock.EnterReadLock();
        return new AccessLockRegistration();
    }

    /// <summary>
    /// Throws on a null destination, null or empty bytes, a destination without a parent, an
    /// escaping zip entry or a failed check, all before the existing destination folder is moved.
    /// Only the final swap runs under the write lock, so unpacking and checking do not block
    /// readers.
    /// </summary>
    public static void Install(byte[] contentBytes, DirectoryInfo destinationFolder)
    {
        ArgumentNullException.ThrowIfNull(destinationFolder);

        if (contentBytes is not { Length: > 0 })
        {
            throw new InvalidDataException($"Das Widget-Paket für „{destinationFolder.FullName}“ ist leer.");
        }

        // The parent is needed because staging and backup are created beside the destination; a
        // drive root has no parent.
        DirectoryInfo parent = destinationFolder.Parent
                               ?? throw new InvalidOperationException(
                                   $"Der übergeordnete Ordner von „{destinationFolder.FullName}“ konnte nicht ermittelt werden.");

        parent.Create();
        // Siblings in the same parent keep Directory.Move a rename on one volume, since it cannot
        // move across volumes. The GUID suffixes keep concurrent installs of the same widget out
        // of each other's folders.
        DirectoryInfo stagingFolder = parent.CombineDirectory($"{destinationFolder.Name}.staging-{Guid.NewGuid():N}");
        DirectoryInfo backupFolder = parent.CombineDirectory($"{destinationFolder.Name}.backup-{Guid.NewGuid():N}");

        try
        {
            stagingFolder.Create();
            decompressPackage(contentBytes, stagingFolder);
            validatePackage(stagingFolder);

            // Unpacking and validation are done by now, so a broken package never replaces a
            // working folder.
            AccessLock.EnterWriteLock();
            try
            {
                replaceWithRetries(destinationFolder, stagingFolder, backupFolder);
            }
            finally
            {
                AccessLock.ExitWriteLock();
            }

            LogAndTraceHelper.LogInfo($"[Widget download] Widget-Paket wurde geprüft und aktiviert: „{destinationFolder.FullName}“.");
        }
        finally
        {
            // Staging is left over only when the swap did not happen.
            tryDeleteDirectory(stagingFolder, "Staging");
            // When no destination exists after the swap, the backup may be the only copy of the
            // previous content, so it is kept in that case.
            if (Directory.Exists(destinationFolder.FullName))
            {
                tryDeleteDirectory(backupFolder, "Backup");
            }
        }
    }

    /// <summary>
    /// Extracts each entry into staging and rejects any entry whose resolved full path lands
    /// outside it, for example "../x.txt", which resolves into the parent.
    /// </summary>
    private static void decompressPackage(byte[] contentBytes, DirectoryInfo stagingFolder)
    {
        using var stream = new MemoryStream(contentBytes, writable: false);
        using var archive = new ZipArchive(stream, ZipArchiveMode.Read, leaveOpen: false);
        // The trailing separator stops a sibling such as "W.staging-123x" from passing as a prefix
        // match for "W.staging-123".
        var stagingRoot = stagingFolder.FullName.TrimEnd(Path.DirectorySeparatorChar) +
                          Path.DirectorySeparatorChar;

        foreach (ZipArchiveEntry entry in archive.Entries)
        {
            string entryPath = entry.FullName.Replace('/', Path.DirectorySeparatorChar);
            string destinationPath = Path.GetFullPath(Path.Combine(stagingFolder.FullName, entryPath));
            // The comparison ignores case, matching Windows path rules.
            if (destinationPath.StartsWith(stagingRoot, StringComparison.OrdinalIgnoreCase) == false)
            {
                throw new InvalidDataException($"Widget-Paket enthält einen unzulässigen Pfad „{entry.FullName}“.");
            }

            // An entry with an empty Name is a directory entry (its FullName ends in '/'), so only
            // the folder is created.
            if (string.IsNullOrEmpty(entry.Name))
            {
                Directory.CreateDirectory(destinationPath);
                continue;
            }

            // Parent folders are created because archives need not contain explicit directory
            // entries. With overwrite set to true, a later duplicate entry replaces an earlier
            // one.
            Directory.CreateDirectory(Path.GetDirectoryName(destinationPath)!);
            entry.ExtractToFile(destinationPath, overwrite: true);
        }
    }

    /// <summary>
    /// JObject.Parse throws unless widget.json is a JSON object. A missing or non-array
    /// itemTemplates passes the check without further tests.
    /// </summary>
    private static void validatePackage(DirectoryInfo stagingFolder)
    {
        stagingFolder.Refresh();

        FileInfo[] widgetJsonFiles = stagingFolder.GetFiles("widget.json", SearchOption.TopDirectoryOnly);
        if (widgetJsonFiles.Length != 1)
        {
            throw new InvalidDataException(
                $"Widget-Paket „{stagingFolder.FullName}“ enthält {widgetJsonFiles.Length} statt genau einer widget.json im Hauptordner.");
        }

        string widgetJsonText = File.ReadAllText(widgetJsonFiles[0].FullName, Encoding.UTF8);
        var root = JObject.Parse(widgetJsonText);
        if (root["itemTemplates"] is not JArray itemTemplates)
        {
            return;
        }

        // Children<JObject> skips array elements that are not objects, so those are never checked.
        foreach (JObject itemTemplate in itemTemplates.Children<JObject>())
        {
            // The property name is matched case-insensitively, and the first match wins.
            string? fileName = itemTemplate.Properties()
                .FirstOrDefault(property => property.Name.EqualsNoCase("fileName"))?
                .Value.ToObject<string>();

            if (string.IsNullOrWhiteSpace(fileName))
            {
                throw new InvalidDataException(
                    $"Widget-Paket „{stagingFolder.FullName}“ enthält ein itemTemplate ohne fileName.");
            }

            string templatePath = Path.GetFullPath(Path.Combine(stagingFolder.FullName, fileName));
            string stagingRoot = stagingFolder.FullName.TrimEnd(Path.DirectorySeparatorChar) +
                                 Path.DirectorySeparatorChar;

            // Uses the same prefix rule as extraction. A fileName such as "..\other.html" is
            // rejected even if that file exists.
            if (templatePath.StartsWith(stagingRoot, StringComparison.OrdinalIgnoreCase) == false ||
                File.Exists(templatePath) == false)
            {
                throw new InvalidDataException(
                    $"Widget-Paket „{stagingFolder.FullName}“ referenziert die fehlende oder unzulässige Template-Datei „{fileName}“.");
            }
        }
    }

    /// <summary>
    /// Calls replaceOnce up to five times. Only IOException and UnauthorizedAccessException are
    /// retried; any other exception propagates at once. If every attempt fails, this logs four
    /// warnings, sleeps 100, 250, 500 and 1000 ms, and then throws an IOException that wraps the
    /// last error and names 5 attempts.
    /// </summary>
    private static void replaceWithRetries(
        DirectoryInfo destinationFolder,
        DirectoryInfo stagingFolder,
        DirectoryInfo backupFolder)
    {
        Exception? lastException = null;

        for (int attempt = 0; attempt <= ReplaceRetryDelays.Length; attempt++)
        {
            try
            {
                replaceOnce(destinationFolder, stagingFolder, backupFolder);
                return;
            }
            catch (Exception exception) when (exception is IOException or UnauthorizedAccessException)
            {
                lastException = exception;
                // Puts the old folder back when the destination is missing, so each retry starts
                // from the previous state. If this move itself throws, the exception leaves the
                // loop.
                restoreBackup(destinationFolder, backupFolder);

                if (attempt >= ReplaceRetryDelays.Length)
                {
                    break;
                }

                LogAndTraceHelper.LogWarn(
                    exception,
                    $"Widget-Ordner „{destinationFolder.FullName}“ konnte in Versuch {attempt + 1} nicht ausgetauscht werden. " +
                    $"Neuer Versuch nach {ReplaceRetryDelays[attempt].TotalMilliseconds:0} ms.");

                Thread.Sleep(ReplaceRetryDelays[attempt]);
            }
        }

        throw new IOException(
            $"Widget-Ordner „{destinationFolder.FullName}“ konnte nach {ReplaceRetryDelays.Length + 1} Versuchen nicht aktiviert werden. " +
            "Der vorherige Stand wurde soweit möglich wiederhergestellt.",
            lastException);
    }

    /// <summary>
    /// One swap: remove any leftover backup, move the current folder to the backup, then move
    /// staging to the destination. If the second move fails, the old folder is moved back before
    /// rethrowing; the staging folder stays for the next attempt.
    /// </summary>
    private static void replaceOnce(
        DirectoryInfo destinationFolder,
        DirectoryInfo stagingFolder,
        DirectoryInfo backupFolder)
    {
        // Directory.Move fails when its target exists, so a backup left from an earlier attempt is
        // removed first.
        if (Directory.Exists(backupFolder.FullName))
        {
            Directory.Delete(backupFolder.FullName, recursive: true);
        }

        if (Directory.Exists(destinationFolder.FullName))
        {
            Directory.Move(destinationFolder.FullName, backupFolder.FullName);
        }

        try
        {
            Directory.Move(stagingFolder.FullName, destinationFolder.FullName);
        }
        catch
        {
            restoreBackup(destinationFolder, backupFolder);
            throw;
        }
    }

    /// <summary>
    /// Moves the backup back only when the destination is absent and the backup present. Otherwise
    /// it does nothing, so a second call after a successful restore has no effect.
    /// </summary>
    private static void restoreBackup(DirectoryInfo destinationFolder, DirectoryInfo backupFolder)
    {
        if (Directory.Exists(destinationFolder.FullName) == false &&
            Directory.Exists(backupFolder.FullName))
        {
            Directory.Move(backupFolder.FullName, destinationFolder.FullName);
        }
    }

    /// <summary>
    /// Best-effort cleanup: failures are logged as warnings and swallowed, so they cannot replace
    /// Install's own result or exception.
    /// </summary>
    private static void tryDeleteDirectory(DirectoryInfo folder, string purpose)
    {
        try
        {
            if (Directory.Exists(folder.FullName))
            {
                Directory.Delete(folder.FullName, recursive: true);
            }
        }
        catch (Exception exception)
        {
            LogAndTraceHelper.LogWarn(exception, $"Temporärer Widget-{purpose}-Ordner „{folder.FullName}“ konnte nicht gelöscht werden.");
        }
    }

    /// <summary>
    /// Handle returned by EnterRead that gives back one read-lock hold.
    /// </summary>
    private sealed class AccessLockRegistration : IDisposable
    {
        private bool _disposed;

        public void Dispose()
        {
            if (_disposed)
            {
                return;
            }

            AccessLock.ExitReadLock();
            // The flag is set only after ExitReadLock returns, so if the exit throws, a later
            // Dispose tries again; a second Dispose after success does nothing.
            _disposed = true;
        }
    }
}
