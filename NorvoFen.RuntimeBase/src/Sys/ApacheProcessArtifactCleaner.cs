/*
 * Deletes stale process files in two folders, using one cutoff computed from the clock and a
 * maximum age. In the PID folder, each "*.pid" file older than the cutoff is deleted. In the Mutex
 * folder, each subdirectory whose newest file is older than the cutoff, or which has no files, is
 * removed. If any subdirectory name contains ".deleted", no subdirectory is removed; the whole
 * Mutex folder is moved to a uniquely named sibling and recreated empty instead. Errors while
 * deleting or moving are caught and logged as warnings, and the rest of the work goes on.
 */
using System;
using System.IO;
using System.Linq;
using NorvoFen.CommonInterfaces;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBase.Sys;

/// <summary>
/// Removes abandoned process-management files left behind by an Apache process.
/// </summary>
public static class ApacheProcessArtifactCleaner
{
	/// <summary>
	/// Either folder may be null to skip its part, and a null PID folder does not stop the Mutex
	/// work. When now is null, local DateTime.Now is used.
	/// </summary>
	public static void Cleanup (
		DirectoryInfo pidFolderPath,
		DirectoryInfo mutexFolderPath,
		TimeSpan maximumAge,
		DateTime? now = null)
	{
		// Example: now 12:00 and maximumAge one hour give a cutoff of 11:00. An item last written
		// at 10:59 is deleted, and one written at exactly 11:00 is kept because the test is a
		// strict "<".
		var cutoff = (now ?? DateTime.Now) - maximumAge;

		if (pidFolderPath != null)
		{
			foreach (var file in pidFolderPath.SafeGetFiles ("*.pid"))
			{
				if (file.LastWriteTime < cutoff)
				{
					deleteFile (file);
				}
			}
		}

		if (mutexFolderPath == null)
		{
			return;
		}

		var directories = mutexFolderPath.SafeGetDirectories ();
		// If any child name carries ".deleted", quarantining replaces the per-directory age check
		// for the rest of this call.
		if (directories.Any (hasSafeDeleteRenameHistory))
		{
			quarantineMutexFolder (mutexFolderPath);
			return;
		}

		foreach (var directory in directories)
		{
			// The age of a directory is judged by the newest of the files SafeGetFiles returns for
			// it, not by the directory's own timestamp.
			var newestFile = directory.SafeGetFiles ().OrderByDescending (file => file.LastWriteTime).FirstOrDefault ();
			if (newestFile == null || newestFile.LastWriteTime < cutoff)
			{
				// An empty directory is deleted non-recursively, so it fails and is logged if it
				// still holds subdirectories. An expired directory is deleted recursively.
				deleteDirectory (directory, newestFile == null ? "empty" : "expired", newestFile == null);
			}
		}
	}

    private static bool hasSafeDeleteRenameHistory(DirectoryInfo directory)
    {
        return directory.Name.Contains(".deleted", StringComparison.OrdinalIgnoreCase);
    }

    private static void quarantineMutexFolder(DirectoryInfo directory)
    {
        var parent = directory.Parent;
        if (parent == null)
        {
            LogAndTraceHelper.LogWarn($"Could not quarantine Mutex folder '{directory}' because it has no parent. Leaving it unchanged.");
            return;
        }

        // Example: a folder named "mutex" becomes "mutex.quarantined." followed by a GUID in 32
        // hex digits without hyphens, placed next to it in the same parent.
        var targetPath = Path.Combine(parent.FullName, $"{directory.Name}.quarantined.{Guid.NewGuid():N}");
        try
        {
            LogAndTraceHelper.LogInfo($"Quarantining Mutex folder '{directory}' as '{targetPath}' because SafeDelete rename history was found.");
            Directory.Move(directory.FullName, targetPath);
        }
        catch (Exception ex)
        {
            LogAndTraceHelper.LogWarn(ex, $"Could not quarantine Mutex folder '{directory}'. Leaving its contents unchanged.");
            // Returning here skips the recreate step, so a failed move leaves the original folder
            // and its contents where they were.
            return;
        }

        try
        {
            // An empty folder is put back at the original path, so later users of the Mutex path
            // find a directory there.
            Directory.CreateDirectory(directory.FullName);
        }
        catch (Exception ex)
        {
            LogAndTraceHelper.LogWarn(ex, $"Mutex folder '{directory}' was quarantined as '{targetPath}', but the active folder could not be recreated.");
        }
    }

	private static void deleteFile (FileInfo file)
	{
		try
		{
			LogAndTraceHelper.LogInfo ($"Deleting expired PID file '{file}'.");
			file.Delete ();
		}
		catch (Exception ex)
		{
			LogAndTraceHelper.LogWarn (ex, $"Could not delete expired PID file '{file}'. Ignoring.");
		}
	}

	private static void deleteDirectory (DirectoryInfo directory, string reason, bool isEmpty)
	{
		try
		{
			LogAndTraceHelper.LogInfo ($"Deleting {reason} Mutex folder '{directory}'.");
			// Read-only flags on the directory and its files are cleared first, because Delete
			// rejects read-only entries.
			clearReadOnlyAttribute (directory);
			foreach (var file in directory.SafeGetFiles ())
			{
				clearReadOnlyAttribute(file);
			}

			directory.Delete (!isEmpty);
		}
		catch (Exception ex)
		{
			LogAndTraceHelper.LogWarn (ex, $"Could not delete {reason} Mutex folder '{directory}'. Leaving it unchanged.");
		}
	}

    private static void clearReadOnlyAttribute(FileSystemInfo item)
    {
        // The attributes are written back only when the flag is actually set, and all other
        // attribute bits are kept.
        if ((item.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
        {
            item.Attributes &= ~FileAttributes.ReadOnly;
        }
    }
}
