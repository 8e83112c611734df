/*
 * Describes a project stored in an Access .mdb file: where the database file lies relative to the
 * configuration file and how an OleDb-based querier is set up for it. Configure must run before
 * ConnectionString or DataQuerier hold values. The querier's error handler allows a retry only for
 * one deleted-record failure.
 */
using System.Data.OleDb;
using Ralvenor.VoyagerLibrary.Data.Common;
using Ralvenor.VoyagerLibrary.Data.MsAccess;
using ZetaLongPaths;

namespace NorvoFen.Upgrading.NewConverterRuntime.Webbing.ProjectStorage
{
    public sealed class ProjectDatabaseInformationAccessMdb : ProjectDatabaseInformationBase
    {
        public ProjectDatabaseInformationAccessMdb(WebProjectSettingsConfigurationFile configurationFileSettings)
            : base(configurationFileSettings)
        {
        }

        public override WebProjectDatabaseType DatabaseType => WebProjectDatabaseType.AccessMdb;

        /// <summary>
        /// Searches beside the configuration file in this order: content\content.mdb, then
        /// web\web.mdb, then content.mdb directly in that folder. It returns null when none exists.
        /// For example, a config at X\p.zpproject with only X\web\web.mdb present yields that
        /// web.mdb.
        /// </summary>
        public override ZlpFileInfo DatabaseFilePath
        {
            get
            {
                var primaryPath = new ZlpFileInfo(ZlpPathHelper.Combine(ZlpPathHelper.GetDriveOrShareAndDirectory(ConfigurationFileSettings.ConfigFilePath), "content", FixDatabaseFileName));
                if (primaryPath.Exists)
                {
                    return primaryPath;
                }
                var legacyPath = new ZlpFileInfo(ZlpPathHelper.Combine(ZlpPathHelper.GetDriveOrShareAndDirectory(ConfigurationFileSettings.ConfigFilePath), "web", LegacyFixDatabaseFileName));
                if (legacyPath.Exists)
                {
                    return legacyPath;
                }
                var evenMoreLegacyPath = new ZlpFileInfo(ZlpPathHelper.Combine(ZlpPathHelper.GetDriveOrShareAndDirectory(ConfigurationFileSettings.ConfigFilePath), FixDatabaseFileName));
                return evenMoreLegacyPath.Exists ? evenMoreLegacyPath : null;
            }
        }

        public static string FixDatabaseFileName => "content.mdb";

        public static string LegacyFixDatabaseFileName => "web.mdb";

        public static string FixDatabaseFileExtension => ".mdb";

        /// <summary>
        /// An alternative connection string from the configuration file wins. Only without one is a
        /// Jet file-path connection string built, and that step needs DatabaseFilePath to have
        /// found a file. The error handler is attached before Initialize, and the connection string
        /// is assigned after it.
        /// </summary>
        public override void Configure()
        {
            ConnectionString = ConfigurationFileSettings.AlternativeConnectionString
                               ?? AdoNetMsAccessQuerier.GetJetFilePathConnectionString(DatabaseFilePath.FullName, true);

            DataQuerier = new AdoNetMsAccessQuerier();
            DataQuerier.QueryErrorOccurred += dataQuerier_QueryErrorOccurred;
            DataQuerier.Initialize(null);
            DataQuerier.ConnectionString = ConnectionString;
        }

        /// <summary>
        /// Asks for a retry only for the OleDb error code checked here, only while RetryCount is at
        /// most 1, and only when the message holds the German or English deleted-record text. Every
        /// other error, and any later attempt, gets Throw.
        /// </summary>
        private static void dataQuerier_QueryErrorOccurred(object sender, QueryErrorOccurredEventArgs args)
        {
            var ole = args.Exception as OleDbException;
            if (ole != null && ole.ErrorCode == -2147217885) // null (not properly positioned)
            {
                if (args.RetryCount <= 1) // only once
                {
                    if (ole.Message.IndexOf("Datensatz ist gelöscht", System.StringComparison.InvariantCultureIgnoreCase) >= 0
                        || ole.Message.IndexOf("Record is Deleted", System.StringComparison.InvariantCultureIgnoreCase) >= 0)
                    {
                        args.ContinueMode = ErrorContinueMode.Retry;
                        return;
                    }
                }
            }
            args.ContinueMode = ErrorContinueMode.Throw;
        }
    }
}
