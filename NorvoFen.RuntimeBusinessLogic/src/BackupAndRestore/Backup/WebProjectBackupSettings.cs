/*
 * Typed view of a web project's backup options, kept as CreateBackup entries in the project's
 * dynamic settings. Each getter passes a default to ConvertHelper and each setter writes straight
 * back, so changes go directly into the project settings. The backup environment supplies the base
 * folder against which the destination is kept relative. ShouldCreateScheduledBackupNow combines
 * the schedule options into one decision about whether a backup is due.
 */
using System;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Tools;
using ZetaLongPaths;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.AppHost;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.BackupAndRestore.Backup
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

		public bool WantScheduledBackup
		{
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

		public bool ScheduledBackupDownloadOnlineData
		{
			get { return ConvertHelper.ToBoolean(_webProject.SettingsDynamic["CreateBackup.ScheduledBackupDownloadOnlineData"], true); }
			set { _webProject.SettingsDynamic["CreateBackup.ScheduledBackupDownloadOnlineData"] = value; }
		}

		public bool ScheduledBackupIncludeOutputFolder
		{
			// Unlike the other include options, this one defaults to false.
			get { return ConvertHelper.ToBoolean(_webProject.SettingsDynamic["CreateBackup.ScheduledBackupIncludeOutputFolder"], false); }
			set { _webProject.SettingsDynamic["CreateBackup.ScheduledBackupIncludeOutputFolder"] = value; }
		}


		/// <summary>
		/// Stored relative to the environment's backup folder and made absolute on read; with no
		/// stored value, the backup folder itself is used. For example, backup folder D:\Backups
		/// and stored "Site1" give D:\Backups\Site1, which then passes through CheckCreateFolder.
		/// </summary>
		public ZlpDirectoryInfo DestinationFolderPath
		{
			get
			{
				ZlpDirectoryInfo dirInfo =
					new ZlpDirectoryInfo(
						ZlpPathHelper.GetAbsolutePath(ConvertHelper.ToString(_webProject.SettingsDynamic["CreateBackup.DestinationFolderPath"], _backupEnvironment.BackupFolder.FullName), _backupEnvironment.BackupFolder.FullName));
				return ProducerFileHelper.CheckCreateFolder(dirInfo);
			}
			// Because the path is stored relative, moving the backup folder moves the resolved
			// destination along with it.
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
			// The getter is private; only ShouldCreateScheduledBackupNow reads this date.
			private get { return ConvertHelper.ToDateTime(_webProject.SettingsDynamic["CreateBackup.LastScheduledBackupDate"]); }
			set { _webProject.SettingsDynamic["CreateBackup.LastScheduledBackupDate"] = value; }
		}


		public bool ShouldCreateScheduledBackupNow
		{
			get
			{
				if (!WantScheduledBackup)
				{
					return false;
				}

				// A backup is due once the last date plus the frequency is not in the future; for
				// example, last backup on the 1st at 09:00 with 7 days is due from the 8th at
				// 09:00.
				return LastScheduledBackupDate.AddDays(ScheduledBackupFrequencyDays) <= DateTime.Now;
			}
		}
	}
}
