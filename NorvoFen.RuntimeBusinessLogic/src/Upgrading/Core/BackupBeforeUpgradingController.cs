/*
 * Backs up a web project before an upgrade by first writing a full file backup to a temporary
 * folder and then, for SQL Server projects only, copying the database into a newly created one.
 * Backup is the single entry point: it sets TemporaryFolderPath from the file backup, then builds
 * a destination configuration (which creates the empty database) and runs the database move
 * against the configuration file found in that backup folder. LocalBackupEnvironment hands the
 * host's backup folder to the backup controller.
 */
using Ralvenor.VoyagerLibrary.Common.IO;
using Ralvenor.VoyagerLibrary.Data;
using NorvoFen.RuntimeBase.Branding;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.AppHost;
using ZetaLongPaths;
using System;
using System.Data.SqlClient;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBusinessLogic.BackupAndRestore.Backup;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects.Moving;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects.Settings;
using NorvoFen.RuntimeBusinessLogic.Webbing.ProjectStorage;
using NorvoFen.RuntimeBusinessLogic.BackupAndRestore.Backup.Targets;

namespace NorvoFen.RuntimeBusinessLogic.Upgrading.Core
{
	using WebProject = NorvoFen.RuntimeBusinessLogic.Webbing.Projects.WebProject;
    /// <summary>
    /// When available, encapsulates logic to backup prior to any web application upgrade
    /// </summary>
    /// <remarks>
    /// This exists as a separate class to take a burden off Page_Load of default.aspx,
    /// which instantiates it
    /// </remarks>
    sealed class BackupBeforeUpgradingController
    {
        /// <summary>
        /// Backup environment that exposes only the host's backup folder to CoreBackupController.
        /// </summary>
        private sealed class LocalBackupEnvironment : IBackupEnvironment
        {
            private readonly IRuntimeBusinessLogicHost _host;

            public LocalBackupEnvironment(IRuntimeBusinessLogicHost host)
            {
                _host = host;
            }

            /// <summary>
            /// The getter is fixed at false and the setter discards its value, so a web project
            /// reload on folder change can never be switched on here.
            /// </summary>
            bool IBackupEnvironment.ReloadWebProjectOnFolderPathChange
            {
                get { return false; }
                set { }
            }

            ZlpDirectoryInfo IBackupEnvironment.BackupFolder
            {
                get
                {
                    return _host.BackupFolder;
                }
            }
        }

        /// <summary>
        /// Assigned only by Backup, and only when the project's database type is SQL Server; it
        /// holds the connection string of the newly created copy.
        /// </summary>
        public SmartConnectionString SqlServerDestinationConnectionString { get; private set; }

        /// <summary>
        /// Holds the folder path returned by CreateBackup; the database move looks up the
        /// configuration file inside it.
        /// </summary>
        public string TemporaryFolderPath { get; private set; }

        public void Backup(
            IRuntimeBusinessLogicHost host, 
            WebProject originalWebProject,
            bool force,
            Cancelable progress,
            bool isMajorUpgrade,
            int majorUpgradeFromVersion)
        {
            // A source move configuration exists only for SQL Server projects, built from the
            // alternative connection string; null skips the whole database step below.
            var sourceMoveConfig =
                originalWebProject.DatabaseInformation.DatabaseType == WebDatabaseType.SqlServer ?
                    (SqlServerMoveConfiguration)new SqlServerMoveConfiguration().Initialize(originalWebProject.SettingsConfigFile.AlternativeConnectionString) :
                    null;

            var backupConfiguration = new CoreBackupInformation
            {
                BackupDestinationFolderPath = host.BackupFolder,
                CopyWholeProjectRootTree = true,
                IncludeCurrentLayout = true,
                IncludeMedia = true,
                IncludeTemplates = true,
                WantPublishToWebServer = false,
                DownloadOnlineData = false, 
                Progress = progress
            };

            var backupController = new CoreBackupController(
                originalWebProject, new LocalBackupEnvironment(host), host, new TempFolderBackupTargetWriter(originalWebProject, host, additionalParameters: null));

            TemporaryFolderPath = backupController.CreateBackup(backupConfiguration);

            // The move runs after the file backup because it needs the configuration file inside
            // TemporaryFolderPath.
            if (sourceMoveConfig != null)
            {
                var destinationMoveConfig = makeDestinationMoveConfig(sourceMoveConfig);

                doMoveDatabaseFromSqlServerToSqlServer(host, TemporaryFolderPath, sourceMoveConfig,
                                                       destinationMoveConfig, progress, isMajorUpgrade, majorUpgradeFromVersion);

                SqlServerDestinationConnectionString = destinationMoveConfig.ConnectionString;
            }
        }

