/*
 * Passes the latest status text from a writer to a reader through one file on disk. Report stores
 * the text as a JSON string, writing to a temporary file first and then swapping it in. Read
 * decodes the file and hands the text to a callback, but only when it differs from what it handed
 * over last time. WaitForExit calls Read every 250 ms while a given process runs, then once more
 * after it exits. The last written and last read texts are kept so that repeats are skipped on
 * both sides.
 */
using System;
using System.Diagnostics;
using System.IO;
using Newtonsoft.Json;

namespace NorvoFen.Upgrading.ClientLibrary.Converter.Shared
{
    internal sealed class ConverterProgressFile
    {
        /// <summary>
        /// A null or empty path turns Report, Read and the polling in WaitForExit into no-ops.
        /// </summary>
        private readonly string filePath;
        /// <summary>
        /// Only Report takes this lock, so concurrent Report calls are serialized; Read does not
        /// take it.
        /// </summary>
        private readonly object sync;
        /// <summary>
        /// This is updated only after the swap succeeds, so a failed write of some text is tried
        /// again the next time the same text is reported.
        /// </summary>
        private string lastWritten;
        /// <summary>
        /// Used only by Read, which runs without the lock.
        /// </summary>
        private string lastRead;

        public ConverterProgressFile(string filePath)
        {
            this.filePath = filePath;
            sync = new object();
        }

        public void Report(object payload)
        {
            // Only a non-blank string payload is written; any other object, or null, is dropped
            // without notice.
            if (string.IsNullOrEmpty(filePath) || payload is not string text || string.IsNullOrWhiteSpace(text))
            {
                return;
            }

            lock (sync)
            {
                if (text == lastWritten)
                {
                    return;
                }

                // Writing beside the target and then swapping it in means a reader opens either
                // the previous complete content or the new one, never a half-written file.
                var tmpPath = filePath + ".tmp";
                try
                {
                    // The text is stored as a JSON string literal, with quotes and escapes, and
                    // Read deserializes it back as a string.
                    File.WriteAllText(tmpPath, JsonConvert.SerializeObject(text));
                    // File.Replace needs an existing destination and File.Move fails if one
                    // exists, so the first write moves the file and later writes replace it.
                    if (File.Exists(filePath))
                    {
                        File.Replace(tmpPath, filePath, null);
                    }
                    else
                    {
                        File.Move(tmpPath, filePath);
                    }

                    lastWritten = text;
                }
                catch (Exception x) when (x is IOException or UnauthorizedAccessException)
                {
                    // IO and access failures are only traced; the caller keeps going and
                    // lastWritten stays unchanged.
                    Trace.TraceWarning("Could not write converter progress: " + x.Message);
                }
            }
        }

        public void Read(Action<string> progress)
        {
            if (string.IsNullOrEmpty(filePath) || progress == null)
            {
                return;
            }

            string text;
            try
            {
                // Sharing ReadWrite and Delete lets the writer replace the file while this reader
                // holds it open.
                using var stream = new FileStream(filePath, FileMode.Open, FileAccess.Read,
                    FileShare.ReadWrite | FileShare.Delete);
                using var reader = new StreamReader(stream);
                // An empty file deserializes to null, which the blank check below filters out.
                text = JsonConvert.DeserializeObject<string>(reader.ReadToEnd());
            }
            catch (Exception x) when (x is IOException or UnauthorizedAccessException or JsonException)
            {
                // A file that does not exist yet raises FileNotFoundException, which is an
                // IOException, so early polls before the first report return quietly.
                return;
            }

            if (string.IsNullOrWhiteSpace(text) || text == lastRead)
            {
                return;
            }

            // This is set before the callback runs, so a callback that throws is not called again
            // with the same text.
            lastRead = text;
            try
            {
                progress(text);
            }
            catch (Exception x)
            {
                // Callback failures are traced and swallowed so that the polling loop in
                // WaitForExit keeps running.
                Trace.TraceWarning("Could not report converter progress: " + x.Message);
            }
        }

        public void WaitForExit(Process process, Action<string> progress)
        {
            if (progress != null && !string.IsNullOrEmpty(filePath))
            {
                // WaitForExit(250) returns false while the process still runs, so Read runs about
                // four times a second.
                while (!process.WaitForExit(250))
                {
                    Read(progress);
                }

                // This final read picks up a status written just before the process exited.
                Read(progress);
            }

            // This also covers the case where there is no callback or no path; the call without a
            // timeout waits for the process to end.
            process.WaitForExit();
        }
    }
}
