/*
 * Describes a project stored in a VistaDB .vdb4 file, following the same pattern as the Access
 * description: it finds the database file beside the configuration file and sets up a VistaDB
 * querier in Configure. The factory also uses the file names and extension here to detect this
 * database type.
 */
using Ralvenor.VoyagerLibrary.Data;
using ZetaLongPaths;
using NorvoFen.Upgrading.NewConverterRuntime.Common.VistaDB;

namespace NorvoFen.Upgrading.NewConverterRuntime.Webbing.ProjectStorage
{
    public sealed class ProjectDatabaseInformationVistaDB : ProjectDatabaseInformationBase
    {
        public ProjectDatabaseInformationVistaDB(WebProjectSettingsConfigurationFile configurationFileSettings)
            : base(configurationFileSettings)
        {
        }

        public static string FixDatabaseFileName => "content.vdb4";

        public static string LegacyFixDatabaseFileName => "web.vdb4";

        public static string FixDatabaseFileExtension => ".vdb4";

        public override WebProjectDatabaseType DatabaseType => WebProjectDatabaseType.VistaDB;

        /// <summary>
        /// Looks for content\content.vdb4, then web\web.vdb4, then content.vdb4 directly beside the
        /// configuration file. It returns the first that exists, or null when none does.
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

        /// <summary>
        /// An alternative connection string overrides the file. Otherwise DatabaseFilePath must
        /// resolve, because its FullName builds the VistaDB file connection string. Unlike the
        /// Access description, no query error handler is attached.
        /// </summary>
        public override void Configure()
        {
            ConnectionString = ConfigurationFileSettings.AlternativeConnectionString
                               ?? AdoNetVistaDBQuerier.GetVistaDBFilePathConnectionString(DatabaseFilePath.FullName);

            DataQuerier = new AdoNetVistaDBQuerier();
            DataQuerier.Initialize(null);
            DataQuerier.ConnectionString = ConnectionString;
        }
    }
}
