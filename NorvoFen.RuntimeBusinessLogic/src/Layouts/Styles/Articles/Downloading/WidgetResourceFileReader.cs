/*
 * Reads widget files with retries. Each read opens the file for reading while letting other
 * handles keep it open for reading, writing or deletion. An IOException or
 * UnauthorizedAccessException leads to a logged warning, a pause and a new attempt. The four
 * entries in RetryDelays give five attempts, and after the last failure a
 * WidgetResourceReadException is thrown with a diagnostics string about the path.
 * CreateInvalidPackageException builds the same diagnostics for a widget folder and returns the
 * exception without throwing it.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBase.Files;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles.Downloading;

/// <summary>
///     Liest Widget-Dateien an einem zentralen Ort mit robustem Sperrverhalten.
/// </summary>
internal static class WidgetResourceFileReader
{
    /// <summary>
    /// Waits between attempts, in order; together they block the caller for up to 1.85 seconds
    /// before the final failure.
    /// </summary>
    private static readonly TimeSpan[] RetryDelays =
    [
        TimeSpan.FromMilliseconds(100),
        TimeSpan.FromMilliseconds(250),
        TimeSpan.FromMilliseconds(500),
        TimeSpan.FromSeconds(1)
    ];

    public static string ReadAllText(FileInfo file, System.Text.Encoding encoding)
    {
        return read<string>(file, stream =>
        {
            // Detects a byte order mark, which overrides the given encoding, and disposes the
            // stream along with the reader.
            using var reader = new StreamReader(stream, encoding, true, 1024, false);
            return reader.ReadToEnd();
        });
    }

    public static byte[]? ReadAllBytesIfExists(FileInfo file)
    {
        // Returns null only if the file is missing at this check; if it disappears before opening,
        // the retry loop runs and ends in an exception.
        return !File.Exists(file.FullName)
            ? null
            : read(file, stream =>
            {
                using var copy = new MemoryStream();
                stream.CopyTo(copy);
                return copy.ToArray();
            });
    }

    public static WidgetResourceReadException CreateInvalidPackageException(
        DirectoryInfo widgetFolder,
        string reason)
    {
        // No exception is passed, so the diagnostics show "keine" and HRESULT 0x00000000.
        var diagnostics = buildDiagnostics(widgetFolder.FullName, null);
        return new WidgetResourceReadException(
            $"Widget-Paket „{widgetFolder.FullName}“ konnte nicht geladen werden: {reason}{Environment.NewLine}{diagnostics}",
            widgetFolder.FullName,
            diagnostics);
    }

    private static T read<T>(FileInfo file, Func<FileStream, T> readAction)
    {
        Exception? lastException = null;

        for (var attempt = 0; attempt <= RetryDelays.Length; attempt++)
        {
            try
            {
                using var stream = new FileStream(
                    file.FullName,
                    FileMode.Open,
                    FileAccess.Read,
                    FileShare.ReadWrite | FileShare.Delete,
                    4096,
                    FileOptions.SequentialScan);

                // readAction runs inside the try, so an IOException thrown while reading, not only
                // while opening, makes the whole file be reopened and read again. Other exception
                // types propagate at once.
                return readAction(stream);
            }
            catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
            {
                lastException = ex;

                // The last attempt has no delay left, so it stops without logging or sleeping and
                // falls through to the throw.
                if (attempt >= RetryDelays.Length)
                {
                    break;
                }

                LogAndTraceHelper.LogWarn(
                    ex,
                    $"Widget-Datei „{file.FullName}“ konnte in Versuch {attempt + 1} nicht gelesen werden. " +
                    $"Neuer Versuch nach {RetryDelays[attempt].TotalMilliseconds:0} ms.");

                Thread.Sleep(RetryDelays[attempt]);
            }
        }

        var diagnostics = buildDiagnostics(file.FullName, lastException);
        throw new WidgetResourceReadException(
            $"Widget-Datei „{file.FullName}“ konnte nach {RetryDelays.Length + 1} Versuchen nicht gelesen werden.{Environment.NewLine}{diagnostics}",
            file.FullName,
            diagnostics,
            lastException);
    }

    private static string buildDiagnostics(string path, Exception? exception)
    {
        var fileExists = File.Exists(path);
        // The path may name a folder, as from CreateInvalidPackageException, so its parent comes
        // from DirectoryInfo; for a file it comes from Path.GetDirectoryName.
        var directoryExists = Directory.Exists(path);
        var parent = directoryExists ? new DirectoryInfo(path).Parent?.FullName : Path.GetDirectoryName(path);
        var parentExists = !string.IsNullOrWhiteSpace(parent) && Directory.Exists(parent);
        var attributes = tryGet(() => File.GetAttributes(path).ToString());
        var size = fileExists ? tryGet(() => new FileInfo(path).Length.ToString(CultureInfo.InvariantCulture)) : null;
        // Size and locking process are only probed when the file exists, and each probe goes
        // through tryGet, so a failure shows the fallback text.
        var locker = fileExists ? tryGet(() => FileLockHelper.WhoIsLocking(path, true).Message) : null;

        return string.Join("; ",
            $"Datei vorhanden: {toYesNo(fileExists)}",
            $"Ordner am Pfad vorhanden: {toYesNo(directoryExists)}",
            $"Übergeordneter Ordner: {notEmpty(parent, "nicht ermittelbar")} " +
            $"(vorhanden: {toYesNo(parentExists)})",
            $"Attribute: {notEmpty(attributes, "nicht ermittelbar")}",
            $"Größe: {notEmpty(size, "nicht ermittelbar")} Bytes",
            $"Sperrprozess: {notEmpty(locker, "nicht ermittelt")}",
            $"Ausnahme: {notEmpty(exception?.GetType().FullName, "keine")} " +
            $"(HRESULT 0x{exception?.HResult ?? 0:X8})");
    }

    /// <summary>
    /// Swallows any exception and returns null, which notEmpty then replaces with a fallback
    /// phrase.
    /// </summary>
    private static string? tryGet(Func<string> getter)
    {
        try
        {
            return getter();
        }
        catch (Exception)
        {
            return null;
        }
    }

    private static string toYesNo(bool value)
    {
        return value ? "ja" : "nein";
    }

    private static string notEmpty(string? value, string fallback)
    {
        return string.IsNullOrWhiteSpace(value) ? fallback : value;
    }
}

/// <summary>
///     Detaillierte Laufzeitausnahme für gesperrte oder unzugängliche Widget-Dateien.
/// </summary>
[Serializable]
internal sealed class WidgetResourceReadException : ProducerFileReadException
{
    public WidgetResourceReadException(
        string message,
        string filePath,
        string diagnostics,
        Exception? innerException = null)
        : base(message, filePath, diagnostics, innerException)
    {
    }
}
