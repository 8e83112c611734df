#nullable enable
using System.Diagnostics;
using System.IO;

namespace NorvoFen.RuntimeBase.Files;

/// <summary>
/// Tells whether a file is locked and which processes hold it open (the result type is in FileLocking.Xploarer.cs).
/// </summary>
public static class FileLockHelper
{
    /// <summary>
    /// True when the file exists and cannot be opened for exclusive reading and writing.
    /// </summary>
    public static bool IsFileLocked(string filePath)
    {
        if (!File.Exists(filePath)) return false;
        try
        {
            using (new FileStream(filePath, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
            {
                return false;
            }
        }
        catch (IOException)
        {
            return true;
        }
        catch (UnauthorizedAccessException)
        {
            return true;
        }
    }

    /// <summary>
    /// The processes that hold the file open, found through each process's open file handles (/proc/PID/fd).
    /// Where the system offers no such list, the result is empty. With ignoreErrors, a failure also gives an
    /// empty result instead of an exception.
    /// </summary>
    public static WhoIsLockingResult WhoIsLocking(string filePath, bool ignoreErrors)
    {
        var processes = new List<Process>();
        try
        {
            var fullPath = Path.GetFullPath(filePath);
            if (Directory.Exists("/proc"))
            {
                foreach (var process in Process.GetProcesses())
                {
                    if (holdsFile(process.Id, fullPath)) processes.Add(process);
                }
            }
        }
        catch (Exception) when (ignoreErrors)
        {
        }

        return new WhoIsLockingResult(processes);
    }

    private static bool holdsFile(int processId, string fullPath)
    {
        try
        {
            foreach (var handle in Directory.GetFiles($"/proc/{processId}/fd"))
            {
                if (string.Equals(readLink(handle), fullPath, StringComparison.Ordinal)) return true;
            }
        }
        catch (Exception)
        {
            // Processes of other users cannot be looked into.
        }

        return false;
    }

    private static string? readLink(string path)
    {
        var buffer = new byte[4096];
        var length = readlink(path, buffer, buffer.Length);
        return length <= 0 ? null : System.Text.Encoding.UTF8.GetString(buffer, 0, length);
    }

    [System.Runtime.InteropServices.DllImport("libc", SetLastError = true)]
    private static extern int readlink(string path, byte[] buffer, int size);
}
