/*
 * Runs the project converter as a separate process and turns its file-based answer into a
 * PerformConvertResultParameter. The input is serialized to a JSON temp file, and the process
 * starts with --input, --output and --skin arguments. Waiting is handed to ConverterProgressFile,
 * which gets the caller's progress callback. stdout and stderr are captured unless this is turned
 * off. After exit, the result file is deserialized and copied into the returned object. On a
 * non-zero exit code or any error text, an exception file next to the converter executable is also
 * collected. Any failure is rethrown with process details in Data.
 */
using NorvoFen.Upgrading.ClientLibrary.Converter.Information;
using NorvoFen.Upgrading.ClientLibrary.Converter.Shared;
using NorvoFen.Upgrading.ClientLibrary.Helper;
using ZetaShortPaths;

using System;
using System.Diagnostics;
using System.IO;
using System.Text;

using Newtonsoft.Json;

using Ralvenor.VoyagerLibrary.Logging;

using Formatting = Newtonsoft.Json.Formatting;

namespace NorvoFen.Upgrading.ClientLibrary.Converter.Invocation;

internal static class CoreConverterProcessCommunication
{
    /// <summary>
    /// Preconditions: EntryAssemblyFilePath must be non-null and must exist, and
    /// ConverterTargetVersionGuard.Validate must pass; all of these are checked before any temp
    /// file is written.
    /// </summary>
    public static PerformConvertResultParameter CheckPerformConvert(PerformConvertInputParameter info)
    {
        var result = new PerformConvertResultParameter();

        if (info.EntryAssemblyFilePath == null || !File.Exists(info.EntryAssemblyFilePath))
            throw new Exception($"Upgrader-Datei '{info.EntryAssemblyFilePath}' nicht vorhanden.");

        ConverterTargetVersionGuard.Validate(info.EntryAssemblyFilePath, info.MainVersion);

        var tempPath = Path.GetTempPath();
        // One tick stamp names every file of a run. For random = 12345 the files are
        // zpconverter-12345.errors.log, norvofen.upgrade.12345.input.serialized.json and
        // norvofen.upgrade.12345.output.serialized.json, all in the temp folder.
        var random = DateTime.Now.Ticks;
        var tempErrorLogFilePath = Path.Combine(tempPath, $"zpconverter-{random}.errors.log");
        var tempParamsFilePath = getTempFilePath(true, random);
        var tempResultFilePath = getTempFilePath(false, random);
        // v17: progress is delivered via a SEPARATE side-channel file in the
        // temp dir, derived from the input file path. Trailing '.progress.json'.
        var tempProgressFilePath = info.ProgressAction == null ? null : tempParamsFilePath + ".progress.json";
        // Built even when the path is null, which is the case when no ProgressAction was given.
        var progressFile = new ConverterProgressFile(tempProgressFilePath);
        // Created empty before start; after exit its trimmed content, if any, is appended to the
        // error text.
        File.WriteAllText(tempErrorLogFilePath, string.Empty);

        try
        {
            // Written inside the try, so a failure here still goes through the wrapping catch and
            // the finally cleanup.
            var rawParameterContents = generateParametersFile(info, tempParamsFilePath, tempErrorLogFilePath, tempProgressFilePath);

            var skinName = info.SkinName;

            if (string.IsNullOrEmpty(skinName))
                skinName = "light";

            // The skin value ends up inside a quoted argument, where a trailing backslash would
            // escape the closing quote under Windows argument parsing. For example, dark\ becomes
            // dark and a"b becomes ab.
            skinName = skinName.Replace("\"", string.Empty).TrimEnd('\\');

            // UseShellExecute must be false for the redirection flags to be allowed; output is
            // redirected only when capture is on.
            var processStartInfo = new ProcessStartInfo
            {
                FileName = info.EntryAssemblyFilePath,
                WorkingDirectory = Path.GetDirectoryName(info.EntryAssemblyFilePath),
                Arguments = $"--input=\"{tempParamsFilePath}\" --output=\"{tempResultFilePath}\" --skin=\"{skinName}\"",
                UseShellExecute = false,
                RedirectStandardOutput = !info.DoNotCaptureStdio,
                RedirectStandardError = !info.DoNotCaptureStdio,
                WindowStyle = ProcessWindowStyle.Hidden,
                CreateNoWindow = true
            };

            // Recorded before start, so the outer catch can put them into the exception Data even
            // if starting the process fails.
            result.ExternalProcessPath = processStartInfo.FileName;
            result.ExternalProcessArguments = processStartInfo.Arguments;
            result.ExternalProcessWorkingDirectory = processStartInfo.WorkingDirectory;

            traceAndLog(info, "Starte Prozess mit folgenden Infos:");
            traceAndLog(info, "    Dateiname: '" + processStartInfo.FileName + "'.");
            traceAndLog(info, "    Parameter: '" + processStartInfo.Arguments + "'.");
            traceAndLog(info, "    Working directory: '" + processStartInfo.WorkingDirectory + "'.");

            traceAndLog(info, "");
            traceAndLog(info, "-----------------------------------------");
            traceAndLog(info, "Starte Konverter-Prozess:");
            traceAndLog(info, "");
            traceAndLog(info, $"\"{processStartInfo.FileName}\" {processStartInfo.Arguments} ");
            traceAndLog(info, "-----------------------------------------");
            traceAndLog(info, "");

            using var process = new Process();
            process.StartInfo = processStartInfo;
            process.EnableRaisingEvents = !info.DoNotCaptureStdio;

            StringBuilder? outputBuilder = null;
            StringBuilder? errorBuilder = null;

            if (info.DoNotCaptureStdio)
            {
                traceAndLog(info, "Kein Capture von Standard-Output und Standard-Error.");
            }
            else
            {
                outputBuilder = new StringBuilder();
                errorBuilder = new StringBuilder();

                // A null Data marks the end of the stream. An exception while appending or logging
                // is caught and logged, so the read loop keeps running.
                process.OutputDataReceived += (_, e) =>
                {
                    try
                    {
                        if (e.Data != null)
                        {
                            outputBuilder?.AppendLine(e.Data);

                            traceAndLog(info, e.Data);
                        }
                    }
                    catch (Exception ex)
                    {
                        traceAndLog(info, "Error while reading StandardOutput: " + ex.Message);
                    }
                };

                process.ErrorDataReceived += (_, e) =>
                {
                    try
                    {
                        if (e.Data != null)
                        {
                            errorBuilder?.AppendLine(e.Data);

                            traceAndLog(info, e.Data);
                        }
                    }
                    catch (Exception ex)
                    {
                        traceAndLog(info, "Error while reading StandardError: " + ex.Message);
                    }
                };
            }

            process.Start();

            if (!info.DoNotCaptureStdio)
            {
                // Asynchronous reads must begin after Start. Reading both streams this way keeps
                // the child from blocking on a full pipe buffer.
                process.BeginOutputReadLine();
                process.BeginErrorReadLine();
            }

            progressFile.WaitForExit(process, info.ProgressAction);

            process.WaitForExit(3000); // extra time to close streams etc...

            // ExitCode throws InvalidOperationException if the process has not exited by now; the
            // outer catch wraps that like any other failure.
            var externalExitCode = process.ExitCode;

            var output = outputBuilder?.ToString().Trim() ?? string.Empty;
            var errorMessage = errorBuilder?.ToString().Trim() ?? string.Empty;

            result.ExternalProcessExitCode = externalExitCode;

            traceAndLog(info, $"Prozess beendet mit Exit-Code '{externalExitCode}'.");

            if (File.Exists(tempErrorLogFilePath))
            {
                var logText = File.ReadAllText(tempErrorLogFilePath).Trim();

                if (!string.IsNullOrWhiteSpace(logText))
                {
                    traceAndLog(info, logText);

                    // For stderr "A" and a log of "B" the text becomes "A", a blank line, then
                    // "B". With empty stderr, the Trim below leaves just "B".
                    errorMessage += Environment.NewLine + Environment.NewLine + logText;
                }

                errorMessage = errorMessage.Trim();
            }

            // A missing result file is a failure whatever the exit code. Data collects the
            // timings, output, error text and raw input for diagnosis.
            if (!File.Exists(tempResultFilePath))
            {
                throw new Exception($"Upgrader-Rückgabe-Datei '{tempResultFilePath}' wurde nicht gefunden.")
                {
                    Data =
                    {
                        { "External Process file path", processStartInfo.FileName },
                        { "External Process arguments", processStartInfo.Arguments },
                        { "External Process working directory", processStartInfo.WorkingDirectory },
                        { "External Process exit code", externalExitCode },
                        { "External Process output", output },
                        { "External Process error message", errorMessage },

                        { "External Process start time", process.StartTime },
                        { "External Process end time", process.ExitTime },
                        { "External Process total time", process.ExitTime - process.StartTime },

                        { "Expected file path", tempResultFilePath },
                        { "Raw input contents", rawParameterContents },
                        { "Output", output },
                        { "Raw error contents", errorMessage },
                        { "Exit code", externalExitCode },
                        { "File path", info.EntryAssemblyFilePath }
                    }
                };
            }

            // A file that exists but deserializes to null is treated the same way as a missing
            // one.
            var localResult = SerializationHelper.DeserializeFromFile<CoreProcessPerformConvertResultParameter>(tempResultFilePath);

            if (localResult == null)
            {
                throw new Exception($"Upgrader-Rückgabe-Datei '{tempResultFilePath}' konnte nicht deserialisiert werden.")
                {
                    Data =
                    {
                        { "External Process file path", processStartInfo.FileName },
                        { "External Process arguments", processStartInfo.Arguments },
                        { "External Process working directory", processStartInfo.WorkingDirectory },
                        { "External Process exit code", externalExitCode },
                        { "External Process output", output },
                        { "External Process error message", errorMessage },

                        { "External Process start time", process.StartTime },
                        { "External Process end time", process.ExitTime },
                        { "External Process total time", process.ExitTime - process.StartTime },

                        { "Expected file path", tempResultFilePath },
                        { "Raw input contents", rawParameterContents },

                        { "Output", output },
                        { "Raw error contents", errorMessage },
                        { "Exit code", externalExitCode },
                        { "File path", info.EntryAssemblyFilePath }
                    }
                };
            }

            traceAndLog(info, $"Ergebnis erfolgreich aus Datei '{tempResultFilePath}' ausgelesen:");
            traceAndLog(info, "---------------");
            traceAndLog(info, File.ReadAllText(tempResultFilePath) ?? "");
            traceAndLog(info, "---------------");

            // Copied before the success check, so failed runs still report the child's errors,
            // warnings and exceptions.
            fillResult(result, localResult);

            // Success needs both exit code 0 and empty combined error text, so any stderr output
            // or error-log text leads to the exception-file branch even with exit code 0.
            if (externalExitCode == 0 && string.IsNullOrWhiteSpace(errorMessage))
            {
                traceAndLog(info, "Projekt erfolgrech konvertiert.");

                if (File.Exists(tempErrorLogFilePath))
                {
                    var logText = File.ReadAllText(tempErrorLogFilePath).Trim();

                    if (!string.IsNullOrWhiteSpace(logText))
                    {
                        traceAndLog(info, logText);
                    }
                }
            }
            else
            {
                // The file sits next to the converter executable with its extension replaced; for
                // example, conv.exe gives conv.exception.serialized.
                var serializedExceptionFile = Path.ChangeExtension(info.EntryAssemblyFilePath, ".exception.serialized");

                if (File.Exists(serializedExceptionFile))
                {
                    try
                    {
                        try
                        {
                            var ex = SerializationHelper.DeserializeFromFile<Exception>(serializedExceptionFile);

                            if (ex != null)
                            {
                                localResult.Exceptions = add(localResult.Exceptions, ex);
                            }
                        }
                        catch (Exception exx)
                        {
                            var msgFileName = Path.ChangeExtension(info.EntryAssemblyFilePath, ".exception.msgtxt");
                            if (File.Exists(msgFileName))
                            {
                                var text = File.ReadAllText(msgFileName).Trim();

                                if (!string.IsNullOrEmpty(text))
                                {
                                    localResult.Exceptions = add(localResult.Exceptions, new Exception(text));
                                }
                            }

                            exx.Data["Exception serialized file path"] = serializedExceptionFile;
                            exx.Data["Exception serialized file content"] = File.ReadAllText(serializedExceptionFile);

                            localResult.Exceptions = add(localResult.Exceptions, exx);
                        }
                    }
                    finally
                    {
                        // Deleted whether or not parsing worked, so a later run cannot pick up
                        // this file again.
                        File.Delete(serializedExceptionFile);
                    }

                    // Replaces the list copied by fillResult with the extended one; when no
                    // exception file exists, the copied list stays as it is.
                    result.Exceptions = localResult.Exceptions;
                }
            }
        }
        catch (Exception ex)
        {
            // Only this failure path removes the error log. The rethrown exception keeps the
            // message, holds the original as inner exception, and adds the process details plus
            // the result as indented JSON.
            ZspSafeFileOperations.SafeDeleteFile(tempErrorLogFilePath);

            throw new Exception(ex.Message, ex)
            {
                Data =
                {
                    { "External Process file path", result.ExternalProcessPath },
                    { "External Process arguments", result.ExternalProcessArguments },
                    { "External Process working directory", result.ExternalProcessWorkingDirectory },
                    { "External Process exit code", result.ExternalProcessExitCode },
                    { "Result", JsonConvert.SerializeObject(result, Formatting.Indented) }
                }
            };
        }
        finally
        {
            // The progress file and its ".tmp" companion are always removed, with null passed when
            // there is no progress file. The params and result files stay only when
            // KeepTemporarySerializedFiles is set.
            ZspSafeFileOperations.SafeDeleteFile(tempProgressFilePath);
            ZspSafeFileOperations.SafeDeleteFile(tempProgressFilePath == null ? null : tempProgressFilePath + ".tmp");

            if (!info.KeepTemporarySerializedFiles)
            {
                if (File.Exists(tempParamsFilePath))
                    File.Delete(tempParamsFilePath);

                if (File.Exists(tempResultFilePath))
                    File.Delete(tempResultFilePath);
            }
        }

        // Reached only when no exception escaped the try.
        traceAndLog(info, "Gebe folgendes Ergebnis von CheckPerformConvert zurück:");
        traceAndLog(info, "---------------");
        traceAndLog(info, JsonConvert.SerializeObject(result) ?? "");
        traceAndLog(info, "---------------");

        return result;
    }

