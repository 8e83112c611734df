/*
 * Runs a scheduled project backup to a zip file, prunes older backups, and parses project names
 * back out of backup zip file names. CreateScheduledBackup reads the project's backup settings.
 * When a backup is due, it fills a CoreBackupInformation and hands it to a CoreBackupController
 * with a zip target writer. It may then delete this project's older local zips and online backups,
 * and finally records the run time through MarkScheduledBackupCreated. The static name-parsing
 * methods share no state with the backup path and try two file-name layouts in turn.
 */
namespace NorvoFen.LegacyRuntimeBusinessLogic.BackupAndRestore.Backup
{
    #region Using Directives

    using System;
    using System.Text.RegularExpressions;
    using Ralvenor.VoyagerLibrary.Common;
    using Ralvenor.VoyagerLibrary.Common.IO;
    using Ralvenor.VoyagerLibrary.Data;
    using ZetaLongPaths;
    using NorvoFen.CommonInterfaces;
    using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
    using NorvoFen.LegacyRuntimeBusinessLogic.BackupAndRestore.Backup.Targets;
    using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Flavoring;
    using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;

    #endregion

    public class ProjectBackupController
    {
        /// <summary>
        /// This is a multiplier, not a day count: it is multiplied by the scheduled backup
        /// frequency in days, so with a 7-day frequency, zips last written more than 28 days ago
        /// are deleted.
        /// </summary>
        internal const int KeepOldBackupsInDays = 4;

        /// <summary>
        /// Matches the backups of every project; the cleanup below narrows this by inserting the
        /// current project's title.
        /// </summary>
        public const string AllBackupsSearchFileNameWildcard = "Backup - *.zip";

        private readonly IBackupEnvironment _backupEnvironment;

        private readonly IRuntimeBusinessLogicHost _host;

        private readonly WebProject _webProject;

        public ProjectBackupController(WebProject webProject, IBackupEnvironment backupEnvironment, IRuntimeBusinessLogicHost host)
        {
            this._webProject = webProject;
            this._backupEnvironment = backupEnvironment;
            this._host = host;
        }

        /// <summary>
        /// Always passes force = false, so a backup is made only when the settings say one is due.
        /// </summary>
        public void CreateScheduledBackup(Cancelable progress, StoreInformation storeInformation)
        {
            this.createScheduledBackup(progress, false);
        }

        private void createScheduledBackup(Cancelable progress, bool force)
        {
            var backupSettings = new WebProjectBackupSettings(this._webProject, this._backupEnvironment);
            // Forcing skips the schedule check; otherwise nothing happens at all, including
            // cleanup and the timestamp update, unless a scheduled backup is due.
            if (force || backupSettings.ShouldCreateScheduledBackupNow)
            {
                //// Create the backup

                var coreBackupInformation = new CoreBackupInformation();
                coreBackupInformation.BackupDestinationFolderPath = backupSettings.DestinationFolderPath;
                // Scheduled backups always download online data; the include flags come from the
                // scheduled-backup settings.
                coreBackupInformation.DownloadOnlineData = true;
                coreBackupInformation.IncludeMedia = backupSettings.ScheduledBackupIncludeMedia;
                coreBackupInformation.IncludeTemplates = backupSettings.ScheduledBackupIncludeTemplates;
                coreBackupInformation.IncludeOutputFolder = backupSettings.ScheduledBackupIncludeOutputFolder;
                coreBackupInformation.IncludeCurrentLayout = backupSettings.BackupCurrentLayoutFolder;
                coreBackupInformation.WantPublishToWebServer = backupSettings.PublishToFtp;
                coreBackupInformation.Progress = progress;

                var coreBackupController = new CoreBackupController(
                    this._webProject,
                    this._backupEnvironment,
                    this._host,
                    new ZipFileBackupTargetWriter(this._webProject, this._host, null));

                coreBackupController.CreateBackup(coreBackupInformation);

                // Checks for cancellation after the backup is written and before any old zip is
                // touched.
                CancelHelper.CheckThrowCancel(progress);

                //// Possibly delete old backups

                if (backupSettings.ScheduledBackupDeleteOldBackups)
                {
                    // Only zips carrying this project's title are candidates, e.g. "Backup - Shop
                    // - *.zip", so other projects' backups in the same folder are left alone.
                    string searchFileName = string.Format(@"Backup - {0} - *.zip", CoreBackupController.GetTitleForFileName(this._webProject, this._host, null));

                    // Cutoff is now minus KeepOldBackupsInDays times the frequency; with a 3-day
                    // frequency, files older than 12 days go. The comparison uses each file's last
                    // write time, not the timestamp in its name.
                    DateTime max = DateTime.Now.AddDays(-KeepOldBackupsInDays * backupSettings.ScheduledBackupFrequencyDays);

                    foreach (ZlpFileInfo fi in backupSettings.DestinationFolderPath.GetFiles(searchFileName))
                    {
                        CancelHelper.CheckThrowCancel(progress);

                        if (fi.LastWriteTime < max)
                        {
                            ZlpSafeFileOperations.SafeDeleteFile(fi.FullName);
                        }
                    }

                    //// Cleanup online old backups

                    if (backupSettings.PublishToFtp)
                    {
                        var backupAccess = new OnlineBackupController(this._webProject, this._host);
                        backupAccess.CleanupOldOnlineBackups(progress);
                    }
                }

                // Reached only after a backup was actually created in this call.
                this.MarkScheduledBackupCreated();
            }
        }

