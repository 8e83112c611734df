/*
 * Reads and writes text files with explicit or detected encodings, and rewrites or detects the
 * charset named inside HTML or XML text. Reading either lets StreamReader pick the encoding from a
 * byte order mark or uses the one given, and can report the encoding that applied. Both writers
 * default to UTF-8, can first rewrite charset declarations to the target encoding's web name,
 * create the directory, then write either raw encoded bytes or through a StreamWriter.
 * ChangeHtmlFileEncoding chains a read and a write on the same file. Write failures are rethrown
 * wrapped, with file details in Data.
 */
using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Ralvenor.VoyagerLibrary.Tools.Text;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBase.Sys;

public static class UnicodeString
{
    /// <summary>
    /// Leave writes the text unchanged; Change makes the writers pass it through
    /// changeHtmlTextEncoding first.
    /// </summary>
    public enum HtmlCharSetChange
    {
        Leave,
        Change
    }

    public static String ReadTextFile(FileInfo filePath, Encoding fileEncoding = null)
    {
        // Only the text is returned; the encoding reported by the reader is discarded.
        var encoding = ReadTextFile(filePath, fileEncoding, out var _);
        return encoding;
    }

    public static String ReadTextFile(FileInfo filePath, out Encoding returnEncoding)
    {
        return ReadTextFile(filePath, null, out returnEncoding);
    }

    private static string ReadTextFile(FileInfo filePath, Encoding fileEncoding, out Encoding returnEncoding)
    {
        // With no encoding given, the reader detects it from a byte order mark and otherwise uses
        // UTF-8; CurrentEncoding is only settled after the first read, which is why it is taken
        // after ReadToEnd.
        if (fileEncoding == null)
        {
            using (var fs = new FileStream(filePath.FullName, FileMode.Open, FileAccess.Read, FileShare.Read))
            using (var sr = new StreamReader(fs, true))
            {
                var text = sr.ReadToEnd();
                returnEncoding = sr.CurrentEncoding;
                return text;
            }
        }
        using (var fs = new FileStream(filePath.FullName, FileMode.Open, FileAccess.Read, FileShare.Read))
        using (var sr = new StreamReader(fs, fileEncoding))
        {
            returnEncoding = sr.CurrentEncoding;
            return sr.ReadToEnd();
        }
    }

    public static void WriteTextFile(FileInfo filePath, String text, Encoding fileEncoding, bool useBomIfApplicable,
        HtmlCharSetChange charSetChange)
    {
        ZspSimpleFileAccessProtector.Protect(() =>
        {
            try
            {
                if (fileEncoding == null)
                {
                    fileEncoding = Encoding.UTF8;
                }

                if (charSetChange == HtmlCharSetChange.Change)
                {
                    text = changeHtmlTextEncoding(text, fileEncoding);
                }
                filePath.Directory.CheckCreate();
                // BOM suppression applies only to UTF-16LE, UTF-32 and UTF-8: Encoding.GetBytes
                // never emits a preamble, so writing its output directly yields a file without a
                // BOM. Any other encoding, or a request for a BOM, goes through StreamWriter,
                // which writes the encoding's preamble when it has one.
                if (!useBomIfApplicable && isBomRelevantEncoding(fileEncoding, out var bomSizeBytes))
                {
                    var bytes = fileEncoding.GetBytes(text ?? String.Empty);
                    // The byte array holds no preamble, so the offset is reset to 0; for "Hi" in
                    // UTF-8 this writes 2 bytes from offset 0.
                    bomSizeBytes = 0;
                    using (var fs = new FileStream(filePath.FullName, FileMode.Create, FileAccess.Write, FileShare.Read))
                    using (var bw = new BinaryWriter(fs))
                    {
                        bw.Write(bytes, bomSizeBytes, bytes.Length);
                    }
                }
                else
                {
                    using (var fs = new FileStream(filePath.FullName, FileMode.Create, FileAccess.Write,
                               FileShare.Read))
                    using (var sw = new StreamWriter(fs, fileEncoding))
                    {
                        sw.Write(text);
                    }
                }
            }
            catch (Exception ex)
            {
                // The original exception stays as InnerException; Data adds the path, text length,
                // the text passed through SubstringIntelligent with 200, the encoding name and the
                // BOM flag.
                var myEx = new Exception(ex.Message, ex)
                {
                    Data =
                    {
                        ["File path"] = filePath.FullName,
                        ["Text length"] = text?.Length ?? 0,
                        ["Text"] = text.SubstringIntelligent(200),
                        ["Encoding"] = fileEncoding?.EncodingName,
                        ["Use BOM if applicable"] = useBomIfApplicable
                    }
                };
                throw myEx;
            }
        }, null);
    }