    /// <summary>
    /// Copies twelve fields from the child's result; the ExternalProcess* fields set earlier are
    /// left as they are.
    /// </summary>
    private static void fillResult(PerformConvertResultParameter result, CoreProcessPerformConvertResultParameter externalResult)
    {
        result.Exceptions = externalResult.Exceptions;
        result.TemporaryProjectOnErrorFolderPath = externalResult.TemporaryProjectOnErrorFolderPath;
        result.AdditionalFilesToSendDuringProjectReporting = externalResult.AdditionalFilesToSendDuringProjectReporting;
        result.WantBuild = externalResult.WantBuild;
        result.WantRebuild = externalResult.WantRebuild;
        result.Cancelled = externalResult.Cancelled;
        result.Errors = externalResult.Errors;
        result.IgnoredValidationExceptions = externalResult.IgnoredValidationExceptions;
        result.Warnings = externalResult.Warnings;
        result.Infos = externalResult.Infos;
        result.ProjectBasePath = externalResult.ProjectBasePath;
        result.OriginalSourceProjectBasePath = externalResult.OriginalSourceProjectBasePath;
    }

    /// <summary>
    /// Returns a new array and leaves the input as it is. A null input counts as empty, so null
    /// plus ex gives [ex].
    /// </summary>
    private static Exception[] add(Exception[]? exceptions, Exception exception)
    {
        var list = new System.Collections.Generic.List<Exception>();

        if (exceptions != null)
        {
            list.AddRange(exceptions);
        }

        list.Add(exception);

        return list.ToArray();
    }

