/*
 * Move configuration for a SQL Server target. Each of the five script properties returns either
 * the normal or the legacy-converter resource, depending on the flag set by
 * SetLegacyConverterMode, so that flag must be set before the scripts are read. The Initialize
 * overloads end in the SmartConnectionString overload, which creates a SQL Server querier.
 * AdjustProjectConfiguration points the project configuration at this database.
 * RemoveOtherDatabases closes the project's local SQL CE file and then passes it to MakeOldFile.
 */
using System;
using System.Data;
using System.Data.Common;
using NorvoFen.Data;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Base;
using NorvoFen.Data.Abstract;
using Ralvenor.VoyagerLibrary.Data.Sql;
using NorvoFen.Data.Sql;
using NorvoFen.RuntimeBusinessLogic.Database;
using NorvoFen.RuntimeBusinessLogic.Properties;
using NorvoFen.RuntimeBusinessLogic.Webbing.ProjectStorage;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects.Settings;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Projects.Moving;

public class SqlServerMoveConfiguration : IMoveConfiguration
{
    /// <summary>
    /// Defaults to false, so the normal scripts are used until SetLegacyConverterMode(true) is
    /// called.
    /// </summary>
    private bool _isLegacyConverterMode;

    public string Sql1Tables
    {
        get
        {
            if (!_isLegacyConverterMode)
            {
                return Resources.Str_ProjectMover_SqlServer_1_Tables;
            }
            return Resources.Str_ProjectMover_SqlServerLegacyConverter_1_Tables;
        }
    }

    public string Sql2Views
    {
        get
        {
            if (!_isLegacyConverterMode)
            {
                return Resources.Str_ProjectMover_SqlServer_2_Views;
            }
            return Resources.Str_ProjectMover_SqlServerLegacyConverter_2_Views;
        }
    }

    public string Sql3ForeignKeys
    {
        get
        {
            if (!_isLegacyConverterMode)
            {
                return Resources.Str_ProjectMover_SqlServer_3_ForeignKeys;
            }
            return Resources.Str_ProjectMover_SqlServerLegacyConverter_3_ForeignKeys;
        }
    }

    public string Sql4Identities
    {
        get
        {
            if (!_isLegacyConverterMode)
            {
                return Resources.Str_ProjectMover_SqlServer_4_Identities;
            }
            return Resources.Str_ProjectMover_SqlServerLegacyConverter_4_Identities;
        }
    }

    public string Sql5Indexes
    {
        get
        {
            if (!_isLegacyConverterMode)
            {
                return Resources.Str_ProjectMover_SqlServer_5_Indexes;
            }
            return Resources.Str_ProjectMover_SqlServerLegacyConverter_5_Indexes;
        }
    }

    void IDisposable.Dispose() { }

    public SmartConnectionString ConnectionString { get; private set; }

    public IDataQuerier DataQuerier { get; private set; }

    public bool SupportsViews => true;

    public bool SupportsIdentityInsert => true;

    public void SetLegacyConverterMode(bool isLegacyConverterMode)
    {
        _isLegacyConverterMode = isLegacyConverterMode;
    }