        private static void doMoveDatabaseFromSqlServerToSqlServer(
            IRuntimeBusinessLogicHost host, 
            string destinationFolderPath,
            SqlServerMoveConfiguration sourceMoveConfig,
            SqlServerMoveConfiguration destinationMoveConfig,
            Cancelable progress, bool isMajorUpgrade, int majorUpgradeFromVersion)
        {
            // Legacy converter mode is on only for a major upgrade from a version below 11, e.g. a
            // major upgrade from 10 gives true, from 11 gives false, and a minor upgrade always
            // gives false.
            sourceMoveConfig.SetLegacyConverterMode(isMajorUpgrade && majorUpgradeFromVersion < 11);
            destinationMoveConfig.SetLegacyConverterMode(isMajorUpgrade && majorUpgradeFromVersion < 11);

            string configFilePath = ZlpPathHelper.Combine(
                destinationFolderPath, 
                WebProjectSettingsConfigurationFile.GetFixConfigurationFileName(host, new ZlpDirectoryInfo(destinationFolderPath)));

            // Falls back to the legacy v10 configuration file name when the current one is
            // missing; if neither exists, configFilePath keeps the current, non-existent path.
            if (string.IsNullOrEmpty(configFilePath) || !ZlpIOHelper.FileExists(configFilePath))
            {
                string legacyConfigFilePath = ZlpPathHelper.Combine(
                    destinationFolderPath, WebProjectSettingsConfigurationFile.GetLegacyV10FixConfigurationFileName(host, new ZlpDirectoryInfo(destinationFolderPath)));

                if (ZlpIOHelper.FileExists(legacyConfigFilePath))
                {
                    configFilePath = legacyConfigFilePath;
                }
            }

            // Each progress message from the mover checks for cancellation, so a cancel request
            // aborts the move by throwing.
            var mover = new ProjectMover(
                sourceMoveConfig, destinationMoveConfig, configFilePath)
            {
                Action = msg =>
                {
                    CancelHelper.CheckThrowCancel(progress);
                }
            };
            mover.Move();

            // Only a major upgrade rewrites the backed-up configuration file to point at the new
            // database.
            if (isMajorUpgrade)
            {
                WebProjectSettingsConfigurationFile.SetAlternativeConnectionString(
                    configFilePath, destinationMoveConfig.ConnectionString);
            }
        }

        private static SqlServerMoveConfiguration makeDestinationMoveConfig(
            SqlServerMoveConfiguration sourceMoveConfig)
        {
            var connectionStringBuilder = new SqlConnectionStringBuilder
                                              {
                                                  ConnectionString = sourceMoveConfig.ConnectionString.ConnectionString
                                              };

            // The new catalog name is "<original> - <yyyy-MM-dd HH_mm_ss> - <32-digit GUID>", so
            // repeated backups of the same database never collide.
            connectionStringBuilder.InitialCatalog = string.Format(
                "{0} - {1} - {2}",
                connectionStringBuilder.InitialCatalog,
                DateTime.Now.ToString("yyyy-MM-dd HH_mm_ss"),
                Guid.NewGuid().ToString("N"));

            var returnValue = new SqlServerMoveConfiguration();
            returnValue.Initialize(connectionStringBuilder);
            returnValue.ConnectionString.ProviderName = new ProjectDatabaseInformationSqlServer(null, null, null).ProviderName;

            // Connects with the source connection string, i.e. to the source catalog, only to
            // issue CREATE DATABASE for the new one.
            var connection =
                new SqlConnection(
                    sourceMoveConfig.ConnectionString.ConnectionString);
            try
            {
                connection.Open();

                // Any "]" in the name is doubled so that it stays inside the bracketed identifier.
                var comm = new SqlCommand(
                    string.Format("CREATE DATABASE [{0}]", 
                    connectionStringBuilder.InitialCatalog.Replace("]", "]]")),
                    connection);

                comm.ExecuteNonQuery();
            }
            finally
            {
                // Disposing in finally closes the connection even when opening it or creating the
                // database throws.
                if (connection != null)
                {
                    connection.Dispose();
                }
            }

            return returnValue;
        }
    }
}
