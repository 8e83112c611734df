/*
 * Renders a URL to a PNG by running the external zpprint.exe from the configured folder and
 * waiting for it to finish. ExecutePrintSynchronously builds per-call temporary paths, has
 * generateParametersFile write the settings as indented JSON through the AddIt extensions, and
 * passes that file's quoted path as the only argument. A timeout kills the whole process tree and
 * returns a result with no image path, while a nonzero exit code becomes a PrintingException
 * carrying the log text. The parameters and log files are deleted afterwards unless
 * KeepTemporarySerializedFiles is set, and a returned image is left for the caller.
 */
using System;
using System.Diagnostics;
using System.IO;
using NorvoFen.Printing.MainConsole.Shared;
using NorvoFen.Printing.ClientLibrary;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace NorvoFen.Printing.ClientLibrary
{
    public static class ImagePrintingManager
    {
        /// <summary>
        /// Returns the PNG path on success, and the caller owns that file from then on. Throws if
        /// zpprint.exe is missing, if the process exits nonzero, or if any file or launch step
        /// fails; in the last two cases the temporary image is removed before the exception leaves.
        /// </summary>
        public static ImagePrintingResult ExecutePrintSynchronously(ImagePrintingInformation info)
        {
            var ret = new ImagePrintingResult();

            // Where is the executable
            var executablePath = Path.Combine(info.ExecutableFolderPath, "zpprint.exe");

            // Is the executable there?
            if (!File.Exists(executablePath))
            {
                // The Data entries carry the purpose and the full path that was checked, so
                // handlers can report them without parsing the message.
                throw new Exception("Printing executable not found.")
                                  {
                                      Data =
                                          {
                                              ["For"] = "Image printing",
                                              ["File path"] = executablePath
                                          }
                                  };
            }

            // make the file names as unique as possible
            var timeStamp = DateTime.Now.Ticks;

            // All three files sit in the user's temp folder and share one tick value, so a run's
            // parameters, image and log can be matched by name.
            var tempPath = Path.GetTempPath();

            // temporary files (must be unique)
            var tempParamsFilePath = Path.Combine(tempPath, $"zpprint-{timeStamp}.parameters.json");
            var tempImageFilePath = Path.Combine(tempPath, $"zpprint-{timeStamp}.png");
            var tempErrorLogFilePath = Path.Combine(tempPath, $"zpprint-{timeStamp}.log.txt");

            // Clears any leftovers with the same names, so a stale image or log cannot be read as
            // this run's output.
            if (File.Exists(tempImageFilePath)) {
                File.Delete(tempImageFilePath);
            }

            if (File.Exists(tempErrorLogFilePath)) {
                File.Delete(tempErrorLogFilePath);
            }

            // Creates the log file up front with a single space; the child is given this path, and
            // the nonzero-exit branch reads it back.
            File.WriteAllText(tempErrorLogFilePath, " ");

            try
            {
                // Generate and save params file.
                generateParametersFile(info, tempParamsFilePath, tempImageFilePath, tempErrorLogFilePath);

                // Start up the process (hidden)
                var startInfo = new ProcessStartInfo
                {
                    FileName = executablePath,
                    Arguments = "\"" + tempParamsFilePath + "\"",
                    UseShellExecute = false,
                    RedirectStandardOutput = false,
                    RedirectStandardError = false,
                    WindowStyle = ProcessWindowStyle.Hidden,
                    CreateNoWindow = true
                };

                Trace.TraceInformation("Starte Prozess mit folgenden Infos:");
                Trace.TraceInformation("    Dateiname: '{0}'.", startInfo.FileName);
                Trace.TraceInformation("    Parameter: '{0}'.", startInfo.Arguments);
                Trace.TraceInformation("Inhalt von 'Temp Params File Path':");
                Trace.TraceInformation("---");
                Trace.TraceInformation(File.ReadAllText(tempParamsFilePath));
                Trace.TraceInformation("---");

                using (var process = new System.Diagnostics.Process())
                {
                    process.StartInfo = startInfo;
                    process.EnableRaisingEvents = true;
                    process.Start();

                    // A limit of zero or less waits without any bound.
                    if (info.ExternalProcessMaxWaitMilliseconds > 0)
                    {
                        // since the browser will be alive for SleepSeconds seconds, this needs special treatment.
                        var waitMs =
                            Math.Max(
                                info.ExternalProcessMaxWaitMilliseconds,
                                info.SleepSeconds * 1000);
                        
                        // The budget is the larger of the limit and the sleep time, plus the limit
                        // again when a sleep is set. With the defaults of 5000 ms and 3 s:
                        // max(5000, 3000) = 5000, then 5000 + 5000 = 10000 ms. With SleepSeconds
                        // at 0 it stays 5000.
                        if(info.SleepSeconds > 0) {
                            waitMs += info.ExternalProcessMaxWaitMilliseconds;
                        }

                        Trace.TraceInformation($"Warte maximal '{waitMs}' ms auf Prozess zum Fertig werden.");

                        // WaitForExit returns false when the budget runs out while the process is
                        // still alive.
                        var waitResult = process.WaitForExit(waitMs);

                        // error!??
                        if (!waitResult)
                        {
                            Trace.TraceError($"Externer Prozess '{executablePath}' konnte nicht innerhalb von '{info.ExternalProcessMaxWaitMilliseconds}' ms beendet werden.");

                            Trace.TraceWarning("Kille Prozess-Tree.");
                            killProcessTree(process);
                            
                            // A timeout is reported by a null path rather than by an exception, so
                            // callers must check the result.
                            ret.TemporaryImageFilePath = null;
                            
                            return ret;
                        }
                    }
                    else
                    {
                        process.WaitForExit();
                    }

                    var exitCode = process.ExitCode;

                    if (exitCode != 0)
                    {
                        var ex = new PrintingException(exitCode, $"Rückgabewert '{exitCode}' ist unerwartet/fehlerhaft.");

                        // The log is read here, before the finally block can delete it, so its
                        // text survives in the exception's Data under "Log".
                        if (File.Exists(tempErrorLogFilePath))
                        {
                            ex.Data["Log"] = File.ReadAllText(tempErrorLogFilePath);
                        }

                        throw ex;
                    }
                }

                ret.TemporaryImageFilePath = tempImageFilePath;

                return ret;
            }
            catch (Exception)
            {
                // Any failure, including the nonzero exit code above, removes the image file, then
                // the exception propagates unchanged.
                safeDeleteFile(tempImageFilePath);

                throw;
            }
            finally
            {
                // Runs on every exit path: success, timeout or exception. The image file is not
                // touched here.
                if (!info.KeepTemporarySerializedFiles)
                {
                    // delete params file and log file
                    safeDeleteFile(tempParamsFilePath);
                    safeDeleteFile(tempErrorLogFilePath);
                }
            }
        }

        /// <summary>
        /// Kills the given process together with all its child processes.
        /// Since printing processes are written in .NET and Chromium/Cef, sub-processes have to be
        /// killed separately.
        /// </summary>
        /// <param name="process">The process element itself.</param>
        private static void killProcessTree(Process process) {

            // Delegates to the ProcessUtilities extension, which walks child processes through WMI
            // before killing the parent.
            process.KillProcessTree();
        }

        /// <summary>
        /// Deletes only if the file is present and swallows IOException, so cleanup inside catch
        /// and finally does not replace the pending exception or result. Other exception types
        /// still propagate.
        /// </summary>
        private static void safeDeleteFile(string filePath)
        {
            if (File.Exists(filePath))
            {
                try
                {
                    File.Delete(filePath);
                }
                catch (IOException)
                {
                }
            }
        }

        /// <summary>
        /// Generates the parameters file.
        /// </summary>
        /// <param name="info">The information.</param>
        /// <param name="tempParamsFilePath">The temporary parameters file path.</param>
        /// <param name="tempImageFilePath">The temporary image file path.</param>
        /// <param name="tempErrorLogFilePath">The temporary error log file path.</param>
        private static void generateParametersFile(ImagePrintingInformation info, string tempParamsFilePath,
            string tempImageFilePath, string tempErrorLogFilePath)
        {
            // Keys come from ExchangeFileEntries and must be distinct, since Dictionary.Add throws
            // on a duplicate. String values go through EncodeMultiLine, so a null property is
            // written as JSON null.
            var sb = new Dictionary<string, object>();

            sb.AddIt(ExchangeFileEntries.Action, ExchangeFileEntries.ActionImage);
            sb.AddIt(ExchangeFileEntries.Url, info.Url);
            sb.AddIt(ExchangeFileEntries.Image, tempImageFilePath);
            sb.AddIt(ExchangeFileEntries.Media, info.MediaType);
            // The cast selects the float overload, so the mode is written as a number rather than
            // as a name.
            sb.AddIt(ExchangeFileEntries.PrintingMode, (float)info.PrintingMode);
            sb.AddIt(ExchangeFileEntries.BrowserWidthPixel, info.BrowserWidthPixel);
            sb.AddIt(ExchangeFileEntries.BrowserHeightPixel, info.BrowserHeightPixel);
            sb.AddIt(ExchangeFileEntries.SleepSeconds, info.SleepSeconds);
            sb.AddIt(ExchangeFileEntries.TempErrorLogFilePath, tempErrorLogFilePath);
            sb.AddIt(ExchangeFileEntries.LogFolderLocation, info.LogFolderLocation);
            sb.AddIt(ExchangeFileEntries.AlternativeBrowserSubprocessPath, info.AlternativeBrowserSubprocessPath);
            sb.AddIt(ExchangeFileEntries.CefHeadlessIgnoreExistingScreenshot, info.CefHeadlessIgnoreExistingScreenshot);
            // The folders become one string, so {"C:\a", "C:\b"} is written as "C:\a;C:\b". A null
            // array becomes an empty string.
            sb.AddIt(ExchangeFileEntries.AdditionalBinaryFolderPaths, info.AdditionalBinaryFolderPaths == null? String.Empty: string.Join(";", info.AdditionalBinaryFolderPaths));

            var serialized = JsonConvert.SerializeObject(sb, Formatting.Indented);

            Trace.TraceInformation("About to write params file to '" + tempParamsFilePath + "' with content:");
            Trace.TraceInformation("---------------");
            Trace.TraceInformation(serialized ?? "");
            Trace.TraceInformation("---------------");

            File.WriteAllText(tempParamsFilePath, serialized);
        }
    }
}
