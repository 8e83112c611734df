/*
 * Describes a project whose data lives in SQL Server and is reached only through the alternative
 * connection string of the configuration file. There is no database file. Configure sets up a SQL
 * querier with that connection string, which is null when the configuration file gives none.
 */
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Sql; //nur bei AdoNetSqlQuerier
using ZetaLongPaths;

namespace NorvoFen.Upgrading.NewConverterRuntime.Webbing.ProjectStorage
{
    public sealed class ProjectDatabaseInformationSqlServer : ProjectDatabaseInformationBase
    {
        public ProjectDatabaseInformationSqlServer(WebProjectSettingsConfigurationFile configurationFileSettings)
            : base(configurationFileSettings)
        {
        }

        public override WebProjectDatabaseType DatabaseType => WebProjectDatabaseType.SqlServer;

        public override ZlpFileInfo DatabaseFilePath => null; //in einem Datenbankserver gibt es keinen File-Path

        public static string ProviderName => "System.Data.SqlClient";

        public override void Configure()
        {
            ConnectionString = ConfigurationFileSettings.AlternativeConnectionString;
            DataQuerier = new AdoNetSqlQuerier();
            DataQuerier.Initialize(null);
            DataQuerier.ConnectionString = ConnectionString;
        }
    }
}