        /// <summary>
        ///   Extracts String BackupWebProjectName From File Name
        /// </summary>
        /// <param name="zipFileName"> Name of the zip file. </param>
        /// <param name="removeDatePartToo"> Remove Date Part Too? </param>
        /// <returns> Project name </returns>
        public static string ExtractWebProjectNameFromZipFileName(string zipFileName, bool removeDatePartToo)
        {
            // Null or empty input comes back unchanged.
            if (string.IsNullOrEmpty(zipFileName))
            {
                return zipFileName;
            }

            // First tries the "Backup - <name> - <timestamp>" layout; the regex matches " - "
            // followed by a timestamp shaped like dddd-dd-dd dd_dd_dd.
            string tempA = doExtractWebProjectNameFromZipFileName(
                zipFileName,
                removeDatePartToo,
                "Backup - ",
                " - ",
                " \\- \\d{4}\\-\\d{2}\\-\\d{2} \\d{2}_\\d{2}_\\d{2}");
            // When the first attempt leaves the string unchanged, the hyphen-only
            // "Backup---<name>---<timestamp>" layout is tried, and its result is returned even if
            // it is unchanged too.
            if (tempA == zipFileName)
            {
                string tempB = doExtractWebProjectNameFromZipFileName(
                    zipFileName,
                    removeDatePartToo,
                    "Backup---",
                    "---",
                    "\\-\\-\\-\\d{4}\\-\\d{2}\\-\\d{2}\\-\\d{2}_\\d{2}_\\d{2}");
                return tempB;
            }

            return tempA;
        }

        private static string doExtractWebProjectNameFromZipFileName(
            string zipFileName,
            bool removeDatePartToo,
            string pattern1,
            string pattern2,
            string regex)
        {
            if (string.IsNullOrEmpty(zipFileName))
            {
                return zipFileName;
            }

            // The prefix must sit at position 0, compared case-insensitively; otherwise the whole
            // name is returned, with only the timestamp stripped when requested.
            if (zipFileName.IndexOf(pattern1, StringComparison.InvariantCultureIgnoreCase) != 0)
            {
                return removeDatePartToo ? removeDatePart(zipFileName, regex) : zipFileName;
            }

            // The last separator ends the name, so a name may itself contain the separator.
            // Example: "Backup - Shop - <timestamp>.zip" gives pos 13, and Substring(9, 4) yields
            // "Shop".
            int pos = zipFileName.LastIndexOf(pattern2, StringComparison.InvariantCultureIgnoreCase);
            // If the only separator found is the one inside the prefix (at index 6, which is at
            // most the prefix length of 9), no name can be cut out.
            if (pos <= 0 || pos <= pattern1.Length)
            {
                return removeDatePartToo ? removeDatePart(zipFileName, regex) : zipFileName;
            }

            string temp = zipFileName.Substring(pattern1.Length, pos - pattern1.Length);
            return removeDatePartToo ? removeDatePart(temp, regex) : temp;
        }

        /// <summary>
        /// Stores the current local time as the last scheduled backup date through a fresh settings
        /// object for the same project and environment.
        /// </summary>
        internal void MarkScheduledBackupCreated()
        {
            var backupSettings = new WebProjectBackupSettings(this._webProject, this._backupEnvironment);
            backupSettings.LastScheduledBackupDate = DateTime.Now;
        }

        /// <summary>
        ///   Removes DatePart from the given string
        /// </summary>
        /// <param name="webProjectName">
        ///   Project Name
        /// </param>
        /// <returns>
        ///   Updated string
        /// </returns>
        private static string removeDatePart(string webProjectName, string regex)
        {
            // A new Regex is built on each call, and every match is replaced with nothing; a name
            // without a timestamp is returned as it is.
            var rex = new Regex(regex);
            string result = rex.Replace(webProjectName, string.Empty);
            return result;
        }
    }
}
