/*
 * Wraps an existing web project as a move configuration. It builds a new querier from the
 * project's connection string, for SQL CE or SQL Server only, and remembers the SQL CE file path
 * so that Dispose can close that database. The five script properties and RemoveOtherDatabases
 * throw NotImplementedException. Callers may therefore use only the querier, the capability flags,
 * the empty foreign-key list and the no-op configuration adjustment.
 */
using System;
using System.Data.Common;
using NorvoFen.Data;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Base;
using NorvoFen.Data.Abstract;
using Ralvenor.VoyagerLibrary.Data.Sql;
using NorvoFen.Data.Sql;
using NorvoFen.Data.SqlCe;
using NorvoFen.RuntimeBusinessLogic.Webbing.ProjectStorage;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects.Settings;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Projects.Moving;

public class WebProjectMoveConfiguration : IMoveConfiguration
{
    private readonly string _sqlCeDatabaseFilePath;

    public WebProjectMoveConfiguration(WebProject sourceConfiguration)
    {
        // The path is computed first and is null for SQL Server. The next line throws if the
        // project or its connection string is null, or if the provider is unsupported.
        _sqlCeDatabaseFilePath = tryGetSqlCeDatabaseFilePath(sourceConfiguration?.DataQuerier?.ConnectionString);
        DataQuerier = createDetachedDataQuerier(sourceConfiguration);
    }

    void IDisposable.Dispose()
    {
        // Only an SQL CE source with a parsed file path is closed. For SQL Server, Dispose does
        // nothing.
        if (!string.IsNullOrEmpty(_sqlCeDatabaseFilePath))
        {
            NorvoFen.RuntimeBusinessLogic.Database.SqlCeHelper.CloseSqlCe(_sqlCeDatabaseFilePath, false);
        }
    }

    public string Sql1Tables
    {
        get { throw new NotImplementedException("No SQL 1 tables in the web project move configuration required."); }
    }

    public string Sql2Views
    {
        get { throw new NotImplementedException("No SQL 2 views in the web project move configuration required."); }
    }

    public string Sql3ForeignKeys
    {
        get { throw new NotImplementedException("No SQL 3 foreign keys in the web project move configuration required."); }
    }

    public string Sql4Identities
    {
        get { throw new NotImplementedException("No SQL 4 identities in the web project move configuration required."); }
    }

    public string Sql5Indexes
    {
        get { throw new NotImplementedException("No SQL 5 indexes in the web project move configuration required."); }
    }

    /// <summary>
    /// Set once in the constructor to a querier created here, not the project's own querier
    /// instance.
    /// </summary>
    public IDataQuerier DataQuerier { get; }

    public bool SupportsViews => false;

    /// <summary>
    /// Unlike the SQL CE and SQL Server configurations, this one reports identity insert as
    /// unsupported.
    /// </summary>
    public bool SupportsIdentityInsert => false;

    public ForeignKeyInfos[] GetAllForeignKeys()
    {
        return Array.Empty<ForeignKeyInfos>();
    }

    public void AdjustProjectConfiguration(WebProjectSettingsConfigurationFile configSettings)
    {
    }

    public void RemoveOtherDatabases(string webProjectFolderPath)
    {
        throw new NotImplementedException("Not required to remove other databases in the web project move configuration required.");
    }

    private static IDataQuerier createDetachedDataQuerier(WebProject sourceConfiguration)
    {
        SmartConnectionString connectionString = sourceConfiguration?.DataQuerier?.ConnectionString;
        if (connectionString == null)
        {
            throw new ArgumentNullException(nameof(sourceConfiguration));
        }
        SmartConnectionString smartConnectionString = connectionString;
        IDataQuerier dataQuerier;
        // Provider names are compared ordinally, so they must match exactly, including letter
        // case.
        if (string.Equals(smartConnectionString.ProviderName, ProjectDatabaseInformationSqlCe.ProviderName, StringComparison.Ordinal))
        {
            dataQuerier = new DataSqlCeQuerier();
        }
        else
        {
            if (!string.Equals(smartConnectionString.ProviderName, ProjectDatabaseInformationSqlServer.ProviderName, StringComparison.Ordinal))
            {
                // Any provider other than SQL CE or SQL Server is rejected, with the provider name
                // as the reported actual value.
                throw new ArgumentOutOfRangeException(nameof(sourceConfiguration), smartConnectionString.ProviderName, "Unsupported source database provider.");
            }
            dataQuerier = new DataSqlQuerier();
        }
        dataQuerier.Initialize(null, smartConnectionString);
        return dataQuerier;
    }

    private static string tryGetSqlCeDatabaseFilePath(SmartConnectionString connectionString)
    {
        // Returns null for a null connection string, a non-SQL-CE provider or an empty connection
        // string.
        if (connectionString?.ProviderName != ProjectDatabaseInformationSqlCe.ProviderName || string.IsNullOrEmpty(connectionString.ConnectionString))
        {
            return null;
        }
        try
        {
            // For SQL CE, the DataSource of the connection string is the database file path that
            // Dispose later closes.
            return new System.Data.SqlServerCe.SqlCeConnectionStringBuilder(connectionString.ConnectionString).DataSource;
        }
        catch
        {
            // Any parsing failure yields null, so Dispose then skips closing the database instead
            // of throwing.
            return null;
        }
    }
}