    private static string getTempFilePath(bool isInput, long random)
    {
        var name = isInput ? "input" : "output";

        return Path.Combine(Path.GetTempPath(), $"norvofen.upgrade.{random}.{name}.serialized.json");
    }

    /// <summary>
    /// Maps the caller's input onto the child's parameter type and adds the temp error log path and
    /// the progress path. It expands macros in AlternativePackagingBaseFolderPath, then writes
    /// indented JSON and returns the raw text for later exception Data.
    /// </summary>
    private static string generateParametersFile(PerformConvertInputParameter info, string tempParamsFilePath, string tempErrorLogFilePath, string? tempProgressFilePath)
    {
        var rawContents = JsonConvert.SerializeObject(
            new CoreProcessPerformConvertInputParameter
            {
                LogFolderLocation = info.LogFolderLocation,
                TempErrorLogFilePath = tempErrorLogFilePath,
                ProgressFilePath = tempProgressFilePath,
                AlternativePackagingBaseFolderPath = Ralvenor.VoyagerLibrary.Logging.LogCentral.ExpandFilePathMacros(info.AlternativePackagingBaseFolderPath),
                WebProjectFileOrFolderPath = info.WebProjectFileOrFolderPath,
                DestinationProjectBaseFolderPath = info.DestinationProjectBaseFolderPath,
                SkinName = info.SkinName,
                ShowUI = info.ShowUI,
                Validate = info.Validate,
                DisableCheckForAllowedLayout = info.DisableCheckForAllowedLayout,
                UseTemplateAsLayoutIfNoLayout = info.UseTemplateAsLayoutIfNoLayout,
                CheckRenameLocalWidgetReferences = info.CheckRenameLocalWidgetReferences,
                NoCreateOrDeleteVariantIfNotPresent = info.NoCreateOrDeleteVariantIfNotPresent,
                ForceStartBackup = info.ForceStartBackup,
                ForceRealWebProjectBaseFolder = info.ForceRealWebProjectBaseFolder,
                DoNotCaptureStdio = info.DoNotCaptureStdio,
                RootInstallationFolderPath = info.RootInstallationFolderPath,
                KeepTemporarySerializedFiles = info.KeepTemporarySerializedFiles,
                KeepTemporaryProjectOnError = info.KeepTemporaryProjectOnError,
                IgnoreValidationErrors = info.IgnoreValidationErrors,
                Force = info.Force,
                EntryAssemblyFilePath = info.EntryAssemblyFilePath,
                NoMoveBeforeAndAfterConverting = info.NoMoveBeforeAndAfterConverting,
                RebuildAtTheEnd = info.RebuildAtTheEnd,
                MainVersion = info.MainVersion,
                IsMajorVersionUpgrade = info.IsMajorVersionUpgrade,
                NeedLegacyConverter = info.NeedLegacyConverter,
                MajorUpgradeFromVersion = info.MajorUpgradeFromVersion,
                ParentProcessID = info.ParentProcessID,
                ParentWindowHandle = info.ParentWindowHandle
            }, Formatting.Indented);

        traceAndLog(info, $"About to write params file to '{tempParamsFilePath}' with content:");
        traceAndLog(info, "---------------");
        traceAndLog(info, rawContents ?? "");
        traceAndLog(info, "---------------");

        File.WriteAllText(tempParamsFilePath, rawContents);

        return rawContents;
    }

    /// <summary>
    /// Unlike the version checker's helper, this writes only to Trace and the optional LogAction,
    /// not to LogCentral.
    /// </summary>
    private static void traceAndLog(PerformConvertInputParameter info, string text)
    {
        Trace.TraceInformation(text);

        info.LogAction?.Invoke(text);
    }
}
