/*
 * Keeps more than one process from writing to a project folder at the same time. Each process uses
 * its own "<process id>.lock" file in the project's base folder. When lock mode is on,
 * CheckWriteLock throws ProjectLockException if another process has a lock file that has not
 * expired. Otherwise it writes this process's file, checks again and, once per controller, deletes
 * expired lock files. A lock file has expired when it is missing, was last written more than five
 * minutes ago, or was written by the same user and machine for a process id that is no longer
 * running here.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using NorvoFen.CommonInterfaces;
using ZetaShortPaths;
using Ralvenor.VoyagerLibrary.Common;
using MoreLinq;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Projects.ProjectLocking;

internal sealed class ProjectLockController
{
    /// <summary>
    /// Age after which another process's lock file stops blocking. A file last written at 10:00
    /// expires at 10:05, so a check at 10:06 ignores it.
    /// </summary>
    private static readonly TimeSpan ExpireSpan = TimeSpan.FromMinutes(5);
    private readonly WebProject _project;
    private readonly DirectoryInfo _projectBaseFolderPath;
    /// <summary>
    /// Set by the first cleanup, so checkCleanupOldLocks scans the folder only once for each
    /// controller instance.
    /// </summary>
    private bool _everDidCleanupOldLocks;

    public ProjectLockController(WebProject project, DirectoryInfo projectBaseFolderPath)
    {
        this._project = project;
        this._projectBaseFolderPath = projectBaseFolderPath;
    }

    public bool IsLockMode
    {
        // Falls back to true when there is no project or the setting can't be converted, so
        // locking is on unless it is switched off. The setter stores "True" or "False" and does
        // nothing when there is no project.
        get => ConvertHelper.ToBoolean(_project?.SettingsDynamic["IsLockMode"], true);
        set
        {
            if (_project == null) return;

            _project.SettingsDynamic["IsLockMode"] = value.ToString();
        }
    }

    public void CheckWriteLock()
    {
        if (IsLockMode)
        {
            LogAndTraceHelper.LogInfo("Checking write lock for project „" + _project?.SettingsGeneral.Title + "“.");
            // The first check runs before writing, so a blocked process throws without leaving its
            // own lock file behind. The second check, after the write, catches another process
            // that created its lock in between.
            checkLockedByOther();
            doWriteLock();
            checkLockedByOther();
            checkCleanupOldLocks();
        }
        else
            LogAndTraceHelper.LogInfo("Skipping write lock for project „" + _project?.SettingsGeneral.Title + "“.");
    }

    public static string LockFileExtension => ".lock";


    /// <summary>
    /// Deletes this process's own file first, so the CheckWriteLock that follows writes a fresh
    /// one.
    /// </summary>
    public void Reinitialize()
    {
        doReleaseOwnLock();
        CheckWriteLock();
    }

    public void ReleaseOwnLock()
    {
        doReleaseOwnLock();
    }

    /// <summary>
    /// The key is the current process id alone. Process 4711 gets "4711.lock", and
    /// doIsLockedByOther gets the id back by parsing the file name.
    /// </summary>
    private static string myKey => $"{Environment.ProcessId}";

    private string myLockFolderPath => _projectBaseFolderPath?.FullName;

    private static string myLockFileName => myKey + LockFileExtension;

    private string myLockFilePath => ZspPathHelper.Combine(myLockFolderPath, myLockFileName);

    private void checkLockedByOther()
    {
        if (doIsLockedByOther(out var processId, out var notExpiredFile))
        {
            LogAndTraceHelper.LogInfo(
                $"Project „{_project?.SettingsGeneral.Title}“ is locked by process „{processId}“, " +
                $"lock file „{notExpiredFile}“ is NOT expired. Throwing exception.");
            throw new ProjectLockException(processId, _project?.SettingsGeneral.Title);
        }
    }

    public bool IsLockedByOther()
    {
        return doIsLockedByOther(out _, out _);
    }

    /// <summary>
    /// Scans every "*.lock" file in the lock folder and skips this process's own file (names
    /// compared ignoring case) and any expired file. The first file left decides the result, and
    /// its name without extension is converted to the blocking process id. With no files, or none
    /// left after filtering, it returns false with id 0 and a null file.
    /// </summary>
    private bool doIsLockedByOther(out int processId, out FileInfo? notExpiredFile)
    {
        var files = ZspSafeFileOperations.SafeGetFiles(new DirectoryInfo(myLockFolderPath).FullName, "*" + LockFileExtension);

        if (files.Length == 0)
        {
            processId = 0;
            notExpiredFile = null;
            return false;
        }
        else
        {
            var mlf = myLockFileName;

            foreach (var file in files
                         .Where(file
                             => !string.Equals(file.Name, mlf, StringComparison.CurrentCultureIgnoreCase)
                                && !isExpired(file)))
            {
                notExpiredFile = file;
                processId = ConvertHelper.ToInt32(file.NameWithoutExtension());
                return true;
            }

            processId = 0;
            notExpiredFile = null;
            return false;
        }
    }


    private static bool isExpired(FileInfo file)
    {
        if (!file.SafeExists())
            return true; // in diesem Fall besser entsperren und sich (für den folgenden Schreibvorgang sowieso) sperren 

        var lwt = file.LastWriteTime;
        var expire = lwt + ExpireSpan;
        var now = DateTime.Now;

        if (expire < now)
        {
            LogAndTraceHelper.LogInfo(
                $"Lock file „{file}“ is expired, because „{expire}“ is less than „{now}“ ( last write time is „{lwt}“, expire span is „{ExpireSpan}“).");
            return true;
        }

        // dieser Part greift nur, wenn Projekt auf dem gleichen PC]
        try
        {
            // Only the first "User:" line counts. Its value, written by getContentForFile, is
            // compared ignoring case with this process's own user value. Only files from the same
            // user on the same machine go on to the process lookup.
            var line = file.ReadAllLines()
                .FirstOrDefault(line => line.StartsWith("User:"));

            if (line?.StartsWith("User:") == true)
            {
                var myU = myUser;
                var theirU = line[("User:".Length)..].Trim();
                if (myU.EqualsNoCase(theirU))
                {
                    var pid = ConvertHelper.ToInt32(file.NameWithoutExtension());
                    var process = Process.GetProcesses()
                        .FirstOrDefault(pr => pr.Id == pid);

                    // A non-positive id (for example from a file name that won't parse), a process
                    // that isn't found or a process that has exited each make the file count as
                    // expired.
                    if (process == null
                        || pid <= 0
                        || process.HasExited
                       )
                    {
                        LogAndTraceHelper.LogInfo(
                            $"Lock file „{file}“ is expired, because process „{pid}“ on local PC is not running anymore.");
                        return true; // in diesem Fall besser entsperren und sich (für den folgenden Schreibvorgang sowieso) sperren
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // ignore, it is just a hint to optimize
            LogAndTraceHelper.LogInfo(ex, $"Ignoring exception while trying to read from „{file}“.");
            // A file that can't be read counts as still valid, so a read failure never unlocks the
            // project.
            return false;
        }

        // irgendwie würde es weitere Fälle wo das klüger wäre... PC aus, Programm abgestürzt, etc.
        return false;
    }

    private void doWriteLock()
    {
        // Deletes and recreates the own file, which gives it a fresh last write time and restarts
        // its five-minute validity as seen by other processes.
        doReleaseOwnLock();

        if (myLockFilePath != null)
            File.WriteAllText(myLockFilePath, getContentForFile());
    }

    /// <summary>
    /// Writes four lines: the process id, the local time in invariant format, a new GUID without
    /// dashes, and the "User:" line. The "User:" line is the only one this class reads back.
    /// </summary>
    private static string getContentForFile()
    {
        var sb = new StringBuilder();
        sb.AppendLine(myKey);
        sb.AppendLine(DateTime.Now.ToString(CultureInfo.InvariantCulture));
        sb.AppendLine(Guid.NewGuid().ToString("N"));
        sb.AppendLine($"User:{myUser}");
        return sb.ToString();
    }

    /// <summary>
    /// Produces a value such as "DOMAIN-user@MACHINE", the same format for writing and comparing.
    /// </summary>
    private static string myUser =>
        $"{Environment.UserDomainName}-{Environment.UserName}@{Environment.MachineName}";

    private void doReleaseOwnLock()
    {
        // ReSharper disable once RedundantNameQualifier
        ZetaShortPaths.ZspSafeFileOperations.SafeDeleteFile(myLockFilePath);
    }

    private void checkCleanupOldLocks()
    {
        if (_everDidCleanupOldLocks == false)
        {
            _everDidCleanupOldLocks = true;

            // Runs after this process's own lock has just been written. That file is recent,
            // belongs to the same user and names a running process, so it is not expired and only
            // stale files are deleted.
            if (myLockFolderPath != null)
                new DirectoryInfo(myLockFolderPath)
                    .SafeGetFiles("*.lock")
                    .Where(isExpired)
                    .ForEach(file => file.SafeDelete());
        }
    }
}
