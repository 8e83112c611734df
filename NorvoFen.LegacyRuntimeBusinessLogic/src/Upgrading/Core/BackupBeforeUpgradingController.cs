/*
 * Backs up a web project into a temporary folder before an upgrade and, when the project keeps its
 * data on SQL Server, copies that database into a newly created database on the same server.
 * Backup first builds a full local backup through CoreBackupController and keeps the folder path
 * it returns. Only then, and only for SQL Server projects, does it create the destination database
 * and move the data, because the move looks for its fix configuration file inside that backup
 * folder. When Backup returns, TemporaryFolderPath holds the backup folder;
 * SqlServerDestinationConnectionString is assigned only for SQL Server projects.
 */
using System;
using System.Data.SqlClient;
using System.Data.Common;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Common.IO;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Logging;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects.Moving;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.ProjectStorage;
using NorvoFen.LegacyRuntimeBusinessLogic.BackupAndRestore.Backup;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects.Settings;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Core.Entities;
using NorvoFen.LegacyRuntimeBusinessLogic.Upgrading.Template.Core.FromV10;
using NorvoFen.CommonInterfaces;
using NorvoFen.LegacyRuntimeBusinessLogic.Upgrading.Template.Core;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts;
using ZetaLongPaths;
using NorvoFen.LegacyRuntimeBusinessLogic.BackupAndRestore.Backup.Targets;
using NorvoFen.LegacyRuntimeBusinessLogic.BackupAndRestore;
using NorvoFen.LegacyRuntimeBusinessLogic.Upgrading.Template.Core.FromV11;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Upgrading.Core
{
	internal sealed class BackupBeforeUpgradingController
	{
		public SmartConnectionString SqlServerDestinationConnectionString { get; private set; }

		public string TemporaryFolderPath { get; private set; }

		public void Backup(IRuntimeBusinessLogicHost host, WebProject originalWebProject, bool force, Cancelable progress, bool isMajorUpgrade, int majorUpgradeFromVersion)
		{
			// A null configuration marks a non-SQL Server project, and the database copy further
			// down is then skipped entirely.
			SqlServerMoveConfiguration sourceMoveConfig = (originalWebProject.DatabaseInformation.DatabaseType == WebDatabaseType.SqlServer)
				? (SqlServerMoveConfiguration)new SqlServerMoveConfiguration().Initialize(originalWebProject.SettingsConfigFile.AlternativeConnectionString)
				: null;

			// Everything local goes into the backup (whole project tree, current layout, media,
			// templates), while publishing and downloading online data are turned off.
			CoreBackupInformation info = new CoreBackupInformation
			{
				BackupDestinationFolderPath = host.BackupFolder,
				CopyWholeProjectRootTree = true,
				IncludeCurrentLayout = true,
				IncludeMedia = true,
				IncludeTemplates = true,
				WantPublishToWebServer = false,
				DownloadOnlineData = false,
				Progress = progress,
			};

			CoreBackupController backupController = new CoreBackupController(originalWebProject, new LocalBackupEnvironment(host), host, new TempFolderBackupTargetWriter(originalWebProject, host, null));
			// The returned folder is both a result of this method and the place where the database
			// move searches for the fix configuration file.
			this.TemporaryFolderPath = backupController.CreateBackup(info);

			if (sourceMoveConfig != null)
			{
				// This call already creates the empty destination database on the server, before
				// any data is moved into it.
				SqlServerMoveConfiguration destinationMoveConfig = makeDestinationMoveConfig(sourceMoveConfig);
				doMoveDatabaseFromSqlServerToSqlServer(host, this.TemporaryFolderPath, sourceMoveConfig, destinationMoveConfig, progress, isMajorUpgrade, majorUpgradeFromVersion);
				this.SqlServerDestinationConnectionString = destinationMoveConfig.ConnectionString;
			}
		}

		private static void doMoveDatabaseFromSqlServerToSqlServer(IRuntimeBusinessLogicHost host, string destinationFolderPath, SqlServerMoveConfiguration sourceMoveConfig, SqlServerMoveConfiguration destinationMoveConfig, Cancelable progress, bool isMajorUpgrade, int majorUpgradeFromVersion)
		{
			// Legacy converter mode is on for both sides only for a major upgrade from a version
			// below 11: from 10 it is true, from 11 it is false, and without a major upgrade it is
			// always false.
			sourceMoveConfig.SetLegacyConverterMode(isMajorUpgrade && majorUpgradeFromVersion < 11);
			destinationMoveConfig.SetLegacyConverterMode(isMajorUpgrade && majorUpgradeFromVersion < 11);

			// The current fix file name is preferred; if that path is empty or the file is absent,
			// the legacy v10 name is used when that file exists, and otherwise the first path is
			// kept.
			string fixFilePath = ZlpPathHelper.Combine(destinationFolderPath, WebProjectSettingsConfigurationFile.GetFixConfigurationFileName(host, new ZlpDirectoryInfo(destinationFolderPath)));
			if ((string.IsNullOrEmpty(fixFilePath)) || (!ZlpIOHelper.FileExists(fixFilePath)))
			{
				string otherV10FixFilePath = ZlpPathHelper.Combine(destinationFolderPath, WebProjectSettingsConfigurationFile.GetLegacyV10FixConfigurationFileName(host, new ZlpDirectoryInfo(destinationFolderPath)));
				if (ZlpIOHelper.FileExists(otherV10FixFilePath))
				{
					fixFilePath = otherV10FixFilePath;
				}
			}

			ProjectMover mover = new ProjectMover(sourceMoveConfig, destinationMoveConfig, fixFilePath);
			// The mover calls this for each message it reports, so a cancel request is checked
			// repeatedly while the move runs.
			mover.Action = (msg) => { CancelHelper.CheckThrowCancel(progress); };
			mover.Move();

			if (isMajorUpgrade)
			{
				// Only on a major upgrade is the destination connection string written into the
				// fix file, so the backed-up project points at the copied database.
				WebProjectSettingsConfigurationFile.SetAlternativeConnectionString(fixFilePath, destinationMoveConfig.ConnectionString);
			}
		}

		/// <summary>
		/// Copies the source connection string, changes only the database name, and creates a
		/// database with that name on the source server.
		/// </summary>
		private static SqlServerMoveConfiguration makeDestinationMoveConfig(SqlServerMoveConfiguration sourceMoveConfig)
		{
			SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder
			{
				ConnectionString = sourceMoveConfig.ConnectionString.ConnectionString,
			};

			string databaseName = createDatabaseName(builder.InitialCatalog);
			builder.InitialCatalog = databaseName;

			SqlServerMoveConfiguration destinationMoveConfig = new SqlServerMoveConfiguration();
			destinationMoveConfig.Initialize(builder);

			// The provider name comes from a new SQL Server database information object built with
			// null arguments.
			destinationMoveConfig.ConnectionString.ProviderName = new ProjectDatabaseInformationSqlServer(null, null, null).ProviderName;

			// The connection uses the source connection string; the new name is bracket-quoted
			// with each ']' doubled, so a name containing ']' still forms a valid identifier.
			using (SqlConnection connection = new SqlConnection(sourceMoveConfig.ConnectionString.ConnectionString))
			{
				connection.Open();
				SqlCommand createDatabaseCommand = new SqlCommand(string.Format("CREATE DATABASE [{0}]", builder.InitialCatalog.Replace("]", "]]")), connection);
				createDatabaseCommand.ExecuteNonQuery();
			}

			return destinationMoveConfig;
		}

		/// <summary>
		/// The suffix is " - ", a 19-character timestamp, " - " and a 32-character GUID, 57
		/// characters in all, and the result is capped at 80: a 30-character name is cut to 23
		/// characters, giving exactly 80.
		/// </summary>
		private static string createDatabaseName(string currentDatabaseName)
		{
			string suffix = string.Format(" - {0} - {1}", DateTime.Now.ToString("yyyy-MM-dd HH_mm_ss"), Guid.NewGuid().ToString("N"));
			string original = currentDatabaseName;
			if (original.Length + suffix.Length > 80)
			{
				original = original.Substring(0, 80 - suffix.Length);
			}

			return original + suffix;
		}

		/// <summary>
		/// Adapts the host to IBackupEnvironment: the backup folder is the host's, the reload flag
		/// always reads false, and writes to it are ignored.
		/// </summary>
		private class LocalBackupEnvironment : IBackupEnvironment
		{
			private readonly IRuntimeBusinessLogicHost _host;

			public LocalBackupEnvironment(IRuntimeBusinessLogicHost host)
			{
				this._host = host;
			}

			bool IBackupEnvironment.ReloadWebProjectOnFolderPathChange
			{
				get { return false; }
				set { }
			}

			ZlpDirectoryInfo IBackupEnvironment.BackupFolder
			{
				get { return this._host.BackupFolder; }
			}
		}
	}
}
