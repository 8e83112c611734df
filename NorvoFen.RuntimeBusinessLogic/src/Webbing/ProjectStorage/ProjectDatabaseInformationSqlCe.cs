/*
 * Describes a project database stored as a SQL Server Compact file named content.sdf, in a
 * "content" folder beside the project configuration file. Configure builds the connection string,
 * unless the settings supply an alternative one, and creates the querier.
 * CheckCreateConnectionStringGuard follows and hands a connection pool guard to that querier.
 * Read-only projects never get a guard.
 */
using System.Diagnostics.CodeAnalysis;
using System.IO;
using NorvoFen.CommonInterfaces;
using Ralvenor.VoyagerLibrary.Data.Base;
using NorvoFen.Data.SqlCe;
using NorvoFen.RuntimeBase.Caching;
using NorvoFen.RuntimeBusinessLogic.Common;
using NorvoFen.RuntimeBusinessLogic.Database;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects.Settings;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.ProjectStorage;

public sealed class ProjectDatabaseInformationSqlCe : ProjectDatabaseInformationBase
{
    private readonly bool _isReadOnly;

    private ConnectionPoolGuardingSqlCeConnection? _connectionPoolGuard;

    public ProjectDatabaseInformationSqlCe(ICachingEnvironment? cachingEnvironment, WebProjectSettingsConfigurationFile configurationFileSettings, bool isReadOnly)
        : base(cachingEnvironment, configurationFileSettings)
    {
        _isReadOnly = isReadOnly;
    }

    public static string FixDatabaseFileName => "content.sdf";

    public static string FixDatabaseFileExtension => ".sdf";

    public static string ProviderName => "System.Data.SqlServerCe";

    public override WebDatabaseType DatabaseType => WebDatabaseType.SqlCe;

    /// <summary>
    /// Example: a configuration file in folder X gives X\content\content.sdf.
    /// </summary>
    public override FileInfo DatabaseFilePath =>
        ZspPathHelper.CombineFile(ZspPathHelper.GetDriveOrShareAndDirectory(ConfigurationFileSettings?.ConfigFilePath), "content", FixDatabaseFileName);

    public override void Configure()
    {
        // The read-only flag is built into the generated connection string; an alternative
        // connection string from the settings is used as it is.
        ConnectionString = ConfigurationFileSettings?.AlternativeConnectionString ?? DataSqlCeQuerier.GetSqlCeFilePathConnectionString(DatabaseFilePath.FullName, true,
            SqlCeHelper.FlushInterval, SqlCeHelper.MaxBufferSize, _isReadOnly);

        // Configure must run before CheckCreateConnectionStringGuard, which reads ConnectionString
        // and attaches the guard to this querier.
        DataQuerier = new DataSqlCeQuerier();
        ((DataSqlCeQuerier)DataQuerier).Initialize(CachingEnvironment?.SqlCacheManager, ConnectionString);
    }

    public override void RefreshDatabaseCache(bool ignoreErrors)
    {
        // Keine Zwischenspeicherung für SqlCe.
    }

    public override void CompactDatabase(bool ignoreErrors)
    {
    }

    [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Compiler generated")]
    public override void SafeCloseConnectionStringGuard(bool isDisposing)
    {
        // Closes the current guard, if any, and clears the field through the ref argument.
        ConnectionPoolGuardingSqlCeConnection.SafeCloseFully(ref _connectionPoolGuard, isDisposing);
    }

    public override void CheckCreateConnectionStringGuard()
    {
        // Any earlier guard is closed first, so repeated calls never hold two guards.
        SafeCloseConnectionStringGuard(false);

        // In read-only mode the querier is also detached from any external connection provider.
        if (_isReadOnly)
        {
            _connectionPoolGuard = null;

            if (DataQuerier is not null)
            {
                DataQuerier.ExternalConnectionProvider = null;
            }

            LogAndTraceHelper.LogInfo("Skipping SQL-CE connection pool guard because project is opened read-only.");
            return;
        }

        switch (ConfigurationFileSettings?.UseConnectionPoolGuard)
        {
            // Default and True behave the same: a guard is created when a connection string
            // exists, and it becomes the querier's external connection provider.
            case ConnectionPoolGuardUsage.Default:
                if (ConnectionString is not null)
                {
                    _connectionPoolGuard = new ConnectionPoolGuardingSqlCeConnection(ConnectionString);
                }

                if (DataQuerier is not null)
                {
                    DataQuerier.ExternalConnectionProvider = _connectionPoolGuard;
                }

                break;

            case ConnectionPoolGuardUsage.True:
                if (ConnectionString is not null)
                {
                    _connectionPoolGuard = new ConnectionPoolGuardingSqlCeConnection(ConnectionString);
                }

                if (DataQuerier is not null)
                {
                    DataQuerier.ExternalConnectionProvider = _connectionPoolGuard;
                }

                break;

            // False only leaves the field null; the querier's provider is not changed here.
            case ConnectionPoolGuardUsage.False:
                _connectionPoolGuard = null;
                break;

            // Also reached when the configuration settings are null, because the switch value is
            // then null.
            default:
                throw new ZpRuntimeBusinessLogicException($"Unknown connection pool guard usage „{ConfigurationFileSettings?.UseConnectionPoolGuard}“.");
        }
    }
}
