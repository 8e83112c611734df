/*
 * Copies a project database's schema and data from a source configuration into a destination
 * configuration, which may be SQL Server or SQL Server Compact. Move runs a fixed pipeline: create
 * a Compact file if needed, drop and recreate destination tables (and views where supported), copy
 * every row, then add foreign keys, identities and indexes, adjust the project configuration and,
 * outside backup mode, close the source and remove other databases. One constructor moves an open
 * WebProject; the other, backup mode, works from two configurations and file paths. CloseProject
 * and ReopenProject share the remembered config file path and user name, and ReopenProject
 * disposes the mover's configurations before reopening.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlServerCe;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.Data.SqlClient;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.CommonInterfaces;
using Ralvenor.VoyagerLibrary.Data.Base;
using NorvoFen.Data.Abstract;
using Ralvenor.VoyagerLibrary.Data.Base;
using Ralvenor.VoyagerLibrary.Data.Common;
using Ralvenor.VoyagerLibrary.Data.Sql;
using NorvoFen.Data.Sql;
using NorvoFen.Data.SqlCe;
using NorvoFen.RuntimeBase.ThreadPooling;
using NorvoFen.RuntimeBusinessLogic.Properties;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects.Settings;
using NorvoFen.RuntimeBusinessLogic.Webbing.ProjectStorage;
using ZetaShortPaths;

// ReSharper disable ConvertClosureToMethodGroup

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Projects.Moving;

/// <summary>
/// Progress callback; a null message is sent once per table and once per copied row as a tick
/// without text.
/// </summary>
public delegate void MoveProgressAction(string? msg);

public class ProjectMover : IDisposable
{
    /// <summary>
    /// Cap on database errors counted across all contexts by handleGlobalDBException; the 21st such
    /// error is rethrown.
    /// </summary>
    private const int MaxTotalErrorCount = 20;
    /// <summary>
    /// Backup-mode path for the Compact file; when null or empty, createDatabaseFiles derives the
    /// path from the config file instead.
    /// </summary>
    private readonly string? _alternativeDestinationFilePath;
    private readonly WebProjectSettingsConfigurationFile? _configSettings;

    /// <summary>
    /// Error counts per context key; every caller here passes context 0.
    /// </summary>
    private readonly Dictionary<int, int> _errorCounts = new Dictionary<int, int>();
    /// <summary>
    /// True only for the second constructor; removeOldDatabase does nothing when set.
    /// </summary>
    private readonly bool _isBackupMode;
    private string? _previousCurrentUserSamName;
    /// <summary>
    /// Set only by the project constructor; removeOldDatabase falls back to it once
    /// _sourceConfiguration has been nulled by doDispose.
    /// </summary>
    private readonly ProjectDatabaseInformationBase? _sourceDbi;
    private readonly IMoveConfiguration _sourceProjectConfiguration;
    private readonly string? _webProjectBaseFolderPath;
    /// <summary>
    /// Disposed and nulled by doDispose, after which Move cannot be used.
    /// </summary>
    private IMoveConfiguration? _destinationConfiguration;
    private string? _previousConfigFilePath;
    /// <summary>
    /// Null in backup mode and after doDispose; CloseProject and removeOldDatabase check for this.
    /// </summary>
    private WebProject? _sourceConfiguration;
    private int _totalErrorCount;

    /// <summary>
    /// Move mode: the project itself is wrapped as the source configuration, and its base folder
    /// path is later handed to RemoveOtherDatabases.
    /// </summary>
    public ProjectMover(WebProject sourceConfiguration, IMoveConfiguration destinationConfiguration)
    {
        _isBackupMode = false;
        _sourceConfiguration = sourceConfiguration;
        _sourceDbi = sourceConfiguration.DatabaseInformation;
        _destinationConfiguration = destinationConfiguration;
        _webProjectBaseFolderPath = sourceConfiguration.BaseFolderPath.FullName;
        _sourceProjectConfiguration = new WebProjectMoveConfiguration(sourceConfiguration);
        _configSettings = sourceConfiguration.SettingsConfigFile;
    }

    /// <summary>
    /// Backup mode: no WebProject is kept, so _sourceDbi and _webProjectBaseFolderPath stay null
    /// and the source is never closed or removed. A null configFilePath is passed on to Create as a
    /// null FileInfo.
    /// </summary>
    public ProjectMover(IMoveConfiguration sourceConfiguration, IMoveConfiguration destinationConfiguration,
        string? destinationFilePath, string? configFilePath)
    {
        _isBackupMode = true;
        _sourceProjectConfiguration = sourceConfiguration;
        _destinationConfiguration = destinationConfiguration;
        _configSettings = WebProjectSettingsConfigurationFileExtensions.Create(
            configFilePath == null ? null : new FileInfo(configFilePath));
        _alternativeDestinationFilePath = destinationFilePath;
    }

    /// <summary>
    /// Write-only from outside; notifyProgress is the only reader.
    /// </summary>
    public MoveProgressAction? Action { private get; set; }

    #region IDisposable Members

    /// <summary>
    /// Explicit implementation, so callers must cast to IDisposable or use a using statement to
    /// dispose.
    /// </summary>
    void IDisposable.Dispose()
    {
        doDispose();
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// The finalizer runs the same doDispose, which disposes the held configurations.
    /// </summary>
    ~ProjectMover()
    {
        doDispose();
    }

    #endregion

    /// <summary>
    /// Records the config file path and current user name before closing, so ReopenProject can
    /// restore both; in backup mode nothing happens and both stay null.
    /// </summary>
    public void CloseProject()
    {
        if (_sourceConfiguration != null)
        {
            _previousConfigFilePath = _sourceConfiguration.DatabaseInformation
                ?.ConfigurationFileSettings.ConfigFilePath;
            _previousCurrentUserSamName = _sourceConfiguration.SettingsGeneral?.CurrentUserSamName;
            _sourceConfiguration.Close(WaitFinishedInfo.MainGroup, false);
        }
    }

    public void ReopenProject()
    {
        // The reference is taken before doDispose disposes the project and nulls the field, so the
        // same object can still be reopened.
        WebProject? wp = _sourceConfiguration;
        doDispose();


        EventHandler<WebProjectCheckOpenEventArgs>? handler = null;
        // A CheckOpen handler is registered only when CloseProject saved a non-blank user name.
        if (wp != null && !string.IsNullOrWhiteSpace(_previousCurrentUserSamName))
        {
            // On open, the handler puts the saved user name back into the project's general
            // settings and marks the check as passed.
            handler = (sender, args) =>
            {
                if (sender is WebProject webProject)
                {
                    webProject.SettingsGeneral.CurrentUserSamName = _previousCurrentUserSamName;
                }
                args.Success = true;
            };
            wp.Events.CheckOpen.Add(handler);
        }
        
        try
        {
            WebProjectCloseAndOpenController.ReopenWebProject(wp, _previousConfigFilePath);
        }
        finally
        {
            // The handler is removed in finally so it cannot fire on later opens of the same
            // project, even if reopening throws.
            if (wp != null && handler != null)
            {
                wp.Events.CheckOpen.Remove(handler);
            }
        }
    }

    /// <summary>
    /// The order matters: tables are dropped before being recreated, and data is copied before
    /// foreign keys, identities and indexes are added, so inserts are not checked against
    /// constraints and the row-count placeholders see the copied IDs.
    /// </summary>
    public void Move()
    {
        // Only a Compact destination gets a fresh file; for SQL Server this step does nothing.
        createDatabaseFiles(_destinationConfiguration);

        deleteAllTables(_destinationConfiguration);
        createAllTables(_destinationConfiguration);

        if (_destinationConfiguration.SupportsViews)
        {
            deleteAllViews(_destinationConfiguration);
            createAllViews(_destinationConfiguration);
        }

        copyAllTablesData(_sourceProjectConfiguration, _destinationConfiguration);

        createAllForeignKeys(_destinationConfiguration);
        createAllIdentities(_destinationConfiguration);
        createAllIndexes(_destinationConfiguration);

        // The configuration is adjusted before the old database is removed, so the project points
        // at the new one first.
        adjustProjectConfiguration();

        removeOldDatabase(_destinationConfiguration);
    }

    private void removeOldDatabase(IMoveConfiguration? configuration)
    {
        if (!_isBackupMode)
        {
            // The source configuration is disposed before the project or database is fully closed
            // and other databases are removed.
            _sourceProjectConfiguration.Dispose();
            if (_sourceConfiguration != null)
            {
                WebProjectCloseAndOpenController.FullyCloseWebProject(_sourceConfiguration,
                    new WebProjectCloseAndOpenController.CloseInfo { CloseSimilarDBs = true });
            }
            else
            {
                // Reached in move mode after _sourceConfiguration was nulled, using the database
                // information captured at construction.
                WebProjectCloseAndOpenController.FullyCloseDatabase(_sourceDbi, false,
                    new WebProjectCloseAndOpenController.CloseInfo { CloseSimilarDBs = true });
            }

            // The destination configuration removes the databases in the project base folder other
            // than its own.
            configuration.RemoveOtherDatabases(_webProjectBaseFolderPath);
        }
    }

    /// <summary>
    /// Replaces each placeholder of the form {Table.RowCount} with the table's MAX(ID) plus one,
    /// queried from the configuration's own database. For example, if table Page has a highest ID
    /// of 41, "{Page.RowCount}" becomes "42". Tables whose placeholder is absent are not queried.
    /// </summary>
    private static string replaceRowCounts(string sql, IMoveConfiguration configuration)
    {
        string t = sql;
        string[] tablesNames = configuration.DataQuerier.GetTableNames();
        if (tablesNames != null)
        {
            foreach (string tableName in tablesNames)
            {
                string      key   = "{" + tableName + ".RowCount}";
                if (t.Contains(key))
                {
                    string value = $"{ConvertHelper.ToInt32(configuration.DataQuerier?.ExecuteValue("SELECT MAX([ID]) FROM [" + tableName + "]")) + 1}";
                    t = t.Replace(key, value);
                }
            }
        }

        return t;
    }

    /// <summary>
    /// Table names come from the source; tables missing in the destination are skipped inside
    /// copyTableData.
    /// </summary>
    private void copyAllTablesData(IMoveConfiguration sourceConfiguration,
        IMoveConfiguration destinationConfiguration)
    {
        notifyProgress(
            Resources.ProjectMover_copyAllTablesData_Copying_all_tables_data_);

        string[] tablesNames = sourceConfiguration.DataQuerier.GetTableNames();
        if (tablesNames != null)
        {
            foreach (string tableName in tablesNames)
            {
                notifyProgress(null);
                copyTableData(sourceConfiguration, destinationConfiguration, tableName);
            }
        }

        notifyProgress(
            Resources.ProjectMover_copyAllTablesData_Copying_all_tables_data_finished_);
    }

    /// <summary>
    /// Holds the destination lock and swaps in a dedicated, already opened connection, so that SET
    /// IDENTITY_INSERT, all inserts and the reset run in one session, since that setting applies
    /// per session in SQL Server. The previous connection provider is restored in the outer finally
    /// even on failure.
    /// </summary>
    private void copyTableData(IMoveConfiguration sourceConfiguration,
        IMoveConfiguration destinationConfiguration, string tableName)
    {
        // Tables named here, matched exactly, never get IDENTITY_INSERT toggled.
        string[] tablesWithNoIdentities = {"ArticleStyle", "DatabaseStyle", "PageIndexKeyword"};

        if (destinationConfiguration.DataQuerier.ContainsTable(tableName))
        {
            using (new DataLockGuard(destinationConfiguration.DataQuerier.LockObject))
            {
                IExternalConnectionProvider? oldConnProv =
                    destinationConfiguration.DataQuerier.ExternalConnectionProvider;
                try
                {
                    using (var connProv = createConn(destinationConfiguration.DataQuerier))
                    {
                        destinationConfiguration.DataQuerier.ExternalConnectionProvider =
                            connProv;

                        notifyProgress(
                            string.Format(Resources.CopyTableDataFrom, tableName));
                        DataTable? tableData =
                            sourceConfiguration.DataQuerier?.ExecuteTable(
                                "SELECT * FROM [" + tableName + "]");
                        if (tableData != null)
                        {
                            // Explicit ID values can only be inserted into identity columns while
                            // IDENTITY_INSERT is on, so copied IDs keep their source values.
                            if (destinationConfiguration.SupportsIdentityInsert &&
                                wantIdentity(tablesWithNoIdentities, tableName))
                            {
                                try
                                {
                                    destinationConfiguration.DataQuerier?.ExecuteNonQuery(
                                        "SET IDENTITY_INSERT [" + tableName + "] ON");
                                }
                                catch (SqlException ex)
                                {
                                    // Error 8106 is logged and ignored; any other SQL error aborts
                                    // the copy of this table.
                                    if (ex.Number == 8106 /* Table already has an identity column */)
                                    {
                                        LogAndTraceHelper.LogInfo(ex,
                                            "Ignoring SQL exception during setting IDENTITY_INSERT for table „" +
                                            tableName + "“ to ON.");
                                    }
                                    else
                                    {
                                        throw;
                                    }
                                }
                            }

                            try
                            {
                                // The destination table is read only for its column set; source
                                // columns it lacks are left out of the INSERT.
                                DataTable? destinationTable =
                                    destinationConfiguration.DataQuerier?.ExecuteTable(
                                        "SELECT * FROM [" + tableName + "]");

                                // Builds one parameterized INSERT for the whole table. With source
                                // columns ID, Name, Obsolete and a destination without Obsolete,
                                // the result is "INSERT INTO [T] ([ID], [Name]) VALUES (@Field0,
                                // @Field1)".
                                StringBuilder sb = new StringBuilder();
                                sb.AppendFormat("INSERT INTO [{0}] (", tableName);
                                int fieldIndex = 0;
                                int fieldCount = 0;
                                foreach (DataColumn dc in tableData.Columns)
                                {
                                    if (destinationTable != null && destinationTable.Columns.Contains(dc.ColumnName))
                                    {
                                        if (fieldCount > 0) sb.Append(@", ");
                                        sb.AppendFormat("[{0}]", dc.ColumnName);
                                        fieldCount++;
                                    }

                                    fieldIndex++;
                                }

                                sb.Append(") VALUES (");
                                fieldCount = 0;
                                fieldIndex = 0;
                                // Placeholder names use the source column index, not the position
                                // in the INSERT, so gaps can occur: if the destination lacked Name
                                // instead, the values would be @Field0, @Field2.
                                for (; fieldIndex < tableData.Columns.Count; fieldIndex++)
                                {
                                    DataColumn? dc = tableData.Columns[fieldIndex];
                                    if (destinationTable != null && destinationTable.Columns.Contains(dc.ColumnName))
                                    {
                                        if (fieldCount > 0) sb.Append(@", ");
                                        sb.AppendFormat(@"@Field{0}", fieldIndex);
                                        fieldCount++;
                                    }
                                }

                                sb.Append(@")");

                                // Each row is inserted by its own statement with a fresh parameter
                                // collection.
                                foreach (DataRow tableRow in tableData.Rows)
                                {
                                    notifyProgress(null);

                                    IAdoNetParameterCollection? list =
                                        destinationConfiguration.DataQuerier?.CreateParameterCollection();

                                    fieldIndex = 0;
                                    fieldCount = 0;
                                    foreach (DataColumn dc in tableData.Columns)
                                    {
                                        if (destinationTable != null && destinationTable.Columns.Contains(dc.ColumnName))
                                        {
                                            // Must use the same source-index naming as the VALUES
                                            // list built above, or the parameters will not bind.
                                            string paramName = "@Field" + fieldIndex;
                                            list?.Add(destinationConfiguration.DataQuerier
                                                .CreateParameter(paramName, correctValue(tableRow[dc.ColumnName])));
                                            fieldCount++;
                                        }

                                        fieldIndex++;
                                    }

                                    destinationConfiguration.DataQuerier?.ExecuteNonQuery(sb.ToString(), list);
                                }
                            }
                            finally
                            {
                                // Runs in finally so IDENTITY_INSERT is switched off even when an
                                // insert fails, with the same 8106 tolerance as switching it on.
                                if (destinationConfiguration.SupportsIdentityInsert &&
                                    wantIdentity(tablesWithNoIdentities, tableName))
                                {
                                    try
                                    {
                                        destinationConfiguration.DataQuerier?.ExecuteNonQuery(
                                            "SET IDENTITY_INSERT [" + tableName + "] OFF");
                                    }
                                    catch (SqlException ex)
                                    {
                                        if (ex.Number == 8106 /* Table already has an identity column */)
                                        {
                                            LogAndTraceHelper.LogInfo(ex,
                                                "Ignoring SQL exception during setting IDENTITY_INSERT for table „" +
                                                tableName + "“ to OFF.");
                                        }
                                        else
                                        {
                                            throw;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                finally
                {
                    if (destinationConfiguration.DataQuerier != null)
                    {
                        destinationConfiguration.DataQuerier.ExternalConnectionProvider = oldConnProv;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Opens a new connection of the querier's own type with its connection string; the provider
    /// opens it in its constructor. Queriers of any other type throw ArgumentOutOfRangeException.
    /// </summary>
    private MyExternalConnectionProvider createConn(IDataQuerier dq)
    {
        return dq switch
        {
            DataSqlQuerier => new MyExternalConnectionProvider(new SqlConnection
                {ConnectionString = dq.ConnectionString.ConnectionString}),
            DataSqlCeQuerier => new MyExternalConnectionProvider(new SqlCeConnection
                {ConnectionString = dq.ConnectionString.ConnectionString}),
            _ => throw new ArgumentOutOfRangeException()
        };
    }

    /// <summary>
    /// Case-sensitive exact comparison; returns false only for names in the exclusion list.
    /// </summary>
    private static bool wantIdentity(IEnumerable<string> noIdentitiesTables, string tableName)
    {
        return !noIdentitiesTables.Any(t => t.Equals(tableName));
    }

    /// <summary>
    /// Truncates DateTime values to whole seconds and leaves the Kind unspecified; for example
    /// 12:30:45.678 becomes 12:30:45.000. All other values pass through unchanged.
    /// </summary>
    private static object? correctValue(object? o)
    {
        return o switch
        {
            DateTime t => new DateTime(t.Year, t.Month, t.Day, t.Hour, t.Minute, t.Second),
            _ => o
        };
    }

    /// <summary>
    /// The script is split on GO separators with the SQL Server querier's static helper, whatever
    /// the destination type, and run as one batch.
    /// </summary>
    private void createAllTables(IMoveConfiguration configuration)
    {
        notifyProgress(Resources.ProjectMover_createAllTables_Creating_destination_tables_);
        string[] sqlStatements =
            BaseQuerier<SqlCommand, SqlConnection, SqlDataAdapter, SqlParameter>.SplitSqlStatementsOnGO(
                configuration.Sql1Tables!);
        configuration.DataQuerier.ExecuteNonQueryBatch(sqlStatements);
        notifyProgress(Resources.ProjectMover_createAllTables_Creation_of_destination_tables_finished_);
    }

    private void createAllViews(IMoveConfiguration configuration)
    {
        notifyProgress(Resources.ProjectMover_createAllViews_Creating_destination_views_);
        string? sql = configuration.Sql2Views;
        configuration.DataQuerier.ExecuteNonQueryBatch(
            BaseQuerier<SqlCommand, SqlConnection, SqlDataAdapter, SqlParameter>.SplitSqlStatementsOnGO(sql));
        notifyProgress(Resources.ProjectMover_createAllViews_Creation_of_destination_views_finished_);
    }

    /// <summary>
    /// Row-count placeholders are resolved against the destination after the data copy, so they
    /// reflect the copied IDs.
    /// </summary>
    private void createAllForeignKeys(IMoveConfiguration configuration)
    {
        notifyProgress(Resources.ProjectMover_createAllForeignKeys_Creating_destination_foreign_keys_);
        string sql = replaceRowCounts(configuration.Sql3ForeignKeys!, configuration);
        configuration.DataQuerier.ExecuteNonQueryBatch(
            BaseQuerier<SqlCommand, SqlConnection, SqlDataAdapter, SqlParameter>.SplitSqlStatementsOnGO(sql));
        notifyProgress(Resources.ProjectMover_createAllForeignKeys_Creation_of_destination_foreign_keys_finished_);
    }

    private void createAllIdentities(IMoveConfiguration configuration)
    {
        notifyProgress(Resources.ProjectMover_createAllIdentities_Creating_destination_identities_);
        string sql = replaceRowCounts(configuration.Sql4Identities!, configuration);
        configuration.DataQuerier.ExecuteNonQueryBatch(
            BaseQuerier<SqlCommand, SqlConnection, SqlDataAdapter, SqlParameter>.SplitSqlStatementsOnGO(sql));
        notifyProgress(Resources.ProjectMover_createAllIdentities_Creation_of_destination_identitites_finished_);
    }

    private void createAllIndexes(IMoveConfiguration configuration)
    {
        notifyProgress(Resources.ProjectMover_createAllIdentities_Creating_destination_indexes__);
        string sql = replaceRowCounts(configuration.Sql5Indexes!, configuration);
        configuration.DataQuerier.ExecuteNonQueryBatch(
            BaseQuerier<SqlCommand, SqlConnection, SqlDataAdapter, SqlParameter>.SplitSqlStatementsOnGO(sql));
        notifyProgress(Resources.ProjectMover_createAllIdentities_Creation_of_destination_indexes_finished_);
    }

    /// <summary>
    /// For a Compact destination, any existing file at the target path is deleted and replaced by
    /// the bytes of the empty database template.
    /// </summary>
    private void createDatabaseFiles(IMoveConfiguration configuration)
    {
        if (configuration.DataQuerier is DataSqlCeQuerier)
        {
            notifyProgress(Resources.ProjectMover_createDatabaseFiles_Creating_database_file_);
            string filePath = string.IsNullOrEmpty(_alternativeDestinationFilePath)
                ? new ProjectMoveDatabaseHelper(_configSettings!.ConfigFilePath!).MakeSqlCeFilePath()
                : _alternativeDestinationFilePath;

            ZspSafeFileOperations.SafeDeleteFile(filePath);
            File.WriteAllBytes(filePath, SqlCeMoveConfiguration.EmptySqlCe);
            notifyProgress(Resources.ProjectMover_createDatabaseFiles_Creation_of_database_file_finished_);
        }
    }

    /// <summary>
    /// Foreign keys are dropped before tables so that no table is kept from being dropped by a
    /// reference to it. The per-context error limit is tables squared plus keys squared; with 10
    /// tables and 4 keys that is 100 + 16 = 116.
    /// </summary>
    private void deleteAllTables(IMoveConfiguration configuration)
    {
        notifyProgress(Resources.ProjectMover_deleteAllTables_Deleting_destination_tables_);
        string[]? tableNames = configuration.DataQuerier.GetTableNames();
        ForeignKeyInfos[]? foreignKeys = configuration.GetAllForeignKeys();
        int count = (tableNames?.Length * tableNames?.Length ?? 0) + (foreignKeys?.Length * foreignKeys?.Length ?? 0);
        if (foreignKeys != null)
        {
            foreach (ForeignKeyInfos fk in foreignKeys)
            {
                notifyProgress(null);
                try
                {
                    // Constraints and tables whose names start with MSys, in any case, are left
                    // alone.
                    if (!fk.ConstraintName.StartsWith("MSys", StringComparison.InvariantCultureIgnoreCase) &&
                        !fk.TableName.StartsWith("MSys", StringComparison.InvariantCultureIgnoreCase))
                    {
                        configuration.DataQuerier.DropConstraint(fk.TableName, fk.ConstraintName);
                    }
                }
                catch (DbException dbx)
                {
                    // A true result means a limit was exceeded and the exception is rethrown;
                    // otherwise the error is logged and the loop continues.
                    if (handleLocalDBException(count, dbx, 0))
                    {
                        throw;
                    }
                }
            }
        }

        if (tableNames != null)
        {
            foreach (string tableName in tableNames)
            {
                notifyProgress(null);
                try
                {
                    // Only tables that still exist are dropped.
                    if (configuration.DataQuerier != null && configuration.DataQuerier.ContainsTable(tableName))
                    {
                        configuration.DataQuerier?.ExecuteNonQuery("DROP TABLE [" + tableName + "]");
                    }
                }
                catch (DbException dbx)
                {
                    if (handleLocalDBException(count, dbx, 0))
                    {
                        throw;
                    }
                }
            }
        }

        notifyProgress(Resources.ProjectMover_deleteAllTables_Deletion_of_destination_tables_finished_);
    }

    /// <summary>
    /// Views are dropped one by one through safeDropView, so one failing view does not stop the
    /// rest.
    /// </summary>
    private void deleteAllViews(IMoveConfiguration configuration)
    {
        notifyProgress(Resources.ProjectMover_deleteAllViews_Deleting_destination_views_);
        string[] viewNames = configuration.DataQuerier.GetViewNames();
        if (viewNames != null)
        {
            foreach (string viewName in viewNames)
            {
                notifyProgress(null);

                safeDropView(configuration, viewName);
            }
        }

        notifyProgress(Resources.ProjectMover_deleteAllViews_Deletion_of_destination_views_finished_);
    }

    private static void safeDropView(IMoveConfiguration configuration, string viewName)
    {
        try
        {
            // Surrounding brackets are stripped and added back, so names given with or without
            // brackets both work.
            configuration.DataQuerier?.ExecuteNonQuery("DROP VIEW [" + viewName.Trim('[', ']') + "]");
        }
        catch (DbException dbx)
        {
            // View drop errors are only logged and do not count toward either error limit.
            LogAndTraceHelper.LogInfo(dbx, "Ignoring DbException while dropping view „" + viewName + "“.");
        }
    }

    private void notifyProgress(string? msg = null)
    {
        Action?.Invoke(msg);
    }

    /// <summary>
    /// Nulling each field after disposing it makes repeated calls, such as ReopenProject followed
    /// by the finalizer, dispose nothing twice.
    /// </summary>
    private void doDispose()
    {
        if (_sourceConfiguration != null)
        {
            ((IDisposable)_sourceConfiguration).Dispose();
            _sourceConfiguration = null;
        }

        if (_destinationConfiguration != null)
        {
            _destinationConfiguration.Dispose();
            _destinationConfiguration = null;
        }
    }

    /// <summary>
    /// Skipped when no config settings exist.
    /// </summary>
    private void adjustProjectConfiguration()
    {
        if (_configSettings != null)
        {
            notifyProgress(Resources.ProjectMover_adjustProjectConfiguration_Adjusting_project_configuration_);
            _destinationConfiguration!.AdjustProjectConfiguration(_configSettings);
            notifyProgress(Resources.ProjectMover_adjustProjectConfiguration_Project_configuration_successfully_adjusted_);
        }
    }

    /// <summary>
    /// Returns true when the caller should rethrow. The count for this context is raised first;
    /// when it exceeds maxErrorCount, the exception passes. Otherwise the global total is raised
    /// and checked, so with a local limit of 116 the global cap of 20 is usually hit first, on the
    /// 21st error.
    /// </summary>
    private bool handleLocalDBException(int maxErrorCount, Exception dbx, int context)
    {
        LogAndTraceHelper.LogError(dbx, "Caught DbException while upgrading project.");
        _errorCounts.TryGetValue(context, out int count);
        count++;
        _errorCounts[context] = count;
        if (count > maxErrorCount)
        {
            LogAndTraceHelper.LogError(dbx,
                $"Too ({count} of {maxErrorCount} allowed) often caught " +
                $"DbException for moving project. Letting exception pass through now.");
            return true;
        }

        if (handleGlobalDBException(dbx))
            return true;

        LogAndTraceHelper.LogError(dbx,
            $"Ignoring  DbException ({count} of {maxErrorCount} allowed " + "times) for moving project.");

        return false;
    }

    /// <summary>
    /// Counts every error passed to it across all contexts and returns true once the total exceeds
    /// MaxTotalErrorCount.
    /// </summary>
    private bool handleGlobalDBException(Exception dbx)
    {
        LogAndTraceHelper.LogError(dbx, "Caught DbException while upgrading project.");

        _totalErrorCount++;
        if (_totalErrorCount > MaxTotalErrorCount)
        {
            LogAndTraceHelper.LogError(dbx,
                $"Maximum total error count reached ({_totalErrorCount} of {MaxTotalErrorCount} allowed) " +
                $"often caught while moving project. Letting exception pass through now.");
            return true;
        }

        return false;
    }

    /// <summary>
    /// Hands one owned connection to a querier while it is installed as its external provider. It
    /// supplies no lock object, and both Dispose and the finalizer dispose the connection.
    /// </summary>
    private sealed class MyExternalConnectionProvider : IExternalConnectionProvider, IDisposable
    {
        private IDbConnection? _conn;

        public MyExternalConnectionProvider(IDbConnection conn)
        {
            _conn = conn;
            // The connection is opened here, so an open failure throws in createConn before the
            // destination's provider is replaced.
            _conn.Open();
        }

        ~MyExternalConnectionProvider()
        {
            _conn?.Dispose();
            _conn = null;
        }

        #region IExternalConnectionProvider Members

        IDbConnection? IExternalConnectionProvider.GetConnection()
        {
            return _conn;
        }

        object? IExternalConnectionProvider.GetLockObject()
        {
            return null;
        }

        #endregion

        #region IDisposable Members

        void IDisposable.Dispose()
        {
            _conn?.Dispose();
            _conn = null;
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
