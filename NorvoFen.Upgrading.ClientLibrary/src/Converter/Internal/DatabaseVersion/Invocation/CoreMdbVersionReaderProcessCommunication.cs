/*
 * Reads an Access database's version by running an external reader executable in a separate
 * process and exchanging data through temporary files. CheckPerformReadVersion derives five file
 * paths from one tick-based suffix and has generateParametersFile write the input as JSON. It
 * starts the reader with that file's path as its only argument and optionally captures its output.
 * It then reads the result JSON back into a CoreMdbVersionReaderResultParameter. Failures surface
 * as exceptions whose Data holds paths, raw input, output, error text and exit code, and
 * traceAndLog sends each message to Trace and to the caller's optional LogAction.
 */
using Newtonsoft.Json;
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using Ralvenor.VoyagerLibrary.Logging;
using NorvoFen.Upgrading.ClientLibrary.Helper;
using NorvoFen.Upgrading.MdbOutOfProcessVersionReader.Shared;
using ZetaShortPaths;

namespace NorvoFen.Upgrading.ClientLibrary.Converter.Internal.DatabaseVersion.Invocation;

internal static class CoreMdbVersionReaderProcessCommunication
{
    #region Public methods

    /// <summary>
    /// A missing ExternalUpgradeFilePath, or one that doesn't exist, throws before any temporary
    /// file is touched. Later, a missing or undeserializable result file always throws. A failed
    /// run throws only if its exception JSON deserializes, or fails to deserialize while a message
    /// file exists; otherwise the filled result is returned even with a nonzero exit code.
    /// </summary>
    public static CoreMdbVersionReaderResultParameter CheckPerformReadVersion(CoreMdbVersionReaderInputParameter info)
    {
        var result = new CoreMdbVersionReaderResultParameter();

        if(info.ExternalUpgradeFilePath is null)
            throw new Exception("Upgrader-MDB-Reader-Datei wurde nicht angegeben.");

        if(!File.Exists(info.ExternalUpgradeFilePath))
            throw new Exception($"Upgrader-MDB-Reader-Datei '{info.ExternalUpgradeFilePath}' ist nicht vorhanden.");

        var tempBasePath = Path.GetTempPath();
        // All five files share this suffix, so one run's files belong together, for example
        // zpmdbverreader-<ticks>.result.json and zpmdbverreader-<ticks>.errors.log.
        var tempPostfix = DateTime.Now.Ticks;

        string tempParamsFilePath = Path.Combine(tempBasePath, $"zpmdbverreader-{tempPostfix}.parameters.json");
        string tempResultFilePath = Path.Combine(tempBasePath, $"zpmdbverreader-{tempPostfix}.result.json");

        string tempErrorExceptionFilePath = Path.Combine(tempBasePath, $"zpmdbverreader-{tempPostfix}.error.exception.json");
        string tempErrorMessageFilePath = Path.Combine(tempBasePath, $"zpmdbverreader-{tempPostfix}.error.message.txt");
        string tempErrorLogFilePath = Path.Combine(tempBasePath, $"zpmdbverreader-{tempPostfix}.errors.log");

        // Leftover files with the same names are removed so that stale result or error files can't
        // be read back as this run's output.
        if(File.Exists(tempParamsFilePath))
            File.Delete(tempParamsFilePath);

        if(File.Exists(tempResultFilePath))
            File.Delete(tempResultFilePath);

        if(File.Exists(tempErrorExceptionFilePath))
            File.Delete(tempErrorExceptionFilePath);

        if(File.Exists(tempErrorMessageFilePath))
            File.Delete(tempErrorMessageFilePath);

        if(File.Exists(tempErrorLogFilePath))
            File.Delete(tempErrorLogFilePath);

        // The error log starts out existing and empty, so any text found in it after the process
        // exits was written during this run.
        File.WriteAllText(tempErrorLogFilePath, string.Empty);

        try
        {
            // The serialized JSON is kept so that later exceptions can attach it under "Raw input
            // contents".
            string serializedInputParameter = generateParametersFile(info, tempParamsFilePath, tempResultFilePath, tempErrorExceptionFilePath, tempErrorMessageFilePath, tempErrorLogFilePath);

            // The parameters path is quoted so that a temp folder containing spaces still arrives
            // as one argument. Redirection follows DoNotCaptureStdio, and it must match the
            // BeginOutputReadLine/BeginErrorReadLine calls below, which work only on redirected
            // streams.
            var startInfo = new ProcessStartInfo
            {
                FileName = info.ExternalUpgradeFilePath,
                WorkingDirectory = Path.GetDirectoryName(info.ExternalUpgradeFilePath),
                Arguments = $"\"{tempParamsFilePath}\"",
                UseShellExecute = false,

                RedirectStandardOutput = !info.DoNotCaptureStdio,
                RedirectStandardError = !info.DoNotCaptureStdio,
                WindowStyle = ProcessWindowStyle.Hidden,
                CreateNoWindow = true
            };

            traceAndLog(info, $"Starte Prozess mit folgenden Infos:");
            traceAndLog(info, $"    Dateiname: '{startInfo.FileName}'.");
            traceAndLog(info, $"    Parameter: '{startInfo.Arguments}'.");

            using(var process = new Process())
            {
                process.StartInfo = startInfo;
                process.EnableRaisingEvents = true;

                StringBuilder outputBuilder = null;
                StringBuilder errorBuilder = null;

                if(info.DoNotCaptureStdio)
                {
                    traceAndLog(info, $"Kein Capture von Standard-Output und -Error.");
                }
                else
                {
                    outputBuilder = new StringBuilder();
                    errorBuilder = new StringBuilder();

                    // These handlers run on other threads while the process is alive. A null Data
                    // marks the end of the stream and is skipped, and exceptions are logged so
                    // they don't escape the handler.
                    process.OutputDataReceived += (_, e) =>
                    {
                        try
                        {
                            if(e.Data != null)
                            {
                                outputBuilder?.AppendLine(e.Data);
                                traceAndLog(info, e.Data);
                            }
                        }
                        catch(Exception ex)
                        {
                            traceAndLog(info, $"Error while reading StandardOutput: {ex.Message}");
                        }
                    };

                    process.ErrorDataReceived += (_, e) =>
                    {
                        try
                        {
                            if(e.Data != null)
                            {
                                errorBuilder?.AppendLine(e.Data);
                                traceAndLog(info, e.Data);
                            }
                        }
                        catch(Exception ex)
                        {
                            traceAndLog(info, $"Error while reading StandardError: {ex.Message}");
                        }
                    };
                }

                // Asynchronous reading can only begin after Start. Reading both streams this way
                // keeps the child from blocking on a full pipe buffer.
                process.Start();

                if(!info.DoNotCaptureStdio)
                {
                    process.BeginOutputReadLine();
                    process.BeginErrorReadLine();
                }

                // The parameterless wait blocks until the process ends and, with asynchronous
                // redirected streams, until their end has been read. The timed call that follows
                // returns once the process has exited.
                process.WaitForExit();

                process.WaitForExit(3000);

                // ExitCode is read only after the process has exited, which the waits above
                // ensure.
                int exitCode = process.ExitCode;

                // The builders are null when capture is off, so both texts fall back to empty
                // strings.
                string standardOutput = outputBuilder?.ToString().Trim() ?? string.Empty;

                string errorOutput = errorBuilder?.ToString().Trim() ?? string.Empty;

                // Any text the reader put in the error log is appended to errorOutput after a
                // blank line. That alone makes the run count as failed at the success check below,
                // even with exit code 0.
                if(File.Exists(tempErrorLogFilePath))
                {
                    var totalErrorLog = File.ReadAllText(tempErrorLogFilePath).Trim();

                    if(!string.IsNullOrWhiteSpace(totalErrorLog))
                    {
                        traceAndLog(info, totalErrorLog);

                        errorOutput += Environment.NewLine + Environment.NewLine + totalErrorLog;
                    }

                    errorOutput = errorOutput.Trim();
                }

                // Without a result file nothing can be returned; the exception carries the input,
                // output, error text and exit code for diagnosis.
                if(!File.Exists(tempResultFilePath))
                {
                    var fileNotExistsEx = new Exception($"Upgrader-Rückgabe-Datei '{tempResultFilePath}' wurde nicht gefunden.")
                    {
                        Data =
                        {
                            ["Expected file path"] = tempResultFilePath,
                            ["Raw input contents"] = serializedInputParameter,
                            ["Output"] = standardOutput,
                            ["Raw error contents"] = errorOutput,
                            ["Exit code"] = exitCode,
                            ["File path"] = info.ExternalUpgradeFilePath
                        }
                    };

                    throw fileNotExistsEx;
                }

                // If the helper yields null, the run is treated like one with no result file, and
                // the same diagnostic data is attached.
                var externalResult = SerializationHelper.DeserializeFromFile<CoreMdbOutOfProcessVersionReaderResultParameter>(tempResultFilePath);

                if(externalResult == null)
                {
                    var resultDeserEx = new Exception($"Upgrader-Rückgabe-Datei '{tempResultFilePath}' konnte nicht deserialisiert werden.")
                    {
                        Data =
                        {
                            ["Expected file path"] = tempResultFilePath,
                            ["Raw input contents"] = serializedInputParameter,
                            ["Output"] = standardOutput,
                            ["Raw error contents"] = errorOutput,
                            ["Exit code"] = exitCode,
                            ["File path"] = info.ExternalUpgradeFilePath
                        }
                    };

                    throw resultDeserEx;
                }

                traceAndLog(info, $"Ergebnis erfolgreich aus Datei '{tempResultFilePath}' ausgelesen:");
                traceAndLog(info, "---------------");
                // The result file is read a second time here only to log its raw content.
                traceAndLog(info, File.ReadAllText(tempResultFilePath) ?? "");
                traceAndLog(info, "---------------");

                // The version fields are copied before the success check. So they are returned
                // even when the run reports errors but leaves no usable exception file.
                fillResult(result, externalResult);

                // Success needs both exit code 0 and empty error output, where error output also
                // includes the error log's content.
                if(exitCode == 0 && string.IsNullOrWhiteSpace(errorOutput))
                {
                    traceAndLog(info, "MDB-Version erfolgrech ermittelt.");

                    if(File.Exists(tempErrorLogFilePath))
                    {
                        var totalErrorLog = File.ReadAllText(tempErrorLogFilePath).Trim();

                        if(!string.IsNullOrWhiteSpace(totalErrorLog))
                            traceAndLog(info, totalErrorLog);
                    }
                }
                else
                {
                    // On failure, the reader's exception JSON is tried first. If that JSON can't
                    // be turned back into an Exception, the plain-text message file is used
                    // instead. If neither yields anything, nothing is thrown and the result is
                    // returned.
                    if(File.Exists(tempErrorExceptionFilePath))
                    {
                        var exceptionInfo = File.ReadAllText(tempErrorExceptionFilePath);
                        traceAndLog(info, exceptionInfo);
                        Exception externalEx = null;

                        try
                        {
                            externalEx = JsonConvert.DeserializeObject<Exception>(exceptionInfo);
                        }
                        catch(Exception ex)
                        {
                            // The deserialization error is wrapped and thrown only when the
                            // message file exists; otherwise it is swallowed and externalEx stays
                            // null.
                            if(File.Exists(tempErrorMessageFilePath))
                            {
                                var errorInfo = File.ReadAllText(tempErrorMessageFilePath);
                                traceAndLog(info, errorInfo);

                                var errEx = new Exception(errorInfo, ex)
                                {
                                    Data =
                                    {
                                        ["Expected file path"] = tempResultFilePath,
                                        ["Exception JSON"] = exceptionInfo,
                                        ["Raw input contents"] = serializedInputParameter,
                                        ["Raw result contents"] = File.Exists(tempResultFilePath) ? File.ReadAllText(tempResultFilePath) : null,
                                        ["Output"] = standardOutput,
                                        ["Raw error contents"] = errorOutput,
                                        ["Exit code"] = exitCode,
                                        ["File path"] = info.ExternalUpgradeFilePath
                                    }
                                };

                                throw errEx;
                            }
                        }

                        if(externalEx != null)
                        {
                            // The reader's exception becomes the inner exception, and its Message
                            // is reused for the outer one so callers see the external text
                            // directly.
                            var errResultEx = new Exception(externalEx.Message, externalEx)
                            {
                                Data =
                                {
                                    ["Expected file path"] = tempResultFilePath,
                                    ["Exception JSON"] = exceptionInfo,
                                    ["Raw input contents"] = serializedInputParameter,
                                    ["Raw result contents"] = File.Exists(tempResultFilePath) ? File.ReadAllText(tempResultFilePath) : null,
                                    ["Output"] = standardOutput,
                                    ["Raw error contents"] = errorOutput,
                                    ["Exit code"] = exitCode,
                                    ["File path"] = info.ExternalUpgradeFilePath
                                }
                            };

                            throw errResultEx;
                        }
                    }
                }
            }
        }
        catch(Exception)
        {
            //cleanup error files...
            ZspSafeFileOperations.SafeDeleteFile(tempErrorExceptionFilePath);
            // Together with the call above, this removes all three error files, but only when an
            // exception leaves the method. On success they stay in the temp folder.
            ZspSafeFileOperations.SafeDeleteFile(tempErrorMessageFilePath);
            ZspSafeFileOperations.SafeDeleteFile(tempErrorLogFilePath);

            throw;
        }
        finally
        {
            // KeepTemporarySerializedFiles keeps the parameters and result JSON on disk. Otherwise
            // both are deleted whether the call returned or threw.
            if(!info.KeepTemporarySerializedFiles)
            {
                //cleanup...
                ZspSafeFileOperations.SafeDeleteFile(tempParamsFilePath);
                ZspSafeFileOperations.SafeDeleteFile(tempResultFilePath);
            }
        }

        return result;
    }

