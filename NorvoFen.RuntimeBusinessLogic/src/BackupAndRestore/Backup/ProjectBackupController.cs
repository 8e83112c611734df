/*
 * Runs the scheduled backup of one web project and prunes the old archives it leaves behind. The
 * scheduled path asks ProjectBackupSettings whether a backup is due, hands the settings to
 * CoreBackupController with a ZipFileBackupTargetWriter, then optionally deletes outdated zip
 * files and online backups, and finally records the backup time.
 * ExtractWebProjectNameFromZipFileName recovers the project title from archive names of the form
 * "Backup - title - timestamp" or "Backup---title---timestamp". The cleanup uses that title so it
 * does not delete another project's files. Settings are re-read through a fresh
 * ProjectBackupSettings instance at each step rather than held in a field.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Threading.Tasks;
using System.Text.RegularExpressions;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBase.Caching;
using NorvoFen.RuntimeBusinessLogic.BackupAndRestore.Backup.Targets;
using NorvoFen.RuntimeBusinessLogic.FolderStorages;
using NorvoFen.RuntimeBusinessLogic.Layouts.Templates.Locator;
using ZetaShortPaths;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Common.IO;
using Ralvenor.VoyagerLibrary.Tools.Storage;
using NorvoFen.RuntimeBusinessLogic.Publishing.Testing;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.BackupAndRestore.Backup;

public sealed class ProjectBackupController
{
    [SuppressMessage("Style", "IDE0052:Remove unread private members", Justification = "<Ausstehend>")]
    private WebProject project;

    [SuppressMessage("Style", "IDE0052:Remove unread private members", Justification = "<Ausstehend>")]
    private IBackupEnvironment backupEnvironment;

    /// <summary>
    /// Takes the caching, global folder and layout locator environments from the project's context
    /// once. When Context is null, all three stay null and are passed on unchanged to
    /// CoreBackupController and the zip writer.
    /// </summary>
    public ProjectBackupController(WebProject project, IBackupEnvironment backupEnvironment, IPhpCheckEnvironment phpCheckEnvironment)
    {
        this.project = project;
        this.backupEnvironment = backupEnvironment;

        _cachingEnvironment = this.project.Context?.CachingEnvironment;
        _globalFolderEnvironment = this.project.Context?.GlobalFolderEnvironment;
        _layoutAndVariantLocator = this.project.Context?.LayoutAndVariantLocator;
    }

    private readonly ICachingEnvironment? _cachingEnvironment;
    private readonly IGlobalFolderEnvironment? _globalFolderEnvironment;
    private readonly LayoutAndVariantLocatorBase? _layoutAndVariantLocator;

    /// <summary>
    /// Multiplies the backup frequency to give the retention window. It is read from the global
    /// persisted store on every access, with 4 as the fallback. With the default 7-day frequency,
    /// archives older than 4 × 7 = 28 days are removed.
    /// </summary>
    internal static int KeepOldBackupsFrequencyFactor
        => ConvertHelper.ToInt32(PersistanceHelper.RestoreValue("keepOldBackupsFrequencyFactor"), 4);

    public const string AllBackupsSearchFileNameWildcard = "Backup - *.zip";

    /// <summary>
    /// Passes force = false, so a backup runs only when the settings say one is due. The token is
    /// also wrapped as a Cancelable, so later steps can check cancellation through either channel.
    /// </summary>
    public Task<CoreBackupResult> CreateScheduledBackupAsync(CancellationToken cancellationToken)
        => createScheduledBackupAsync(CancelHelper.ToCancelable(cancellationToken), false, cancellationToken);

    private async Task<CoreBackupResult> createScheduledBackupAsync(Cancelable progress, bool force, CancellationToken cancellationToken)
    {
        var bs = new ProjectBackupSettings(this.project, this.backupEnvironment);
        CoreBackupResult result = new CoreBackupResult();
        // When no backup is due, or scheduled backups are off, nothing is written and the empty
        // result above is returned.
        if (force || bs.ShouldCreateScheduledBackupNow)
        {
            // Online data is always downloaded here. The templates setting drives both template
            // and user layout/widget inclusion, and the project is not reopened afterwards.
            result = await new CoreBackupController(
                this.project, 
                this.backupEnvironment,
                _cachingEnvironment, 
                _layoutAndVariantLocator,
                new ZipFileBackupTargetWriter(_globalFolderEnvironment, this.project)).CreateBackupAsync(new()
                {
                    BackupDestinationFolderPath = bs.DestinationFolderPath,
                    WantRegularDestination = bs.WantRegularDestination,
                    DownloadOnlineData = true,
                    IncludeMedia = bs.ScheduledBackupIncludeMedia,
                    IncludeTemplates = bs.ScheduledBackupIncludeTemplates,
                    WantBackupUserLayoutsAndWidgets = bs.ScheduledBackupIncludeTemplates,
                    IncludeOutputFolder = bs.ScheduledBackupIncludeOutputFolder,
                    IncludeCurrentLayout = bs.BackupCurrentLayoutFolder,
                    WantPublishToWebServer = bs.PublishToFtp,

                    CloudLocationUniqueNames = bs.CloudLocationUniqueNames,
                    ReopenProjectAfterBackup = false,
                    Progress = progress,
                    CancellationToken = cancellationToken
                }, cancellationToken).ConfigureAwait(false);

            // Both channels are checked before cleanup. A cancelled backup therefore neither
            // prunes archives nor advances the last-backup date, so it stays due on the next call.
            CancelHelper.CheckThrowCancel(progress);
            cancellationToken.ThrowIfCancellationRequested();

            if (bs.ScheduledBackupDeleteOldBackups)
            {
                await cleanOldBackupsAsync(progress, cancellationToken)
                    .ConfigureAwait(false);
            }

            // Reached only after creation and the optional cleanup have succeeded; any exception
            // before this point keeps the previous date.
            MarkScheduledBackupCreated();
        }

        return result;
    }

    /// <summary>
    /// Deletes this project's local archives whose last write time is before the cutoff. When
    /// publishing to the web server is enabled, it then lets OnlineBackupController prune the
    /// online copies. Cancellation is checked per file, so an interrupted run may leave some old
    /// files behind.
    /// </summary>
    private async Task cleanOldBackupsAsync(Cancelable progress, CancellationToken cancellationToken)
    {
        var bs = new ProjectBackupSettings(this.project, this.backupEnvironment);

        cancellationToken.ThrowIfCancellationRequested();

        // iterate over all files, with date before today minus days and delete them
        string title = CoreBackupController.GetTitleForFileName(_globalFolderEnvironment, this.project);
        string searchZipNameWildcard = @"Backup - " + title + " - *.zip";
        // Example: a 7-day frequency with factor 4 puts the cutoff 28 days back. A file written 30
        // days ago is deleted, and one written 10 days ago is kept.
        var lowestDate = DateTime.Now.AddDays(-KeepOldBackupsFrequencyFactor * bs.ScheduledBackupFrequencyDays);
        var filesInBackup = bs.DestinationFolderPath.SafeGetFiles(searchZipNameWildcard);

        LogAndTraceHelper.LogInfo($"[ProjectBackupController - Alte Backups löschen] {filesInBackup.Length} potentielle Backup-Dateien gefunden.");

        foreach (var fileInfo in filesInBackup)
        {
            cancellationToken.ThrowIfCancellationRequested();
            CancelHelper.CheckThrowCancel(progress);

            // The wildcard also matches another project whose title starts with "title - ".
            if (!string.Equals(ExtractWebProjectNameFromZipFileName(fileInfo.Name, true), title, StringComparison.OrdinalIgnoreCase))
            {
                // Example: for title "A", the file "Backup - A - B - <timestamp>.zip" yields "A -
                // B". That is not equal to "A", even ignoring case, so the file is skipped.
                continue;
            }

            // Only files strictly older than the cutoff are deleted; a file written exactly at the
            // cutoff stays.
            if (fileInfo.LastWriteTime < lowestDate)
            {
                LogAndTraceHelper.LogInfo($"[ProjectBackupController - Alte Backups löschen] „{fileInfo}“ WIRD gelöscht, weil sein Änderungsdatum „{fileInfo.LastWriteTime}“ < „{lowestDate}“ ist.");
                fileInfo.FullName.SafeDeleteFile();
            }
            else
            {
                LogAndTraceHelper.LogInfo($"[ProjectBackupController - Alte Backups löschen] „{fileInfo}“ wird NICHT gelöscht, weil sein Änderungsdatum „{fileInfo.LastWriteTime}“ >= „{lowestDate}“ ist.");
            }
        }

        if (bs.PublishToFtp)
        {
            OnlineBackupController onlineBackupController = new OnlineBackupController(this.project);
            await onlineBackupController.CleanupOldOnlineBackupsAsync(progress, cancellationToken).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Tries the "Backup - " spelling first. It falls back to the "Backup---" spelling only when
    /// the first attempt returned the input unchanged. Null or empty input is returned as is.
    /// </summary>
    public static string ExtractWebProjectNameFromZipFileName(string zipFileName, bool removeDatePartToo)
    {
        if (string.IsNullOrEmpty(zipFileName))
        {
            return zipFileName;
        }

        string result = doExtractWebProjectNameFromZipFileName(zipFileName, removeDatePartToo, "Backup - ", " - ", " \\- \\d{4}\\-\\d{2}\\-\\d{2} \\d{2}_\\d{2}_\\d{2}");
        if (result == zipFileName)
        {
            return doExtractWebProjectNameFromZipFileName(zipFileName, removeDatePartToo, "Backup---", "---", "\\-\\-\\-\\d{4}\\-\\d{2}\\-\\d{2}\\-\\d{2}_\\d{2}_\\d{2}");
        }

        return result;
    }

    /// <summary>
    /// Takes the text between a leading pattern1 and the last pattern2, so a title that itself
    /// contains the separator stays whole. Trace: in "Backup - Shop - &lt;timestamp&gt;.zip" the
    /// prefix is at 0 and the last " - " is at 13, giving the slice 9..13 = "Shop".
    /// </summary>
    private static string doExtractWebProjectNameFromZipFileName(string zipFileName, bool removeDatePartToo, string pattern1, string pattern2, string regex)
    {
        if (string.IsNullOrEmpty(zipFileName))
        {
            return zipFileName;
        }

        // let's see where the first index would be for pattern
        int startIndex = zipFileName.IndexOfNoCase(pattern1);
        // The prefix counts only at the very start of the name.
        if (startIndex != 0)
        {
            // this zip file has not been produced by NorvoFen
            if (!removeDatePartToo)
            {
                return zipFileName;
            }
            else
            {
                return removeDatePart(zipFileName, regex);
            }
        }

        // now look for the last index of pattern2
        int endIndex = zipFileName.LastIndexOfNoCase(pattern2);
        // An endIndex equal to pattern1.Length means an empty title. A smaller value means the
        // only separator found lies inside the prefix itself, as in "Backup - x.zip", where it
        // sits at index 6.
        if (endIndex <= 0 || endIndex <= pattern1.Length)
        {
            // this zip file has not been produced by NorvoFen
            // or it has an empty name
            if (!removeDatePartToo)
            {
                return zipFileName;
            }
            else
            {
                return removeDatePart(zipFileName, regex);
            }
        }

        string result = zipFileName[pattern1.Length..endIndex];
        if (!removeDatePartToo)
        {
            return result;
        }
        else
        {
            return removeDatePart(result, regex);
        }
    }

    /// <summary>
    /// ShouldCreateScheduledBackupNow measures the next due date from this timestamp.
    /// </summary>
    internal void MarkScheduledBackupCreated()
    {
        var bs = new ProjectBackupSettings(this.project, this.backupEnvironment);
        bs.LastScheduledBackupDate = DateTime.Now;
    }

    /// <summary>
    /// Removes every match of the timestamp pattern anywhere in the string, not only at its end.
    /// </summary>
    private static string removeDatePart(string webProjectName, string regex)
    {
        Regex r = new Regex(regex);
        return r.Replace(webProjectName, string.Empty);
    }
}
