/*
 * Describes a project backed by a SQL Server Compact .sdf file. The file path is fixed relative to
 * the configuration file's folder. Unless an alternative connection string is configured,
 * Configure turns that path into a connection string tagged with the System.Data.SqlServerCe
 * provider name.
 */
using System.Data.SqlServerCe;
using System.IO;
using Ralvenor.VoyagerLibrary.Data;
using NorvoFen.Data.SqlCe;
using ZetaShortPaths;

namespace NorvoFen.Upgrading.ClientLibrary.Converter.Internal.DatabaseVersion.Helper;

internal sealed class ProjectDatabaseInformationSqlCe : ProjectDatabaseInformationBase
{
    #region Public constructor

    public ProjectDatabaseInformationSqlCe(WebProjectSettingsConfigurationFile configurationFileSettings) : base(configurationFileSettings) { }

    #endregion Public constructor

    #region Overridden properties

    public override WebProjectDatabaseType DatabaseType { get { return WebProjectDatabaseType.SqlCe; } }
    public override FileInfo DatabaseFilePath
    {
        // Unlike the Access and VistaDB variants, no existence check is made:
        // <dir>\content\content.sdf is returned whether or not the file is there.
        get { return ZspPathHelper.CombineFile(ZspPathHelper.GetDriveOrShareAndDirectory(ConfigurationFileSettings.ConfigFilePath), "content", "content.sdf"); }
    }

    #endregion Overridden properties

    #region Public static properties

    public static string FixDatabaseFileName
    {
        get { return "content.sdf"; }
    }

    public static string FixDatabaseFileExtension
    {
        get { return ".sdf"; }
    }

    public static string ProviderName
    {
        get { return "System.Data.SqlServerCe"; }
    }

    #endregion Public static properties

    #region Private static methods

    /// <summary>
    /// Flush interval and buffer size default to null here, which leaves their handling entirely to
    /// SqlCeConnectionStringHelper.MakeCsb.
    /// </summary>
    private static SqlCeConnectionStringBuilder makeCsb(string databaseFilePath, int? flushInterval = null, int? maxBufferSize = null)
    {
        return SqlCeConnectionStringHelper.MakeCsb(databaseFilePath, flushInterval, maxBufferSize);
    }

    #endregion Private static methods

    #region Overridden methods

    public override void Configure()
    {
        // The alternative connection string wins; otherwise the builder's string is wrapped
        // together with ProviderName.
        ConnectionString = ConfigurationFileSettings.AlternativeConnectionString ?? new SmartConnectionString(makeCsb(DatabaseFilePath.FullName).ConnectionString, ProviderName);
    }

    #endregion Overridden methods
}
