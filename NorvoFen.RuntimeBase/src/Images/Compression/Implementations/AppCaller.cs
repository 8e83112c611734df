/*
 * Runs one command line through cmd in a given working directory, writes its output and error
 * lines to the log as they arrive, and returns the exit code. The callers pass arguments that
 * begin with /c, so cmd runs the command and then exits instead of staying open.
 */
using System;
using System.Diagnostics;
using NorvoFen.CommonInterfaces;

namespace NorvoFen.RuntimeBase.Images.Compression.Implementations
{
    internal static class AppCaller
    {
        public static int CallApp(
            string workingDirectory,
            string imageFileName,
            string[] parameters)
        {
            // Joining an empty array when parameters is null keeps this log line working.
            LogAndTraceHelper.LogInfo($"About to call app in working directory „{workingDirectory}“ for image file „{imageFileName}“ with parameters „{string.Join(" ", parameters ?? [])}“");

            // UseShellExecute must be false for the streams to be redirected. cmd looks for a bare
            // command name in the working directory before the search path, so passing the tools
            // folder here lets the tool names resolve.
            var startInfo = new ProcessStartInfo
            {
                FileName = "cmd",
                WorkingDirectory = workingDirectory,
                WindowStyle = ProcessWindowStyle.Hidden,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                CreateNoWindow = true,
                Arguments = parameters == null ? string.Empty : string.Join(" ", parameters),
                UseShellExecute = false
            };

            var proc = new Process();

            try
            {
                proc.StartInfo = startInfo;

                proc.EnableRaisingEvents = true;

                // A null Data marks the end of the stream and is ignored. Exceptions are caught
                // inside the handler because it runs on a thread pool thread, where an uncaught
                // one would end the process.
                proc.OutputDataReceived += (_, e) =>
                {
                    try
                    {
                        if (e.Data != null)
                        {
                            LogAndTraceHelper.LogInfo("[APPCALLER-INFO] " + e.Data);
                        }
                    }
                    catch (Exception ex)
                    {
                        LogAndTraceHelper.LogWarn("Error while reading StandardOutput: " + ex.Message);
                    }
                };
                proc.ErrorDataReceived += (_, e) =>
                {
                    try
                    {
                        if (e.Data != null)
                        {
                            LogAndTraceHelper.LogWarn("[APPCALLER-ERROR] " + e.Data);
                        }
                    }
                    catch (Exception ex)
                    {
                        LogAndTraceHelper.LogWarn("Error while reading StandardError: " + ex.Message);
                    }
                };

                proc.Start();

                // Asynchronous reading must start after Start, and it keeps both pipes drained so
                // the child cannot block on a full buffer.
                proc.BeginOutputReadLine();
                proc.BeginErrorReadLine();

                // The wait without a timeout also waits until the redirected output has been
                // delivered to the handlers, so the output lines are logged before the exit-code
                // line.
                proc.WaitForExit();
                proc.WaitForExit(3000);

                LogAndTraceHelper.LogInfo($"Exit code of „{proc.ExitCode}“ for call app in working directory „{workingDirectory}“ for image file „{imageFileName}“ with parameters „{string.Join(" ", parameters ?? [])}“");

                // This is the exit code of cmd, which passes on the code of the command it ran
                // with /c.
                return proc.ExitCode;
            }
            finally
            {
                proc?.Dispose();
            }
        }
    }
}
