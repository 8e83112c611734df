using System.IO;
using NorvoFen.Data.Sql;
using NorvoFen.RuntimeBase.Caching;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects.Settings;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.ProjectStorage;

/// <summary>
/// A project whose database was moved to SQL Server: the configuration file's alternative connection string
/// (provider <see cref="ProviderName"/>) names it; there is no database file.
/// </summary>
public sealed class ProjectDatabaseInformationSqlServer : ProjectDatabaseInformationBase
{
    public ProjectDatabaseInformationSqlServer(ICachingEnvironment? cachingEnvironment, WebProjectSettingsConfigurationFile configurationFileSettings)
        : base(cachingEnvironment, configurationFileSettings)
    {
    }

    public static string ProviderName => "System.Data.SqlClient";

    public override WebDatabaseType DatabaseType => WebDatabaseType.SqlServer;

    public override FileInfo DatabaseFilePath => null;

    public override void Configure()
    {
        ConnectionString = ConfigurationFileSettings?.AlternativeConnectionString;

        DataQuerier = new DataSqlQuerier();
        ((DataSqlQuerier)DataQuerier).Initialize(CachingEnvironment?.SqlCacheManager, ConnectionString);
    }

    public override void RefreshDatabaseCache(bool ignoreErrors)
    {
    }

    public override void CompactDatabase(bool ignoreErrors)
    {
    }

    /// <summary>
    /// SQL Server pools its own connections; no guard is kept.
    /// </summary>
    public override void CheckCreateConnectionStringGuard()
    {
    }

    public override void SafeCloseConnectionStringGuard(bool isDisposing)
    {
    }
}
