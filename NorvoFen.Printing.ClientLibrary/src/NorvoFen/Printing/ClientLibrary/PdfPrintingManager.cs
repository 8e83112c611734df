/*
 * Runs an external PDF printing executable for a set of URLs and hands back the path of the PDF it
 * produced. ExecutePrintSynchronously creates temporary file paths that share one tick-based
 * prefix, and generateParametersFile serializes the settings and those paths to JSON for the child
 * process. The child is started with the JSON file path as its only argument, and the caller
 * blocks until it exits. Success is judged from the exit code, standard error and the error files
 * the child may write, and a failure becomes an exception. Every progress message goes through
 * traceAndLog.
 */
namespace NorvoFen.Printing.ClientLibrary;
using Newtonsoft.Json;
using System;
using System.Diagnostics;
using System.IO;
using NorvoFen.Printing.MainConsole.Shared;

public static class PdfPrintingManager
{
    /// <summary>
    /// Blocks until the child exits. On success it returns the PDF path and leaves that file for
    /// the caller to delete; on failure it throws with diagnostic entries in Exception.Data.
    /// </summary>
    public static PdfPrintingResult ExecutePrintSynchronously(PdfPrintingInformation info)
    {
        PdfPrintingResult printingResult = new PdfPrintingResult();
        // The check runs before any temporary file exists, so a missing executable leaves nothing
        // behind.
        string executableFilePath = Path.Combine(info.ExecutableFolderPath, "zpprint.exe");
        if (!File.Exists(executableFilePath))
        {
            throw new Exception("Printing executable not found.") { Data = { ["For"] = "PDF printing", ["File path"] = executableFilePath } };
        }

        string tempFolderPath = Path.GetTempPath();
        // The shared tick value ties the four files of one run together; for example, ticks 12345
        // gives zpprint-12345.parameters.json, zpprint-12345.pdf and so on in the temp folder.
        long ticks = DateTime.Now.Ticks;
        string tempParamsFilePath = Path.Combine(tempFolderPath, $"zpprint-{ticks}.parameters.json");
        string tempPdfFilePath = Path.Combine(tempFolderPath, $"zpprint-{ticks}.pdf");
        string tempErrorExceptionFilePath = Path.Combine(tempFolderPath, $"zpprint-{ticks}.error.exception.json");
        string tempErrorLogFilePath = Path.Combine(tempFolderPath, $"zpprint-{ticks}.errors.log");

        // Removes leftovers with the same names so an earlier run's PDF or error files cannot be
        // read as this run's result.
        if (File.Exists(tempParamsFilePath))
        {
            File.Delete(tempParamsFilePath);
        }
        if (File.Exists(tempPdfFilePath))
        {
            File.Delete(tempPdfFilePath);
        }
        if (File.Exists(tempErrorExceptionFilePath))
        {
            File.Delete(tempErrorExceptionFilePath);
        }
        if (File.Exists(tempErrorLogFilePath))
        {
            File.Delete(tempErrorLogFilePath);
        }
        // Creates the error log empty, so it already exists before the child starts.
        File.WriteAllText(tempErrorLogFilePath, string.Empty);
        try
        {
            string serializedParams = generateParametersFile(info, tempParamsFilePath, tempPdfFilePath, tempErrorExceptionFilePath, tempErrorLogFilePath);

            ProcessStartInfo processInfo = new ProcessStartInfo()
            {
                FileName = executableFilePath,
                WorkingDirectory = Path.GetDirectoryName(executableFilePath),
                Arguments = $"\"{tempParamsFilePath}\"",
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                WindowStyle = ProcessWindowStyle.Hidden,
                CreateNoWindow = true,
            };
            traceAndLog(info, $"Starte Prozess mit folgenden Infos:");
            traceAndLog(info, $"    Dateiname: '{processInfo.FileName}'.");
            traceAndLog(info, $"    Parameter: '{processInfo.Arguments}'.");

            using (Process process = new Process())
            {
                process.StartInfo = processInfo;
                process.EnableRaisingEvents = true;
                process.Start();

                // Standard error is read in the background while standard output is read to its end,
                // so neither pipe can fill up and stall the child. ExternalProcessMaxWaitMilliseconds is
                // never applied here.
                var errorReadTask = process.StandardError.ReadToEndAsync();
                string output = process.StandardOutput.ReadToEnd();
                // Blocks until standard error reaches its end, which happens once the child closes
                // the pipe.
                string error = errorReadTask.Result;
                traceAndLog(info, output);
                traceAndLog(info, error);
                // Both streams are already at their end here, so this wait only collects the exit
                // status that ExitCode needs.
                process.WaitForExit();
                int exitCode = process.ExitCode;

                // Both conditions must hold: exit code 0 with text on standard error still takes
                // the failure branch.
                if (exitCode == 0
                    && string.IsNullOrWhiteSpace(error))
                {
                    traceAndLog(info, "PDF printing finished successfully.");
                    if (File.Exists(tempErrorLogFilePath))
                    {
                        string errorLog = File.ReadAllText(tempErrorLogFilePath).Trim();
                        if (!string.IsNullOrWhiteSpace(errorLog))
                        {
                            traceAndLog(info, errorLog);
                        }
                    }
                }
                else
                {
                    // When the log file exists, its trimmed text is appended after a blank line
                    // and the combined message is trimmed.
                    if (File.Exists(tempErrorLogFilePath))
                    {
                        string? errorLog = File.ReadAllText(tempErrorLogFilePath).Trim();
                        if (!string.IsNullOrWhiteSpace(errorLog))
                        {
                            error += Environment.NewLine + Environment.NewLine + errorLog;
                        }

                        error = error.Trim();
                    }

                    traceAndLog(info, error);
                    if (File.Exists(tempErrorExceptionFilePath))
                    {
                        // Rebuilds the exception the child serialized. The new outer exception
                        // copies its message and carries it as InnerException, with the parameter
                        // JSON, exit code and output attached.
                        Exception? e = JsonConvert.DeserializeObject<Exception>(File.ReadAllText(tempErrorExceptionFilePath));
                        if (e != null)
                        {
                            throw new Exception(e.Message, e) { Data = { ["Input file contents"] = serializedParams, ["Exit code"] = exitCode, ["Output"] = output, ["Error log"] = error, ["For"] = "PDF printing", ["File path"] = executableFilePath } };
                        }
                    }

                    // Used when neither standard error nor the error log gave text; exit code 3,
                    // for example, yields a message ending in "Rückgabewert 3.".
                    if (string.IsNullOrWhiteSpace(error))
                    {
                        error = $"Unbekannter Fehler. Rückgabewert {exitCode}.";
                    }

                    throw new Exception(error) { Data = { ["Input file contents"] = serializedParams, ["Exit code"] = exitCode, ["Output"] = output, ["Error log"] = error, ["For"] = "PDF printing", ["File path"] = executableFilePath } };
                }

                // Reached only on success, because every failure path above throws.
                printingResult.TemporaryPdfFilePath = tempPdfFilePath;
            }
        }
        catch (Exception)
        {
            // Runs for every exception in the try block, including the ones thrown above, and
            // rethrows with the original stack trace.
            safeDeleteFile(tempPdfFilePath);
            safeDeleteFile(tempErrorExceptionFilePath);
            safeDeleteFile(tempErrorLogFilePath);
            throw;
        }
        finally
        {
            // Runs on both success and failure, so the parameters file is removed unless
            // KeepTemporarySerializedFiles is set.
            if (!info.KeepTemporarySerializedFiles)
            {
                safeDeleteFile(tempParamsFilePath);
            }
        }

        return printingResult;
    }

