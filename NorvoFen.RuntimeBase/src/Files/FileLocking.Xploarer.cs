/*
 * Wraps a list of processes and builds a comma-separated text naming each one by its main module
 * path, falling back to the process name when that path cannot be read.
 */
#nullable enable
using System.Diagnostics;

namespace NorvoFen.RuntimeBase.Files;

// ReSharper disable once InconsistentNaming
public sealed class WhoIsLockingResult
{
    public List<Process> Processes { get; }

    internal WhoIsLockingResult(List<Process> processes)
    {
        Processes = processes;
    }

    public string Message
    {
        get
        {
            // A null or empty list yields an empty message.
            if (Processes is not { Count: > 0 }) return string.Empty;

            var sb = new System.Text.StringBuilder();

            foreach (var proc in Processes)
            {
                // The separator depends on the buffer length, so an empty first name adds no
                // leading comma.
                if (sb.Length > 0) sb.Append(", ");
                string filename;
                try
                {
                    filename = proc.MainModule?.FileName ?? string.Empty;
                }
                catch (Exception)
                {
                    // Reading MainModule can throw, for instance for an exited or inaccessible
                    // process, so the short process name is used instead.
                    filename = proc.ProcessName;
                }
                sb.Append(filename);

            }

            return sb.ToString();
        }
    }
}
