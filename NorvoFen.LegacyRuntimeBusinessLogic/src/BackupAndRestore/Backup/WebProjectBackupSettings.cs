/*
 * Exposes a web project's backup options as typed properties stored in the project's
 * SettingsDynamic bag under keys prefixed "CreateBackup.". Each getter converts the stored value
 * with ConvertHelper, passing a default as the second argument (true for most flags), and each
 * setter writes straight back to the bag. The destination folder is stored relative to the
 * environment's backup folder and resolved back to an absolute folder on read.
 * ShouldCreateScheduledBackupNow combines the wish flag, the last scheduled date and the frequency
 * in days to decide whether a scheduled backup is due.
 */
using System;
using Ralvenor.VoyagerLibrary.Common;
using ZetaLongPaths;
using NorvoFen.LegacyRuntimeBase.Sys;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.LegacyRuntimeBusinessLogic.BackupAndRestore.Backup
{
    public sealed class WebProjectBackupSettings
    {
        private readonly IBackupEnvironment _backupEnvironment;
        private readonly WebProject _webProject;

        public WebProjectBackupSettings(WebProject webProject, IBackupEnvironment backupEnvironment)
        {
            _webProject = webProject;
            _backupEnvironment = backupEnvironment;
        }

        #region check backup object

        public bool WantScheduledBackup
        {
            // The default of true means scheduled backups count as wanted until someone stores
            // false.
            get { return ConvertHelper.ToBoolean(_webProject.SettingsDynamic["CreateBackup.WantScheduledBackup"], true); }
            set { _webProject.SettingsDynamic["CreateBackup.WantScheduledBackup"] = value; }
        }

        public bool ScheduledBackupIncludeMedia
        {
            get { return ConvertHelper.ToBoolean(_webProject.SettingsDynamic["CreateBackup.ScheduledBackupIncludeMedia"], true); }
            set { _webProject.SettingsDynamic["CreateBackup.ScheduledBackupIncludeMedia"] = value; }
        }

        public bool ScheduledBackupIncludeTemplates
        {
            get { return ConvertHelper.ToBoolean(_webProject.SettingsDynamic["CreateBackup.ScheduledBackupIncludeTemplates"], true); }
            set { _webProject.SettingsDynamic["CreateBackup.ScheduledBackupIncludeTemplates"] = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether online data should be downloaded into the backup.
        /// </summary>
        /// <value><c>true</c> if online data should be downloaded; otherwise, <c>false</c>.</value>
        public bool ScheduledBackupDownloadOnlineData
        {
            get { return ConvertHelper.ToBoolean(_webProject.SettingsDynamic["CreateBackup.ScheduledBackupDownloadOnlineData"], true); }
            set { _webProject.SettingsDynamic["CreateBackup.ScheduledBackupDownloadOnlineData"] = value; }
        }

        public bool ScheduledBackupIncludeOutputFolder
        {
            // Unlike the other inclusion flags, this one defaults to false, so the output folder
            // is left out unless it is explicitly switched on.
            get { return ConvertHelper.ToBoolean(_webProject.SettingsDynamic["CreateBackup.ScheduledBackupIncludeOutputFolder"], false); }
            set { _webProject.SettingsDynamic["CreateBackup.ScheduledBackupIncludeOutputFolder"] = value; }
        }

        public ZlpDirectoryInfo DestinationFolderPath
        {
            get
            {
                // Resolves the stored value against the backup environment's folder, falling back
                // to that folder itself when nothing is stored. A relative value such as "Sub"
                // resolves to <backup folder>\Sub.
                var dir =
                        new ZlpDirectoryInfo(ZlpPathHelper.GetAbsolutePath(
                        ConvertHelper.ToString(_webProject.SettingsDynamic["CreateBackup.DestinationFolderPath"], _backupEnvironment.BackupFolder.FullName),
                        _backupEnvironment.BackupFolder.FullName));

                return ProducerFileHelper.CheckCreateFolder(dir);
            }
            // Stored as a path relative to the backup folder, the inverse of the getter's
            // resolution. A null value fails on value.FullName, so the setter needs a folder.
            set { _webProject.SettingsDynamic["CreateBackup.DestinationFolderPath"] = ZlpPathHelper.GetRelativePath(_backupEnvironment.BackupFolder.FullName, value.FullName); }
        }

        public bool PublishToFtp
        {
            get { return ConvertHelper.ToBoolean(_webProject.SettingsDynamic["CreateBackup.PublishToFtp"], true); }
            set { _webProject.SettingsDynamic["CreateBackup.PublishToFtp"] = value; }
        }

        public bool BackupCurrentLayoutFolder
        {
            get { return ConvertHelper.ToBoolean(_webProject.SettingsDynamic["CreateBackup.BackupCurrentLayoutFolder"], true); }
            set { _webProject.SettingsDynamic["CreateBackup.BackupCurrentLayoutFolder"] = value; }
        }

        public int ScheduledBackupFrequencyDays
        {
            // Frequency in whole days, with 7 as the default passed to the conversion.
            get { return ConvertHelper.ToInt32(_webProject.SettingsDynamic["CreateBackup.ScheduledBackupFrequencyDays"], 7); }
            set { _webProject.SettingsDynamic["CreateBackup.ScheduledBackupFrequencyDays"] = value; }
        }

        public bool ScheduledBackupDeleteOldBackups
        {
            get { return ConvertHelper.ToBoolean(_webProject.SettingsDynamic["CreateBackup.ScheduledBackupDeleteOldBackups"], true); }
            set { _webProject.SettingsDynamic["CreateBackup.ScheduledBackupDeleteOldBackups"] = value; }
        }
        
        public DateTime LastScheduledBackupDate
        {
            // The getter is private, so only ShouldCreateScheduledBackupNow reads it. Unlike the
            // other getters, no default is passed to ConvertHelper.ToDateTime.
            private get { return ConvertHelper.ToDateTime(_webProject.SettingsDynamic["CreateBackup.LastScheduledBackupDate"]); }
            set { _webProject.SettingsDynamic["CreateBackup.LastScheduledBackupDate"] = (value); }
        }

        public bool ShouldCreateScheduledBackupNow
        {
            get
            {
                // A backup is due once the last scheduled date plus the frequency has passed. With
                // a last backup on day 1 and the default of 7, it becomes due from day 8 at the
                // same time of day onward.
                if (WantScheduledBackup)
                    return LastScheduledBackupDate.AddDays(ScheduledBackupFrequencyDays) <= DateTime.Now;

                return false; // don't create scheduled backup if user does not desire to
            }
        }

        #endregion
    }
}