    /// <summary>
    /// Swallows only IOException. Other exceptions, such as UnauthorizedAccessException, still
    /// propagate and can replace an exception that is being rethrown.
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
                // ignore
            }
        }
    }

    /// <summary>
    /// ShellExecuteResult is not assigned and keeps its default of false. The JSON text is returned
    /// so failures can attach it to Exception.Data.
    /// </summary>
    private static string generateParametersFile(PdfPrintingInformation info, string tempParamsFilePath, string tempPdfFilePath, string tempErrorExceptionFilePath, string tempErrorLogFilePath)
    {
        CorePdfGeneratorInformation corePdfGeneratorInformation = new CorePdfGeneratorInformation()
        {
            Urls = info.Urls,
            DestinationPdfFilePath = tempPdfFilePath,
            MediaType = info.MediaType,
            HeaderTitle = info.HeaderTitle,
            PrintFooterPageNumbers = info.PrintFooterPageNumbers,
            LogFolderLocation = info.LogFolderLocation,

            MarginTop = info.MarginTop,
            MarginBottom = info.MarginBottom,
            MarginLeft = info.MarginLeft,
            MarginRight = info.MarginRight,

            TempErrorExceptionFilePath = tempErrorExceptionFilePath,
            TempErrorLogFilePath = tempErrorLogFilePath,
            OverrideBrowserWidth = info.OverrideBrowserWidth,
        };

        string serializedParams = JsonConvert.SerializeObject(corePdfGeneratorInformation, Newtonsoft.Json.Formatting.Indented);
        traceAndLog(info, $"About to write params file to '{tempParamsFilePath}' with content:");
        traceAndLog(info, "---------------");
        traceAndLog(info, $"{serializedParams}");
        traceAndLog(info, "---------------");
        File.WriteAllText(tempParamsFilePath, serializedParams);
        return serializedParams;
    }

    /// <summary>
    /// Always writes to Trace, and also calls LogAction when it is set.
    /// </summary>
    private static void traceAndLog(PdfPrintingInformation info, string text)
    {
        Trace.TraceInformation(text);
        info.LogAction?.Invoke(text);
    }
}
