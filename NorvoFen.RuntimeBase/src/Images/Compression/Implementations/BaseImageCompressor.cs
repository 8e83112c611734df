/*
 * Runs an external command-line tool as a hidden process without the shell, drains its output
 * streams, logs standard output, then waits for it to exit. Nothing about the tool's success is
 * returned, so callers judge the outcome by whether the expected output file exists.
 */
using System.Diagnostics;
using ZetaLongPaths;
using Ralvenor.VoyagerLibrary.Logging;

namespace NorvoFen.RuntimeBase.Images.Compression.Implementations
{
    public abstract class BaseImageCompressor
    {
        protected static void CallApp(string externalCompressionToolFilePath, string externalCompressionToolFolderPath, string imageFileName, string[] parameters)
        {
            var startInfo = new ProcessStartInfo
            {
                FileName = externalCompressionToolFilePath,
                WorkingDirectory = externalCompressionToolFolderPath,
                WindowStyle = ProcessWindowStyle.Hidden,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                CreateNoWindow = true,

                Arguments = parameters == null ? string.Empty : string.Join(" ", parameters),

                UseShellExecute = false
            };

            using (var exeProcess = new Process { StartInfo = startInfo })
            {
                exeProcess.EnableRaisingEvents = true;
                exeProcess.Start();
                // Standard error is read asynchronously while standard output is read to its end,
                // so a tool that fills one pipe cannot stall while the other is being read.
                var errorTask = exeProcess.StandardError.ReadToEndAsync();
                var output = exeProcess.StandardOutput.ReadToEnd();
                // ReSharper disable once UnusedVariable
                var error = errorTask.Result;
                LogCentral.Current.LogInfo( output ); 
                // Both streams have been read to their end before this call, so waiting for exit
                // cannot block on a full pipe.
                exeProcess.WaitForExit();
            }
            return;
        }
    }
}
