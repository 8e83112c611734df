using System;
using System.Security.Cryptography;
using System.Text;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

/// <summary>
/// Cross-process indication that a project folder is currently in use.
/// </summary>
public static class
    ProjectUsageHelper
{
    /// <summary>
    /// Tries to record a process-wide "my project is open" marker for the
    /// given project folder. The returned handle must be disposed when the
    /// project is closed.
    /// </summary>
    public static
        ProjectUsageHandle?
        TryAcquire(
            string
                projectFolderPath
        )
    {
        // A blank path gives null instead of a handle, so callers must handle null before
        // disposing.
        if (string.IsNullOrWhiteSpace(
                projectFolderPath
            ))
        {
            return null;
        }

        return
            new ProjectUsageHandle(
                projectFolderPath
            );
    }

    /// <summary>
    /// Determines whether any other process currently has the given
    /// project folder marked as open.
    /// </summary>
    public static
        bool
        IsInUseByAnotherProcess(
            string
                projectFolderPath
        )
    {
        // A blank path is never reported as in use.
        if (string.IsNullOrWhiteSpace(
                projectFolderPath
            ))
        {
            return false;
        }

        string
            mutexName =
            BuildMutexName(
                projectFolderPath
            );

        try
        {
            using System.Threading.Mutex
                mutex =
                    System
                        .Threading
                        .Mutex
                        .OpenExisting(
                            mutexName
                        );

            // A mutex with that name exists. Try to obtain it non-
            // destructively: if we can acquire it, no other process
            // holds it. AbandonedMutexException means the previous owner
            // died without releasing, which we also interpret as
            // "not in use".
            bool
                acquired =
                    false;

            try
            {
                acquired =
                    mutex
                        .WaitOne(
                            0
                        );
            }
            catch (
                System
                    .Threading
                    .AbandonedMutexException
            )
            {
                acquired =
                    true;
            }

            // The mutex is released again at once, so this probe leaves no lasting ownership
            // behind.
            if (acquired)
            {
                mutex.ReleaseMutex();

                return false;
            }

            // The wait failed at once, so another holder has the mutex right now.
            return
                true;
        }
        catch (
            System.Threading.WaitHandleCannotBeOpenedException
        )
        {
            // No mutex with that name → no other handle alive.
            return
                false;
        }
        catch (
            UnauthorizedAccessException
        )
        {
            // Some other process exists but we can’t open its mutex.
            return
                true;
        }
    }

    /// <summary>
    /// Builds a normalised, length-bounded mutex name for the project folder.
    /// Mutex names must be unique per user session; we use
    /// the Global\ prefix so that the marker is visible across
    /// Terminal Services sessions and SYSTEM service boundaries.
    /// </summary>
    internal static
        string
        BuildMutexName(
            string
                projectFolderPath
        )
    {
        // Case and surrounding spaces are ignored, so "C:\P " and "c:\p" map to the same name.
        // Trailing slashes and different spellings of the same path still produce different names.
        string
            normalized =
            projectFolderPath
                .Trim()
                .ToLowerInvariant();

        // Hash-truncate so the name fits comfortably under the 260-char
        // mutex name cap provided by Windows, regardless of how deep
        // the project folder path is.

        string
            hash =
            Convert.ToHexString(
                SHA256.HashData(
                    Encoding.Unicode.GetBytes(
                        normalized
                    )
                )
            );

        // SHA-256 gives 64 hex characters, so this always keeps the first 32 (128 bits). With the
        // prefix the name is 50 characters long.
        if (hash.Length >
            32)
        {
            hash =
                hash.Substring(
                    0,
                    32
                );
        }

        return
            "Global\\ZP_Project_" +
            hash;
    }
}
