/*
 * Backs up a web project before an upgrade and, for SQL Server projects, copies its database into
 * a newly created database on the same server. The full backup runs first and sets
 * TemporaryFolderPath. Only then is the destination database created and the data moved, using the
 * fix configuration file found inside that backup folder. SqlServerDestinationConnectionString is
 * set only on the SQL Server path.
 */
using System;
using System.IO;
using Microsoft.Data.SqlClient;
using Ralvenor.VoyagerLibrary.Common.IO;
using NorvoFen.CommonInterfaces;
using NorvoFen.Data;
using Ralvenor.VoyagerLibrary.Data;
using NorvoFen.RuntimeBusinessLogic.BackupAndRestore.Backup;
using NorvoFen.RuntimeBusinessLogic.BackupAndRestore.Backup.Targets;
using NorvoFen.RuntimeBusinessLogic.Publishing.Testing;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects.Moving;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects.Settings;
using NorvoFen.RuntimeBusinessLogic.Webbing.ProjectStorage;
using ZetaShortPaths;

namespace NorvoFen.Upgrading.NewConverterRuntime.Upgrading.Core
{
    sealed class BackupBeforeUpgradingController
    {
        /// <summary>
        /// Stays null unless the project uses SQL Server and the database move completed.
        /// </summary>
        public SmartConnectionString SqlServerDestinationConnectionString { get; private set; }

        public string TemporaryFolderPath { get; private set; }

        public void Backup(IBackupEnvironment backupEnvironment, IPhpCheckEnvironment phpCheckEnvironment,
            WebProject originalWebProject, Cancelable progress, bool isMajorUpgrade)
        {
            // Only SQL Server projects get a source configuration, built from the alternative
            // connection string in the settings file; for any other type it is null and the
            // database move is skipped.
            var sourceMoveConfig = originalWebProject.DatabaseInformation.DatabaseType == WebDatabaseType.SqlServer
                ? (SqlServerMoveConfiguration)new SqlServerMoveConfiguration()
                    .Initialize(originalWebProject.SettingsConfigFile.AlternativeConnectionString)
                : null;

            var backupInformation = new CoreBackupInformation
            {
                BackupDestinationFolderPath = backupEnvironment.FolderStorageManager.BackupFolder,
                CopyWholeProjectRootTree = true,
                IncludeCurrentLayout = true,
                IncludeMedia = true,
                IncludeTemplates = true,
                WantPublishToWebServer = false,
                DownloadOnlineData = false,
                Progress = progress,
                ReopenProjectAfterBackup = false,
                WantBackupUserLayoutsAndWidgets = false,
            };

            var backupController = new CoreBackupController(originalWebProject, backupEnvironment,
                originalWebProject.Context?.CachingEnvironment, originalWebProject.Context?.LayoutAndVariantLocator,
                new TempFolderBackupTargetWriter(originalWebProject));
            // The resulting path becomes the folder that is searched for the fix configuration
            // file during the database move.
            TemporaryFolderPath = backupController.CreateBackup(backupInformation).ResultingFileOrFolderPath;

            if (sourceMoveConfig != null)
            {
                var destinationMoveConfig = makeDestinationMoveConfig(sourceMoveConfig);
                doMoveDatabaseFromSqlServerToSqlServer(TemporaryFolderPath, sourceMoveConfig, destinationMoveConfig,
                    progress, isMajorUpgrade);

                SqlServerDestinationConnectionString = destinationMoveConfig.ConnectionString;
            }
        }

        private static void doMoveDatabaseFromSqlServerToSqlServer(string destinationFolderPath,
            SqlServerMoveConfiguration sourceMoveConfig, SqlServerMoveConfiguration destinationMoveConfig,
            Cancelable progress, bool isMajorUpgrade)
        {
            sourceMoveConfig.SetLegacyConverterMode(false);
            destinationMoveConfig.SetLegacyConverterMode(false);

            // Prefers the current fix configuration file name. If that path is empty or has no
            // file, the legacy V11 name is used only when its file exists; otherwise the first
            // path is passed on unchanged.
            string fixConfigurationFilePath =
                ZspPathHelper.Combine(destinationFolderPath,
                    WebProjectSettingsConfigurationFile.GetFixConfigurationFileName(
                        new DirectoryInfo(destinationFolderPath)));
            if (string.IsNullOrEmpty(fixConfigurationFilePath) || !File.Exists(fixConfigurationFilePath))
            {
                string legacyFixConfigurationFilePath = ZspPathHelper.Combine(destinationFolderPath,
                    WebProjectSettingsConfigurationFile.GetLegacyV11FixConfigurationFileName(
                        new DirectoryInfo(destinationFolderPath)));

                if (File.Exists(legacyFixConfigurationFilePath))
                    fixConfigurationFilePath = legacyFixConfigurationFilePath;
            }

            using (var moveController = new ProjectMover(sourceMoveConfig, destinationMoveConfig,
                       null, fixConfigurationFilePath))
            {
                // The mover's callback runs the cancellation check on progress, so cancelling can
                // stop the move.
                moveController.Action = _ => CancelHelper.CheckThrowCancel(progress);
                moveController.Move();
            }

            // Only a major upgrade writes the new connection string into the fix configuration
            // file in the backup folder.
            if (isMajorUpgrade)
                WebProjectSettingsConfigurationFile.SetAlternativeConnectionString(fixConfigurationFilePath,
                    destinationMoveConfig.ConnectionString);
        }

        private static SqlServerMoveConfiguration
            makeDestinationMoveConfig(SqlServerMoveConfiguration sourceMoveConfig)
        {
            // Only the catalog of the source connection string is changed, so server, credentials
            // and other options carry over to the new database.
            var builder = new SqlConnectionStringBuilder
            {
                ConnectionString = sourceMoveConfig.ConnectionString.ConnectionString,
            };

            var newDatabaseName = createDatabaseName(builder.InitialCatalog);
            builder.InitialCatalog = newDatabaseName;

            var destination = new SqlServerMoveConfiguration();
            destination.Initialize(new SmartConnectionString(builder.ConnectionString,
                NorvoFen.Upgrading.NewConverterRuntime.Webbing.ProjectStorage.ProjectDatabaseInformationSqlServer.ProviderName));

            // Connecting with the source connection string runs CREATE DATABASE on the source
            // server; closing brackets in the name are doubled because the name is quoted in
            // square brackets.
            using (var connection = new SqlConnection(sourceMoveConfig.ConnectionString.ConnectionString))
            {
                connection.Open();

                var command = new SqlCommand("CREATE DATABASE [" + builder.InitialCatalog.Replace("]", "]]") + "]", connection);
                command.ExecuteNonQuery();
                return destination;
            }
        }

        /// <summary>
        /// Appends a suffix of local time and 32 GUID hex digits, 57 characters in all, and cuts
        /// the current name so the result never exceeds 80 characters. For example, a 30-character
        /// name would give 87, so only its first 23 characters are kept, for exactly 80.
        /// </summary>
        private static string createDatabaseName(string currentDatabaseName)
        {
            string dateString = $" - {DateTime.Now:yyyy-MM-dd HH_mm_ss} - {Guid.NewGuid():N}";

            string tempDatabaseName = currentDatabaseName;
            if (tempDatabaseName.Length + dateString.Length > 80)
                tempDatabaseName = tempDatabaseName.Substring(0, 80 - dateString.Length);

            string destinationDatabaseName = tempDatabaseName + dateString;
            return destinationDatabaseName;
        }
    }
}
