/*
 * Copies a project's database into a newly built destination database, either to move a live web
 * project to another database kind or, in backup mode, to write a copy to a given file. Move runs
 * a fixed pipeline. It creates the destination file if one is needed, drops and recreates tables
 * and views from the destination's scripts, and copies every row. It then adds foreign keys and
 * identities, rewrites the project settings and retires the old database. The source and
 * destination IMoveConfiguration objects supply the queriers and scripts, and progress goes out
 * through the optional Action callback. Errors while dropping objects are tolerated up to a
 * per-context count and a total count, both kept on the instance.
 */
#region Using directives
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using ZetaLongPaths;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Base;
using Ralvenor.VoyagerLibrary.Data.MsAccess;
using Ralvenor.VoyagerLibrary.Data.Sql;
using Ralvenor.VoyagerLibrary.Logging;
using Ralvenor.VoyagerLibrary.Tools;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects.Settings;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.ProjectStorage;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBase.Data.VistaDB;
using NorvoFen.LegacyRuntimeBase.Sys;
#endregion

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects.Moving
{
	/// <summary>
	/// Represents a class for moving/converting a project between database or project upgrades.
	/// </summary>
	public class ProjectMover : IDisposable
	{
	    /// <summary>
	    /// Ceiling for tolerated drop errors over the mover's lifetime; handleGlobalDBException
	    /// rethrows once _totalErrorCount passes it, so the 21st ignored-candidate error fails.
	    /// </summary>
	    private const int MaxTotalErrorCount = 20;
        /// <summary>
        /// Error counts keyed by the context argument of handleLocalDBException; deleteAllTables
        /// always passes 0, so foreign key drop errors and table drop errors share one counter.
        /// </summary>
        private readonly Dictionary<int, int> _errorCounts = new Dictionary<int, int>();
        /// <summary>
        /// Set only by the backup constructor; when not empty, createDatabaseFiles uses it instead
        /// of the path derived from the project's config file.
        /// </summary>
        private readonly string _alternativeDestinationFilePath;
	    private readonly WebProjectSettingsConfigurationFile _configSettings;
		private readonly IRuntimeBusinessLogicHost _host;
	    private readonly bool _isBackupMode;
	    private readonly ProjectDatabaseInformationBase _sourceDbi;
	    private readonly IMoveConfiguration _sourceProjectConfiguration;
	    private readonly string _webProjectBaseFolderPath;
	    private IMoveConfiguration _destinationConfiguration;
	    private string _previousConfigFilePath;
	    private WebProject _sourceConfiguration;
	    private int _totalErrorCount;

	    /// <summary>
		/// Creates a new ProjectMover object.
		/// </summary>
		/// <param name="host">The core host</param>
		/// <param name="sourceConfiguration">The configuration for the source.</param>
		/// <param name="destinationConfiguration">The configuration for the destination.</param>
		public ProjectMover(IRuntimeBusinessLogicHost host, WebProject sourceConfiguration, IMoveConfiguration destinationConfiguration)
		{
		    // Live mode: removeOldDatabase will close the source database and let the destination
		    // handle the other databases once the move is done.
		    _isBackupMode = false;

			_host = host;

			_sourceConfiguration = sourceConfiguration;
            _sourceDbi = sourceConfiguration.DatabaseInformation;
            _destinationConfiguration = destinationConfiguration;

			_webProjectBaseFolderPath = sourceConfiguration.ProjectFolderPath.FullName;

			// The source WebProject is wrapped so copyAllTablesData can read it through the same
			// shape as the destination; its script properties and RemoveOtherDatabases throw
			// NotImplementedException, so only its querier is usable.
			_sourceProjectConfiguration = new WebProjectMoveConfiguration(sourceConfiguration);

			_configSettings = sourceConfiguration.SettingsConfigFile;
		}

        /// <summary>
        /// Creates a new ProjectMover object.
        /// </summary>
        /// <param name="sourceConfiguration">The configuration for the source.</param>
        /// <param name="destinationConfiguration">The configuration for the destination.</param>
        /// <param name="destinationFilePath">The destinaton backup file.</param>
        internal ProjectMover(IMoveConfiguration sourceConfiguration, IMoveConfiguration destinationConfiguration, string destinationFilePath)
        {
            // Backup mode leaves _host, the WebProject, _configSettings and the folder path unset,
            // so CloseProject does nothing, adjustProjectConfiguration is skipped and
            // removeOldDatabase returns at once.
            _isBackupMode = true;

            _sourceProjectConfiguration = sourceConfiguration;
            _destinationConfiguration = destinationConfiguration;
            _alternativeDestinationFilePath = destinationFilePath;
        }

        /// <summary>
        /// Gets or sets the action to do while updating.
        /// </summary>
        public MoveProgressAction Action { private get; set; }

	    /// <summary>
		/// Disposes the object.
		/// </summary>
		void IDisposable.Dispose()
		{
			// Disposing the mover also disposes the WebProject given to the public constructor and
			// the destination configuration, so callers must not use either afterwards.
			doDispose();

			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Disposes the object
		/// </summary>
		~ProjectMover()
		{
			doDispose();
		}

        public void CloseProject()
        {
            if (_sourceConfiguration != null)
            {
                // The config file path is saved before closing so ReopenProject can reopen the
                // same project; ReopenProject therefore relies on CloseProject having run first.
                _previousConfigFilePath = _sourceConfiguration.DatabaseInformation.ConfigurationFileSettings.ConfigFilePath;

                _sourceConfiguration.Close(false, true);
            }
        }

        public void ReopenProject()
        {
            WebProjectCloseAndOpenController.ReopenWebproject(_sourceConfiguration, _previousConfigFilePath);
        }



		/// <summary>
		/// Moves the project.
		/// </summary>
		public void Move()
		{
            // Order matters: a file-based destination must exist before its querier can connect,
            // and foreign keys and tables are dropped before the create scripts run.
            createDatabaseFiles(_destinationConfiguration);
            deleteAllTables(_destinationConfiguration);
            createAllTables(_destinationConfiguration);
            deleteAllViews(_destinationConfiguration);
            createAllViews(_destinationConfiguration);
			// Rows are copied before any foreign key exists, so tables can be filled in whatever
			// order GetTableNames returns without referenced rows being present yet.
			copyAllTablesData(_sourceProjectConfiguration, _destinationConfiguration);
            createAllForeignKeys(_destinationConfiguration);
            // Identities come after the copy because replaceRowCounts seeds them from MAX([ID]) +
            // 1 of the rows just inserted.
            createAllIdentities(_destinationConfiguration);
		    adjustProjectConfiguration();
            // Runs last, after the settings have been adjusted; in backup mode it does nothing.
            removeOldDatabase(_destinationConfiguration);
		}

        private void removeOldDatabase(IMoveConfiguration configuration)
        {
            if (_isBackupMode)
                return;
            // The source database is fully closed first so its files are no longer in use when
            // RemoveOtherDatabases handles the project folder.
            WebProjectCloseAndOpenController.FullyCloseDatabase(_host, _sourceDbi);
            configuration.RemoveOtherDatabases(_webProjectBaseFolderPath);
        }

        /// <summary>
        /// Replaces each placeholder of the form {TableName.RowCount} in a script with one more
        /// than that table's highest ID, read from the given configuration's database. For example,
        /// if Pages holds IDs up to 41, '{Pages.RowCount}' becomes '42'. Only tables the querier
        /// lists are checked, so a placeholder naming any other table stays in the text.
        /// </summary>
        private static string replaceRowCounts(string sql, IMoveConfiguration configuration)
        {
            string result = sql;

            string[] tableNames = configuration.DataQuerier.GetTableNames();

            if (tableNames != null)
            {
                foreach (string tableName in tableNames)
                {
                    string fieldName = String.Format("{{{0}.RowCount}}", tableName);

                    if (result.Contains(fieldName))
                    {
                        string replaceValue = String.Format("{0}", ConvertHelper.ToInt32(configuration.DataQuerier.ExecuteValue(String.Format("SELECT MAX([ID]) FROM [{0}]", tableName))) + 1);

                        result = result.Replace(fieldName, replaceValue);
                    }
                }
            }

            return result;
        }

		/// <summary>
		/// The table list comes from the source; tables that are missing from the destination are
		/// skipped inside copyTableData rather than failing.
		/// </summary>
		private void copyAllTablesData(IMoveConfiguration sourceConfiguration, IMoveConfiguration destinationConfiguration)
		{
			notifyProgress(Properties.Resources.ProjectMover_copyAllTablesData_Copying_all_tables_data_);

			string[] tableNames = sourceConfiguration.DataQuerier.GetTableNames();

			if (tableNames != null)
			{
				foreach (string tableName in tableNames)
				{
					// A null message is a progress tick without text, sent once per table and
					// later once per row.
					notifyProgress();

					copyTableData(sourceConfiguration, destinationConfiguration, tableName);
				}
			}

			notifyProgress(Properties.Resources.ProjectMover_copyAllTablesData_Copying_all_tables_data_finished_);
		}

		/// <summary>
		/// Copies every row of one table with a single parameterised INSERT built from the columns
		/// the source and destination share. Source-only columns are dropped, and destination-only
		/// columns are left out of the INSERT. Nothing happens if the destination lacks the table
		/// or the source query returns null.
		/// </summary>
		private void copyTableData(IMoveConfiguration sourceConfiguration, IMoveConfiguration destinationConfiguration, string tableName)
		{
            if (destinationConfiguration.DataQuerier.ContainsTable(tableName))
            {
                notifyProgress(String.Format(Properties.Resources.ProjectMover_copyTableData_Copying_table_data_from_table___0___, tableName));

                // The whole source table is loaded into memory before any row is inserted.
                DataTable sourceTable = sourceConfiguration.DataQuerier.ExecuteTable(String.Format("SELECT * FROM [{0}]", tableName));

                bool doCloseConnection;
                // One destination connection serves the whole table so that IDENTITY_INSERT, which
                // SQL Server keeps per session, applies to the INSERTs; it is closed at the end
                // only if GetConnection reports that the caller must close it.
                IDbConnection connection = destinationConfiguration.DataQuerier.GetConnection(out doCloseConnection);
                try
                {
                    if (sourceTable != null)
                    {
                        if (destinationConfiguration.DataQuerier is AdoNetSqlQuerier)
                        {
                            try
                            {
                                // Allows explicit values in identity columns so copied IDs are
                                // kept; SqlException number 8106 is logged and ignored, and any
                                // other SqlException stops the copy.
                                destinationConfiguration.DataQuerier.ExecuteNonQuery(connection, String.Format("SET IDENTITY_INSERT [{0}] ON", tableName));
                            }
                            catch (SqlException sx)
                            {
                                if (sx.Number == 8106)
                                {
                                    LogCentral.Current.LogInfo(String.Format("Ignoring SQL exception during setting IDENTITY_INSERT for table '{0}' to ON.", tableName), sx);
                                }
                                else
                                {
                                    throw;
                                }
                            }
                        }
                        try
                        {
                            // The destination table is read only for its column set; its rows are
                            // not used.
                            DataTable destinationTable = destinationConfiguration.DataQuerier.ExecuteTable(String.Format("SELECT * FROM [{0}]", tableName));

                            StringBuilder sql = new StringBuilder();

                            sql.AppendFormat("INSERT INTO [{0}] (", tableName);

                            // i counts every source column and j counts only the shared ones: j
                            // decides where commas go, and i names the parameters.
                            int i = 0, j = 0;

                            foreach (DataColumn sourceColumn in sourceTable.Columns)
                            {
                                if (destinationTable.Columns.Contains(sourceColumn.ColumnName))
                                {
                                    if (j > 0)
                                    {
                                        sql.Append(", ");
                                    }

                                    sql.AppendFormat("[{0}]", sourceColumn.ColumnName);

                                    j++;
                                }

                                i++;
                            }

                            sql.Append(") VALUES (");

                            j = 0;
                            i = 0;

                            for (; i < sourceTable.Columns.Count; i++)
                            {
                                DataColumn column = sourceTable.Columns[i];

                                if (destinationTable.Columns.Contains(column.ColumnName))
                                {
                                    if (j > 0)
                                    {
                                        sql.Append(", ");
                                    }

                                    // Parameters are named after the source column position, not
                                    // the shared-column position. With source columns A, B, C and
                                    // only A and C in the destination, the list is (@Field0,
                                    // @Field2), and the per-row loop must number the parameters
                                    // the same way.
                                    sql.AppendFormat("@Field{0}", i);

                                    j++;
                                }
                            }

                            sql.Append(")");

                            foreach (DataRow sourceRow in sourceTable.Rows)
                            {
                                notifyProgress();

                                // A fresh parameter collection is built for each row, while the
                                // SQL text is reused for every row.
                                IAdoNetParameterCollection parameters = destinationConfiguration.DataQuerier.CreateParameterCollection(new DbParameter[0]);

                                i = 0;
                                j = 0;

                                foreach (DataColumn sourceColumn in sourceTable.Columns)
                                {
                                    if (destinationTable.Columns.Contains(sourceColumn.ColumnName))
                                    {
                                        // Values pass through correctValue, so DateTime values
                                        // lose their fractions of a second before insertion.
                                        parameters.Add(destinationConfiguration.DataQuerier.CreateParameter(String.Format("@Field{0}", i), correctValue(sourceRow[sourceColumn.ColumnName])));

                                        j++;
                                    }

                                    i++;
                                }

                                destinationConfiguration.DataQuerier.ExecuteNonQuery(connection, sql.ToString(), parameters);
                            }
                        }
                        finally
                        {
                            // Turned off in finally so the setting is reset even when an INSERT
                            // fails; the same error number 8106 is tolerated here.
                            if (destinationConfiguration.DataQuerier is AdoNetSqlQuerier)
                            {
                                try
                                {
                                    destinationConfiguration.DataQuerier.ExecuteNonQuery(connection, String.Format("SET IDENTITY_INSERT [{0}] OFF", tableName));
                                }
                                catch (SqlException sx)
                                {
                                    if (sx.Number == 8106)
                                    {
                                        LogCentral.Current.LogInfo(String.Format("Ignoring SQL exception during setting IDENTITY_INSERT for table '{0}' to OFF.", tableName), sx);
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
                finally
                {
                    // Only a connection handed over for the caller to close is closed; a shared
                    // connection stays open.
                    if (doCloseConnection)
                    {
                        connection.Close();
                    }
                }
            }
		}

		/// <summary>
		/// Returns a DateTime truncated to whole seconds and any other value unchanged; for example
		/// 12:30:45.678 becomes 12:30:45, and the rebuilt value has DateTimeKind.Unspecified.
		/// Database nulls arrive from DataRow as DBNull.Value, not null, and pass through
		/// unchanged.
		/// </summary>
		private static object correctValue(object o)
		{
			if (o == null)
			{
				return null;
			}

            if (o is DateTime)
            {
                DateTime dateTime = (DateTime)o;

                return new DateTime(
                    dateTime.Year,
                    dateTime.Month,
                    dateTime.Day,
                    dateTime.Hour,
                    dateTime.Minute,
                    dateTime.Second
                    );
            }

			return o;
		}

        /// <summary>
        /// The script is split at GO separators, which are not SQL and would fail if sent as part
        /// of one command, and the pieces are run as a batch.
        /// </summary>
        private void createAllTables(IMoveConfiguration configuration)
		{
            notifyProgress(Properties.Resources.ProjectMover_createAllTables_Creating_destination_tables_);

            string sql = configuration.Sql1Tables;

            configuration.DataQuerier.ExecuteNonQueryBatch(AdoNetSqlQuerier.SplitSqlStatementsOnGO(sql));

            notifyProgress(Properties.Resources.ProjectMover_createAllTables_Creation_of_destination_tables_finished_);
		}

        private void createAllViews(IMoveConfiguration configuration)
        {
            notifyProgress(Properties.Resources.ProjectMover_createAllViews_Creating_destination_views_);

            string sql = configuration.Sql2Views;

            configuration.DataQuerier.ExecuteNonQueryBatch(AdoNetSqlQuerier.SplitSqlStatementsOnGO(sql));

            notifyProgress(Properties.Resources.ProjectMover_createAllViews_Creation_of_destination_views_finished_);
        }

        private void createAllForeignKeys(IMoveConfiguration configuration)
        {
            notifyProgress(Properties.Resources.ProjectMover_createAllForeignKeys_Creating_destination_foreign_keys_);

            // Placeholders are resolved against the destination, which at this point already holds
            // the copied rows.
            string sql = replaceRowCounts(configuration.Sql3ForeignKeys, configuration);

            configuration.DataQuerier.ExecuteNonQueryBatch(AdoNetSqlQuerier.SplitSqlStatementsOnGO(sql));

            notifyProgress(Properties.Resources.ProjectMover_createAllForeignKeys_Creation_of_destination_foreign_keys_finished_);
        }

        private void createAllIdentities(IMoveConfiguration configuration)
        {
            notifyProgress(Properties.Resources.ProjectMover_createAllIdentities_Creating_destination_identities_);

            string sql = replaceRowCounts(configuration.Sql4Identities, configuration);

            configuration.DataQuerier.ExecuteNonQueryBatch(AdoNetSqlQuerier.SplitSqlStatementsOnGO(sql));

            notifyProgress(Properties.Resources.ProjectMover_createAllIdentities_Creation_of_destination_identitites_finished_);
        }

		/// <summary>
		/// Only Access and VistaDB destinations get a file: any existing file at the path is
		/// deleted and replaced by an empty database template. Other queriers, such as SQL Server,
		/// pass through untouched. Without an alternative path, the file path is derived from the
		/// project's config file path.
		/// </summary>
		private void createDatabaseFiles(IMoveConfiguration configuration)
		{
			if (configuration.DataQuerier is AdoNetMsAccessQuerier)
			{
				notifyProgress(Properties.Resources.ProjectMover_createDatabaseFiles_Creating_database_file_);

			    string destinationDatabaseFilePath =
			        String.IsNullOrEmpty(_alternativeDestinationFilePath)
			            ? (new ProjectMoveDatabaseHelper(_configSettings.ConfigFilePath)).MakeAccessMdbFilePath()
			            : _alternativeDestinationFilePath;

				ZlpSafeFileOperations.SafeDeleteFile(destinationDatabaseFilePath);

                ZlpIOHelper.WriteAllBytes(destinationDatabaseFilePath, AccessMdbMoveConfiguration.EmptyMdb);

				notifyProgress(Properties.Resources.ProjectMover_createDatabaseFiles_Creation_of_database_file_finished_);
			}

            if (configuration.DataQuerier is AdoNetVistaDBQuerier)
            {
                notifyProgress(Properties.Resources.ProjectMover_createDatabaseFiles_Creating_database_file_);

                string destinationDatabaseFilePath =
                    String.IsNullOrEmpty(_alternativeDestinationFilePath)
                        ? (new ProjectMoveDatabaseHelper(_configSettings.ConfigFilePath)).MakeVistaDBFilePath()
                        : _alternativeDestinationFilePath;
                
                ZlpSafeFileOperations.SafeDeleteFile(destinationDatabaseFilePath);

                ZlpIOHelper.WriteAllBytes(destinationDatabaseFilePath, VistaDBMoveConfiguration.EmptyVistaDB);

                notifyProgress(Properties.Resources.ProjectMover_createDatabaseFiles_Creation_of_database_file_finished_);
            }
		}

        /// <summary>
        /// Drops every foreign key first and then every table, so no drop is blocked by a
        /// constraint that references the table. The per-context limit is tables squared plus keys
        /// squared; with 10 tables and 5 keys that is 100 + 25 = 125. The global limit of 20
        /// ignored errors usually trips first.
        /// </summary>
        private void deleteAllTables(IMoveConfiguration configuration)
        {
            notifyProgress(Properties.Resources.ProjectMover_deleteAllTables_Deleting_destination_tables_);

            string[] tableNames = configuration.DataQuerier.GetTableNames();

            ForeignKeyInfos[] fkInfos = configuration.GetAllForeignKeys();

            int maxErrorCount = (tableNames == null ? 0 : tableNames.Length * tableNames.Length)
                + (fkInfos == null ? 0 : fkInfos.Length * fkInfos.Length);

            if (fkInfos != null)
            {
                foreach (ForeignKeyInfos fkInfo in fkInfos)
                {
                    notifyProgress();

                    try
                    {
                        // Constraints and tables whose names start with MSys, compared
                        // case-insensitively, are left alone.
                        if (!fkInfo.ConstraintName.StartsWith("MSys", StringComparison.InvariantCultureIgnoreCase)
                            && !fkInfo.TableName.StartsWith("MSys", StringComparison.InvariantCultureIgnoreCase))
                        {
                            configuration.DataQuerier.DropConstraint(fkInfo.TableName, fkInfo.ConstraintName);
                        }
                    }
                    catch (DbException dbx)
                    {
                        // A true result means the error must no longer be ignored, so the original
                        // exception is rethrown with its stack intact.
                        if (handleLocalDBException(maxErrorCount, dbx, 0))
                            throw;
                    }
                }
            }
            if (tableNames != null)
            {
                foreach (string tableName in tableNames)
                {
                    notifyProgress();

                    try
                    {
                        // Tables that no longer exist are skipped instead of raising an error.
                        if (configuration.DataQuerier.ContainsTable(tableName))
                        {
                            configuration.DataQuerier.ExecuteNonQuery(String.Format("DROP TABLE [{0}]", tableName));
                        }
                    }
                    catch (DbException dbx)
                    {
                        if (handleLocalDBException(maxErrorCount, dbx, 0))
                            throw;
                    }
                }
            }

            notifyProgress(Properties.Resources.ProjectMover_deleteAllTables_Deletion_of_destination_tables_finished_);
        }

        private void deleteAllViews(IMoveConfiguration configuration)
        {
            notifyProgress(Properties.Resources.ProjectMover_deleteAllViews_Deleting_destination_views_);

            string[] viewNames = configuration.DataQuerier.GetViewNames();

            if (viewNames != null)
            {
                foreach (string viewName in viewNames)
                {
                    notifyProgress();

                    safeDropView(configuration, viewName);
                }
            }

            notifyProgress(Properties.Resources.ProjectMover_deleteAllViews_Deletion_of_destination_views_finished_);
        }

        /// <summary>
        /// Surrounding brackets are trimmed before the name is wrapped again, so '[v]' gives DROP
        /// VIEW [v] and not [[v]]. Failures are logged and ignored and, unlike table drops, are not
        /// counted against any limit.
        /// </summary>
        private static void safeDropView(IMoveConfiguration configuration, string viewName)
        {
            try
            {
                configuration.DataQuerier.ExecuteNonQuery(String.Format("DROP VIEW [{0}]", viewName.Trim('[', ']')));
            }
            catch (DbException dbx)
            {
                LogCentral.Current.LogInfo(String.Format("Ignoring DbException while dropping view '{0}'.", viewName), dbx);
            }
        }

        /// <summary>
        /// Action is copied to a local first so that setting it to null between the check and the
        /// call cannot cause a NullReferenceException.
        /// </summary>
        private void notifyProgress(string msg = null)
        {
            var action = Action;

            if (action != null)
            {
                action(msg);
            }
        }

	    /// <summary>
	    /// Fields are nulled after disposal so a repeated call does nothing.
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
        /// Skipped when there are no settings, as in backup mode; otherwise the destination
        /// rewrites the project's settings.
        /// </summary>
        private void adjustProjectConfiguration()
        {
            if (_configSettings != null)
            {
                notifyProgress(Properties.Resources.ProjectMover_adjustProjectConfiguration_Adjusting_project_configuration_);

                _destinationConfiguration.AdjustProjectConfiguration(_configSettings);

                notifyProgress(Properties.Resources.ProjectMover_adjustProjectConfiguration_Project_configuration_successfully_adjusted_);
            }
        }

        /// <summary>
        /// Counts the error under context and returns true, meaning rethrow, once that count
        /// exceeds maxErrorCount or the global total exceeds MaxTotalErrorCount; otherwise it logs
        /// and returns false. For example, with maxErrorCount 4 the fifth error in context 0 is
        /// rethrown. The global counter grows only while the local limit has not been hit.
        /// </summary>
        private bool handleLocalDBException(int maxErrorCount, Exception dbx, int context)
        {
            LogCentral.Current.LogError("Caught DbException while upgrading project.", dbx);

            int errorCount;

            // A missing key leaves errorCount at 0, so the first error stores 1.
            _errorCounts.TryGetValue(context, out errorCount);

            errorCount++;

            _errorCounts[context] = errorCount;

            if (errorCount > maxErrorCount)
            {
                LogCentral.Current.LogError(String.Format("Too ({0} of {1} allowed) often caught DbException for moving project. Letting exception pass through now.", errorCount, maxErrorCount), dbx);

                return true;
            }

            if (handleGlobalDBException(dbx))
                return true;

            LogCentral.Current.LogError(String.Format("Ignoring  DbException ({0} of {1} allowed times) for moving project.", errorCount, maxErrorCount), dbx);

            return false;
        }

        /// <summary>
        /// Increments the instance-wide count and returns true from the 21st call on; the count is
        /// never reset.
        /// </summary>
        private bool handleGlobalDBException(Exception dbx)
        {
            LogCentral.Current.LogError("Caught DbException while upgrading project.", dbx);

            _totalErrorCount++;

            if (_totalErrorCount > MaxTotalErrorCount)
            {
                LogCentral.Current.LogError(String.Format("Maximum total error count reached ({0} of {1} allowed) often caught while moving project. Letting exception pass through now.", _totalErrorCount, MaxTotalErrorCount), dbx);

                return true;
            }

            return false;
        }
	}
}