    #endregion Public methods

    #region Private methods

    /// <summary>
    /// Only DatabaseVersion and ProgramVersion are carried over from the reader's result.
    /// </summary>
    private static void fillResult(CoreMdbVersionReaderResultParameter result, CoreMdbOutOfProcessVersionReaderResultParameter externalResult)
    {
        result.DatabaseVersion = externalResult.DatabaseVersion;
        result.ProgramVersion = externalResult.ProgramVersion;
    }

    /// <summary>
    /// Combines the caller's settings with the result, exception, message and log paths so the
    /// external process knows where to write. It writes the indented JSON to tempParamsFilePath and
    /// returns that same text.
    /// </summary>
    private static string generateParametersFile(
        CoreMdbVersionReaderInputParameter info,
        string tempParamsFilePath,
        string tempResultFilePath,
        string tempErrorExceptionFilePath,
        string tempErrorMessageFilePath,
        string tempErrorLogFilePath)
    {
        var inputParameter = new CoreMdbOutOfProcessVersionReaderInputParameter()
        {
            LogFolderLocation = info.LogFolderLocation,
            TempErrorExceptionFilePath = tempErrorExceptionFilePath,
            TempErrorMessageFilePath = tempErrorMessageFilePath,
            TempErrorLogFilePath = tempErrorLogFilePath,
            TempResultFilePath = tempResultFilePath,
            MdbFilePath = info.MdbFilePath,
            DoNotCaptureStdio = info.DoNotCaptureStdio,
            ExternalUpgradeFilePath = info.ExternalUpgradeFilePath
        };

        string rawJsonInput = JsonConvert.SerializeObject(inputParameter, Newtonsoft.Json.Formatting.Indented);

        traceAndLog(info, $"About to write params file to '{tempParamsFilePath}' with content:");
        traceAndLog(info, "---------------");
        traceAndLog(info, rawJsonInput ?? "");
        traceAndLog(info, "---------------");

        File.WriteAllText(tempParamsFilePath, rawJsonInput);

        return rawJsonInput;
    }

    /// <summary>
    /// Every message goes to Trace; LogAction is optional and is skipped when null.
    /// </summary>
    private static void traceAndLog(CoreMdbVersionReaderInputParameter info, string text)
    {
        Trace.TraceInformation(text);

        info.LogAction?.Invoke(text);
    }

    #endregion Private methods
}
