/*
 * Describes a project on a SQL Server instance. Such a project has no local database file, so its
 * connection string can come only from the configuration's alternative connection string.
 */
using System.IO;
using Ralvenor.VoyagerLibrary.Data;

namespace NorvoFen.Upgrading.ClientLibrary.Converter.Internal.DatabaseVersion.Helper;

internal sealed class ProjectDatabaseInformationSqlServer : ProjectDatabaseInformationBase
{
    #region Public constructor

    public ProjectDatabaseInformationSqlServer(WebProjectSettingsConfigurationFile configurationFileSettings) : base(configurationFileSettings) { }

    #endregion Public constructor

    #region Overridden properties

    public override WebProjectDatabaseType DatabaseType { get { return WebProjectDatabaseType.SqlServer; } }
    public override FileInfo DatabaseFilePath { get { return null; } }

    #endregion Overridden properties

    #region Public static properties

    public static string ProviderName
    {
        get { return "System.Data.SqlClient"; }
    }

    #endregion Public static properties

    #region Overridden methods

    public override void Configure()
    {
        // There is no fallback: if the configuration has no alternative connection string,
        // ConnectionString becomes null.
        ConnectionString = ConfigurationFileSettings.AlternativeConnectionString;
    }

    #endregion Overridden methods
}
