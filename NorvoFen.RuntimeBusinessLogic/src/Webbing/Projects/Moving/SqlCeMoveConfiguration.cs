/*
 * Move configuration for an SQL CE database. It supplies the five numbered SQL scripts from
 * resources, a querier bound to the given connection string, and a foreign-key list read from
 * INFORMATION_SCHEMA. All Initialize overloads end in the SmartConnectionString overload, which
 * must run before any querier use. Views are reported as unsupported and identity insert as
 * supported. Legacy converter mode has no effect here.
 */
using System;
using System.Data;
using System.Data.Common;
using NorvoFen.Data;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Base;
using NorvoFen.Data.Abstract;
using NorvoFen.Data.SqlCe;
using NorvoFen.RuntimeBusinessLogic.Properties;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects.Settings;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Projects.Moving;

public class SqlCeMoveConfiguration : IMoveConfiguration
{
    public static byte[] EmptySqlCe => Resources.EmptySqlCe;

    public string Sql1Tables => Resources.Str_ProjectMover_SqlCe_1_Tables;

    public string Sql2Views => Resources.Str_ProjectMover_SqlCe_2_Views;

    public string Sql3ForeignKeys => Resources.Str_ProjectMover_SqlCe_3_ForeignKeys;

    public string Sql4Identities => Resources.Str_ProjectMover_SqlCe_4_Identities;

    public string Sql5Indexes => Resources.Str_ProjectMover_SqlCe_5_Indexes;

    void IDisposable.Dispose() { }

    public SmartConnectionString ConnectionString { get; private set; }

    public IDataQuerier DataQuerier { get; private set; }

    public bool SupportsViews => false;

    public bool SupportsIdentityInsert => true;

    public void SetLegacyConverterMode(bool isLegacyConverterMode)
    {
        // do nothing here!
    }

    /// <summary>
    /// Returns one entry per constraint row, ordered by constraint name. The array is empty when
    /// the querier is null, for example before Initialize, or when the query finds no rows.
    /// </summary>
    public ForeignKeyInfos[] GetAllForeignKeys()
    {
        DataTable dt = DataQuerier?.ExecuteTable("SELECT * \r\n                FROM INFORMATION_SCHEMA.TABLE_CONSTRAINTS\r\n                WHERE CONSTRAINT_TYPE='FOREIGN KEY'\r\n                ORDER BY CONSTRAINT_NAME");

        var infos = new System.Collections.Generic.List<ForeignKeyInfos>();

        if (dt != null)
        {
            foreach (DataRow row in dt.Rows)
            {
                var fkInfo = new ForeignKeyInfos
                {
                    TableName = DBHelper.ReadFieldString(row["TABLE_NAME"]),
                    ConstraintName = DBHelper.ReadFieldString(row["CONSTRAINT_NAME"]),
                };
                infos.Add(fkInfo);
            }
        }

        return infos.ToArray();
    }

    /// <summary>
    /// Clears the alternative provider name and connection string and resets the pool-guard usage,
    /// then persists the result through Store.
    /// </summary>
    public void AdjustProjectConfiguration(WebProjectSettingsConfigurationFile configSettings)
    {
        // do nothing special, simply the default using SQL CE
        configSettings.AlternativeConnectionStringProviderName = null;
        configSettings.RawAlternativeConnectionString = null;
        configSettings.UseConnectionPoolGuard = ConnectionPoolGuardUsage.Default;
        configSettings.Store();
    }

    /// <summary>
    /// Only closes the pooled SQL CE connections. The folder path is not used and no files are
    /// touched.
    /// </summary>
    public void RemoveOtherDatabases(string webProjectFolderPath)
    {
        ProjectStorage.ConnectionPoolGuardingSqlCeConnection.CloseAll();
    }

    /// <summary>
    /// Converts the builder to its plain string, which then goes through the string overload into a
    /// SmartConnectionString.
    /// </summary>
    public IMoveConfiguration Initialize(DbConnectionStringBuilder connectionStringBuilder)
    {
        string connString = connectionStringBuilder.ConnectionString;
        return Initialize(connString);
    }

    public IMoveConfiguration Initialize(SmartConnectionString connectionString)
    {
        ConnectionString = connectionString;
        // Creates a new querier on every call, replacing any earlier one, and initializes it with
        // a null first argument.
        DataQuerier = new DataSqlCeQuerier();
        DataQuerier.Initialize(null, connectionString);
        return this;
    }

    public IMoveConfiguration Initialize(string connectionString)
    {
        var smartConnString = new SmartConnectionString(connectionString);
        return Initialize(smartConnString);
    }
}