    /// <summary>
    /// Reads foreign keys from SQL Server's catalog views, returning one result row per column
    /// pair. A two-column key such as FK_Order_Customer therefore yields two rows but only one
    /// entry in the result.
    /// </summary>
    public ForeignKeyInfos[] GetAllForeignKeys()
    {
        // If the querier is null, dt is null and an empty array is returned.
        DataTable dt = DataQuerier?.ExecuteTable("SELECT \r\n                        o1.name AS Referencing_Object_name, \r\n                        c1.name AS referencing_column_Name, \r\n                        o2.name AS Referenced_Object_name, \r\n                        c2.name AS Referenced_Column_Name,\r\n                        s.name AS Constraint_name\r\n                    FROM sys.sysforeignkeys AS fk INNER JOIN\r\n                        sys.sysobjects AS o1 ON fk.fkeyid = o1.id INNER JOIN\r\n                        sys.sysobjects AS o2 ON fk.rkeyid = o2.id INNER JOIN\r\n                        sys.syscolumns AS c1 ON c1.id = o1.id AND c1.colid = fk.fkey INNER JOIN\r\n                        sys.syscolumns AS c2 ON c2.id = o2.id AND c2.colid = fk.rkey INNER JOIN\r\n                        sys.sysobjects AS s ON fk.constid = s.id\r\n                    ORDER BY Constraint_name");

        var infos = new System.Collections.Generic.List<ForeignKeyInfos>();

        if (dt != null)
        {
            foreach (DataRow row in dt.Rows)
            {
                var fkInfo = new ForeignKeyInfos
                {
                    TableName = DBHelper.ReadFieldString(row["Referencing_Object_name"]),
                    ConstraintName = DBHelper.ReadFieldString(row["Constraint_name"]),
                };
                // Deduplicates by table and constraint name. Exists scans the list for each row,
                // so the cost grows with the square of the number of keys.
                if (!infos.Exists(f => f.TableName == fkInfo.TableName && f.ConstraintName == fkInfo.ConstraintName))
                {
                    infos.Add(fkInfo);
                }
            }
        }

        return infos.ToArray();
    }

    public void AdjustProjectConfiguration(WebProjectSettingsConfigurationFile configSettings)
    {
        configSettings.AlternativeConnectionStringProviderName = ProjectDatabaseInformationSqlServer.ProviderName;
        // Uses the querier's connection string, so Initialize must have run first; otherwise
        // DataQuerier is null and this line throws.
        configSettings.RawAlternativeConnectionString = DataQuerier.ConnectionString.ConnectionString;
        configSettings.UseConnectionPoolGuard = ConnectionPoolGuardUsage.Default;
        configSettings.Store();
    }

    public void RemoveOtherDatabases(string webProjectFolderPath)
    {
        // disconnect/disable/release resources of ADO.NET provider
        string sqlCeDbPath = ZetaShortPaths.ZspPathHelper.Combine(webProjectFolderPath, "content\\content.sdf");
        // Inside the protector the steps run in this order: close the pooled connections, close
        // the resident database, collect garbage, wait if configured, and finally pass the file to
        // MakeOldFile.
        NorvoFen.RuntimeBase.Files.ProducerFileHelper.ErrorTolerantFileOperationProtector(() =>
        {
            // close all connections in the SQL CE connection pool guard
            ProjectStorage.ConnectionPoolGuardingSqlCeConnection.CloseAll();

            // close the RUNTIME resident database
            SqlCeHelper.CloseSqlCe(sqlCeDbPath, false);
            CommonInterfaces.GCHelper.SafeSimpleCollect();

            // perhaps waiting a bit is necessary now, some additional seconds...
            if (SqlCeHelper.CloseAdditionalWaitSeconds > 0)
            {
                // The wait runs only when CloseAdditionalWaitSeconds is positive. It blocks the
                // calling thread for that many seconds.
                System.Threading.Thread.Sleep(TimeSpan.FromSeconds(SqlCeHelper.CloseAdditionalWaitSeconds));
            }

            NorvoFen.RuntimeBase.Files.ProducerFileHelper.MakeOldFile(sqlCeDbPath);
        });
    }

    public IMoveConfiguration Initialize(DbConnectionStringBuilder connectionStringBuilder)
    {
        string connString = connectionStringBuilder.ConnectionString;
        return Initialize(connString);
    }

    public IMoveConfiguration Initialize(SmartConnectionString connectionString)
    {
        ConnectionString = connectionString;
        DataQuerier = new DataSqlQuerier();
        DataQuerier.Initialize(null, connectionString);
        return this;
    }

    public IMoveConfiguration Initialize(string connectionString)
    {
        // Only string input gets the TrustServerCertificate check; builder input gets it too
        // because it passes through here, but a SmartConnectionString passed directly does not.
        var smartConnString = new SmartConnectionString(connectionString).CheckAddSqlServerTrustServerCertificate();
        return Initialize(smartConnString);
    }
}