    public static async Task WriteTextFileAsync(
        FileInfo filePath,
        string text,
        Encoding fileEncoding,
        bool useBomIfApplicable,
        HtmlCharSetChange charSetChange,
        CancellationToken cancellationToken = default)
    {
        await ZspSimpleFileAccessProtector.Protect(async () =>
        {
            try
            {
                // Cancellation is checked only here and by the asynchronous write calls below.
                cancellationToken.ThrowIfCancellationRequested();

                // Resolve encoding default
                if (fileEncoding == null)
                    fileEncoding = Encoding.UTF8;

                // Optional HTML charset correction
                if (charSetChange == HtmlCharSetChange.Change)
                    text = changeHtmlTextEncoding(text, fileEncoding);

                filePath.Directory.CheckCreate();

                if (!useBomIfApplicable &&
                    isBomRelevantEncoding(fileEncoding, out var bomSizeBytes))
                {
                    var bytes = fileEncoding.GetBytes(text ?? string.Empty);
                    bomSizeBytes = 0;

                    using var fs = new FileStream(
                        filePath.FullName,
                        FileMode.Create,
                        FileAccess.Write,
                        FileShare.Read,
                        bufferSize: 4096,
                        options: FileOptions.Asynchronous);

                    // The slice starts at bomSizeBytes, which is 0 here, so the whole encoded
                    // array is written.
                    await fs.WriteAsync(
                        bytes.AsMemory(bomSizeBytes, bytes.Length - bomSizeBytes),
                        cancellationToken).ConfigureAwait(false);
                }
                else
                {
                    using var fs = new FileStream(
                        filePath.FullName,
                        FileMode.Create,
                        FileAccess.Write,
                        FileShare.Read,
                        bufferSize: 4096,
                        options: FileOptions.Asynchronous);

                    // Using declarations dispose in reverse order, so the writer flushes into the
                    // stream before the stream is closed.
                    using var sw = new StreamWriter(fs, fileEncoding);

                    await sw.WriteAsync(text.AsMemory(), cancellationToken).ConfigureAwait(false);
                }
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                var myEx = new Exception(ex.Message, ex)
                {
                    Data =
                    {
                        ["File path"]             = filePath.FullName,
                        ["Text length"]           = text?.Length ?? 0,
                        ["Text"]                  = text.SubstringIntelligent(200),
                        ["Encoding"]              = fileEncoding?.EncodingName,
                        ["Use BOM if applicable"] = useBomIfApplicable
                    }
                };
                throw myEx;
            }
        }, null).ConfigureAwait(false);
    }

    /// <summary>
    /// Recognizes the three encodings by Equals against the static instances and reports their
    /// preamble length: 2 bytes for UTF-16LE, 4 for UTF-32, 3 for UTF-8; any other encoding gives
    /// false and 0.
    /// </summary>
    private static bool isBomRelevantEncoding(Encoding encoding, out int bomSizeBytes)
    {
        if (Equals(encoding, Encoding.Unicode))
        {
            bomSizeBytes = 2;
            return true;
        }
        if (Equals(encoding, Encoding.UTF32))
        {
            bomSizeBytes = 4;
            return true;
        }
        if (Equals(encoding, Encoding.UTF8))
        {
            bomSizeBytes = 3;
            return true;
        }
        bomSizeBytes = 0;
        return false;
    }

    public static void ChangeHtmlFileEncoding(FileInfo fileInfo, Encoding newEncoding, bool useBomIfApplicable)
    {
        ChangeHtmlFileEncoding(fileInfo, null, newEncoding, useBomIfApplicable);
    }

    /// <summary>
    /// A null fileEncoding makes the read detect the encoding from the BOM; the write then uses
    /// HtmlCharSetChange.Change so declared charsets name the new encoding.
    /// </summary>
    private static void ChangeHtmlFileEncoding(FileInfo fileInfo, Encoding fileEncoding, Encoding newEncoding,
        bool useBomIfApplicable)
    {
        var html = ReadTextFile(fileInfo, fileEncoding);
        WriteTextFile(fileInfo, html, newEncoding, useBomIfApplicable, HtmlCharSetChange.Change);
    }


    private static string changeHtmlTextEncoding(string text, Encoding newEncoding)
    {
        if (string.IsNullOrEmpty(text) || newEncoding == null)
        {
            return text;
        }

        // Group 1 keeps "charset", spaces and the equals sign, and group 2 is the name of word
        // characters and hyphens; for example "charset=iso-8859-1" written as Encoding.UTF8
        // becomes "charset=utf-8".
        string pattern = @"(charset\s*=\s*)([\w\-]*)\b";
        string replacement = "$1" + newEncoding.WebName.EscapeRXPattern();
        // IgnoreCase also matches "CHARSET=", and Replace rewrites every occurrence, not just the
        // first.
        Regex r = new Regex(pattern, RegexOptions.IgnoreCase);
        string result = r.Replace(text, replacement);
        return result;
    }

    public static Encoding DetectHtmlEncoding(FileInfo filePath)
    {
        var buffer = filePath.ReadAllText();
        return DetectHtmlEncoding(buffer);
    }

    public static Encoding DetectHtmlEncoding(string buffer)
    {
        // Matches charset or encoding with an optional quote, so both an HTML meta tag and an XML
        // declaration such as encoding="UTF-8" yield the name in group 1; only the first match is
        // used.
        var r = new Regex(
            @"(?:charset|encoding)\s*=\s*['\""]?\s*([\w\-]+)['\""]?\s*\b",
            RegexOptions.IgnoreCase);
        var m = r.Match(buffer ?? string.Empty);
        if (m.Success)
        {
            var g = m.GetEffectiveMatchGroups();
            var enc = g[1].Value.ToLowerInvariant();
            // Encoding.GetEncoding throws ArgumentException for a name it does not know, so an
            // unrecognized declaration fails here instead of falling back.
            return Encoding.GetEncoding(enc);
        }

        // Text with no charset or encoding declaration, including null, is treated as UTF-8.
        return Encoding.UTF8;
    }
}
