using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Ralvenor.VoyagerLibrary.Data.Caching;
using Ralvenor.VoyagerLibrary.Data.Common;

namespace Ralvenor.VoyagerLibrary.Data.Base
{
	/// <summary>
	/// Runs SQL with its parameters on one ADO.NET provider and returns tables, rows, values and row counts.
	/// Reads that name a <see cref="DataCacheInformation"/> are answered from the <see cref="CacheManager"/>
	/// when it holds them; writes that name one drop the cached results of their related objects.
	/// A provider derives from this class with its command, connection, adapter and parameter types.
	/// </summary>
	public abstract class AdoNetBaseQuerier<TDbCommand, TDbConnection, TDbDataAdapter, TDbParameter> :
		IAdoNetQuerier, IAdoNetParameterCreator
		where TDbCommand : DbCommand, new()
		where TDbConnection : DbConnection, new()
		where TDbDataAdapter : DbDataAdapter, new()
		where TDbParameter : DbParameter, new()
	{
		[ThreadStatic]
		private static bool _lockNotWanted;

		private static readonly Regex GoSplitter = new Regex(@"^\s*GO\s*;?\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase);

		#region Properties

		public SmartConnectionString ConnectionString { get; set; }

		public DataCacheManager CacheManager { get; set; }

		/// <summary>Seconds a command may run; 0 or less keeps the provider's default.</summary>
		public int CommandTimeoutSeconds { get; set; }

		public int NumberOfPerformedQueries { get; set; }

		public int NumberOfQueriesFromCache { get; set; }

		public int NumberOfQueriesFromDatabase { get; set; }

		/// <summary>The object that serializes the use of this querier, or null where the provider needs none.</summary>
		public virtual object LockObject { get; set; }

		/// <summary>Whether the SQL of the queriers of this provider is written to the trace.</summary>
		public static bool WantTrace { get; set; }

		public abstract string QuotePrefix { get; }

		public abstract string QuoteSuffix { get; }

		#endregion

		#region Events

		/// <summary>Raised when a query fails; the handler chooses whether to retry it.</summary>
		public event QueryErrorOccurredEvent QueryErrorOccurred;

		#endregion

		#region Initialization

		public void Initialize(DataCacheManager cacheManager)
		{
			CacheManager = cacheManager;
		}

		public void Initialize(DataCacheManager cacheManager, SmartConnectionString connectionString)
		{
			CacheManager = cacheManager;
			ConnectionString = connectionString;
		}

		#endregion

		#region Provider-specific members

		public abstract IAdoNetParameterCollection CreateParameterCollection(params DbParameter[] parameters);

		public abstract IAdoNetUpdater CreateUpdater();

		public abstract string[] GetTableNames(SmartConnectionString connectionString);

		public abstract void DropTableColumn(SmartConnectionString connectionString, string tableName, string columnName);

		public abstract void DropIndex(SmartConnectionString connectionString, string tableName, string indexName);

		public abstract void DropAllTableConstraints(SmartConnectionString connectionString, string tableName);

		public abstract bool ContainsConstraint(SmartConnectionString connectionString, string tableName, string constraintName);

		public abstract bool ContainsIndex(SmartConnectionString connectionString, string tableName, string indexName);

		public abstract void DropConstraint(SmartConnectionString connectionString, string tableName, string constraintName);

		public abstract string FormatDateAndTime(DateTime dateToFormat);

		public abstract string FormatDateOnly(DateTime dateToFormat);

		public abstract string FormatTimeOnly(DateTime dateToFormat);

		public virtual bool IsIdentityColumn(SmartConnectionString connectionString, string tableName, string columnName)
		{
			throw new NotSupportedException();
		}

		public virtual void MakeIdentityColumn(SmartConnectionString connectionString, string tableName, string columnName)
		{
			throw new NotSupportedException();
		}

		public virtual bool IsPrimaryKeyColumn(SmartConnectionString connectionString, string tableName, string columnName)
		{
			throw new NotSupportedException();
		}

		public virtual void MakePrimaryKeyColumn(SmartConnectionString connectionString, string tableName, string columnName)
		{
			throw new NotSupportedException();
		}

		/// <summary>Replaces the provider-neutral placeholders such as $(true) in the SQL text.</summary>
		public virtual string ReplaceQueryPlaceholders(string sql)
		{
			if (string.IsNullOrEmpty(sql))
				return sql;
			return sql.Replace("$(true)", "1").Replace("$(false)", "0");
		}

		public string ReplaceQueryBoolean(string sql)
		{
			return ReplaceQueryPlaceholders(sql);
		}

		#endregion

		#region Schema

		public string[] GetTableNames()
		{
			return GetTableNames(ConnectionString);
		}

		public string[] GetViewNames()
		{
			var table = ExecuteTable( "SELECT TABLE_NAME FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_TYPE = 'VIEW' ORDER BY TABLE_NAME");
			return table == null ? new string[0] : table.Rows.Cast<DataRow>().Select(row => Convert.ToString(row[0])).ToArray();
		}

		public bool ContainsTable(string tableName)
		{
			tableName = TrimQuotes(tableName);
			var names = GetTableNames(ConnectionString);
			return names != null && names.Any(name => string.Equals(name, tableName, StringComparison.OrdinalIgnoreCase));
		}

		public bool ContainsTableColumn(string tableName, string columnName)
		{
			return ContainsTableColumn(ConnectionString, tableName, columnName);
		}

		public bool ContainsTableColumn(SmartConnectionString connectionString, string tableName, string columnName)
		{
			columnName = TrimQuotes(columnName);
			var columns = getTableSchema(connectionString, tableName);
			return columns != null && columns.Cast<DataColumn>().Any(column => string.Equals(column.ColumnName, columnName, StringComparison.OrdinalIgnoreCase));
		}

		public DataColumnCollection GetTableSchema(string tableName)
		{
			return getTableSchema(ConnectionString, tableName);
		}

		/// <summary>The columns of a table, read from the schema of an empty SELECT on it; null when the table is missing.</summary>
		private DataColumnCollection getTableSchema(SmartConnectionString connectionString, string tableName)
		{
			tableName = TrimQuotes(tableName);
			var names = GetTableNames(connectionString);
			if (names == null || !names.Any(name => string.Equals(name, tableName, StringComparison.OrdinalIgnoreCase)))
				return null;
			var table = ExecuteTable(connectionString, "SELECT * FROM " + QuotePrefix + tableName + QuoteSuffix + " WHERE 1=0");
			return table == null ? null : table.Columns;
		}

		public void DropTableColumn(string tableName, string columnName)
		{
			DropTableColumn(ConnectionString, tableName, columnName);
		}

		public void DropIndex(string tableName, string indexName)
		{
			DropIndex(ConnectionString, tableName, indexName);
		}

		public void DropAllTableConstraints(string tableName)
		{
			DropAllTableConstraints(ConnectionString, tableName);
		}

		public bool ContainsConstraint(string tableName, string constraintName)
		{
			return ContainsConstraint(ConnectionString, tableName, constraintName);
		}

		public bool ContainsIndex(string tableName, string indexName)
		{
			return ContainsIndex(ConnectionString, tableName, indexName);
		}

		public void DropConstraint(string tableName, string constraintName)
		{
			DropConstraint(ConnectionString, tableName, constraintName);
		}


		#endregion

		#region Parameters (IAdoNetParameterCreator)

		public DbParameter CreateParameter(string name, object value)
		{
			return CreateParameter(name, value, NullBehaviour.ConvertNullToDBNull);
		}

		public DbParameter CreateParameter(string name, object value, NullBehaviour nullBehaviour)
		{
			return new TDbParameter { ParameterName = name, Value = AdoNetBaseParameterCollection<TDbParameter>.ApplyNullBehaviourToValue(value, nullBehaviour) };
		}

		public DbParameter CreateParameter(string name, object value, DbType dataType)
		{
			return CreateParameter(name, value, dataType, NullBehaviour.ConvertNullToDBNull);
		}

		public DbParameter CreateParameter(string name, object value, DbType dataType, NullBehaviour nullBehaviour)
		{
			var parameter = CreateParameter(name, value, nullBehaviour);
			parameter.DbType = dataType;
			return parameter;
		}

		public DbParameter CreateParameter(string name, object value, DbType dataType, int size)
		{
			return CreateParameter(name, value, dataType, size, NullBehaviour.ConvertNullToDBNull);
		}

		public DbParameter CreateParameter(string name, object value, DbType dataType, int size, NullBehaviour nullBehaviour)
		{
			var parameter = CreateParameter(name, value, dataType, nullBehaviour);
			parameter.Size = size;
			return parameter;
		}

		public DbParameter CreateParameter(string name, object value, int size)
		{
			return CreateParameter(name, value, size, NullBehaviour.ConvertNullToDBNull);
		}

		public DbParameter CreateParameter(string name, object value, int size, NullBehaviour nullBehaviour)
		{
			var parameter = CreateParameter(name, value, nullBehaviour);
			parameter.Size = size;
			return parameter;
		}

		#endregion

		#region ExecuteTable

		public DataTable ExecuteTable(string sql)
		{
			return ExecuteTable(ConnectionString, sql, null, null);
		}

		public DataTable ExecuteTable(string sql, DataCacheInformation cacheInformation)
		{
			return ExecuteTable(ConnectionString, sql, null, cacheInformation);
		}

		public DataTable ExecuteTable(string sql, IAdoNetParameterCollection parameters)
		{
			return ExecuteTable(ConnectionString, sql, parameters, null);
		}

		public DataTable ExecuteTable(string sql, IAdoNetParameterCollection parameters, DataCacheInformation cacheInformation)
		{
			return ExecuteTable(ConnectionString, sql, parameters, cacheInformation);
		}

		/// <summary>Fills a table; with <see cref="AdoNetExecuteOption.ConcurrencyAllowed"/> the query does not wait for the <see cref="LockObject"/>.</summary>
		public DataTable ExecuteTable(string sql, AdoNetExecuteOption executeOption, DataCacheInformation cacheInformation)
		{
			if (executeOption != AdoNetExecuteOption.ConcurrencyAllowed)
				return ExecuteTable(ConnectionString, sql, null, cacheInformation);

			_lockNotWanted = true;
			try
			{
				return ExecuteTable(ConnectionString, sql, null, cacheInformation);
			}
			finally
			{
				_lockNotWanted = false;
			}
		}

		public DataTable ExecuteTable(SmartConnectionString connectionString, string sql)
		{
			return ExecuteTable(connectionString, sql, null, null);
		}

		public DataTable ExecuteTable(SmartConnectionString connectionString, string sql, IAdoNetParameterCollection parameters)
		{
			return ExecuteTable(connectionString, sql, parameters, null);
		}

		public DataTable ExecuteTable(SmartConnectionString connectionString, string sql, DataCacheInformation cacheInformation)
		{
			return ExecuteTable(connectionString, sql, null, cacheInformation);
		}

		/// <summary>
		/// Fills a table with the result of the query. A wanted cache answers it when it holds the same
		/// query with the same parameter values; otherwise the result is read and stored for the related objects.
		/// </summary>
		public DataTable ExecuteTable(SmartConnectionString connectionString, string sql, IAdoNetParameterCollection parameters, DataCacheInformation cacheInformation)
		{
			NumberOfPerformedQueries++;
			var wantCache = CacheManager != null && CacheManager.CheckWantCache(cacheInformation);
			var cacheKey = wantCache ? makeCacheKey(connectionString, sql, parameters) : null;

			DataTable table;
			if (wantCache && CacheManager.GetDataTable(out table, cacheKey))
			{
				NumberOfQueriesFromCache++;
				return table;
			}

			NumberOfQueriesFromDatabase++;
			table = runWithConnection(null, connectionString, sql, parameters, fillTable);

			if (wantCache)
				CacheManager.SetDataTable(cacheKey, table.Copy(), cacheInformation.RelatedObjectNames);
			return table;
		}

		public DataTable ExecuteTable(IDbConnection connection, string sql)
		{
			return ExecuteTable(connection, sql, null);
		}

		public DataTable ExecuteTable(IDbConnection connection, string sql, IAdoNetParameterCollection parameters)
		{
			NumberOfPerformedQueries++;
			NumberOfQueriesFromDatabase++;
			return runWithConnection((DbConnection)connection, null, sql, parameters, fillTable);
		}

		#endregion

		#region ExecuteRow

		public DataRow ExecuteRow(string sql)
		{
			return firstRow(ExecuteTable(ConnectionString, sql, null, null));
		}

		public DataRow ExecuteRow(string sql, DataCacheInformation cacheInformation)
		{
			return firstRow(ExecuteTable(ConnectionString, sql, null, cacheInformation));
		}

		public DataRow ExecuteRow(string sql, IAdoNetParameterCollection parameters)
		{
			return firstRow(ExecuteTable(ConnectionString, sql, parameters, null));
		}

		public DataRow ExecuteRow(string sql, IAdoNetParameterCollection parameters, DataCacheInformation cacheInformation)
		{
			return firstRow(ExecuteTable(ConnectionString, sql, parameters, cacheInformation));
		}

		public DataRow ExecuteRow(SmartConnectionString connectionString, string sql)
		{
			return firstRow(ExecuteTable(connectionString, sql, null, null));
		}

		public DataRow ExecuteRow(SmartConnectionString connectionString, string sql, IAdoNetParameterCollection parameters)
		{
			return firstRow(ExecuteTable(connectionString, sql, parameters, null));
		}

		public DataRow ExecuteRow(SmartConnectionString connectionString, string sql, IAdoNetParameterCollection parameters, DataCacheInformation cacheInformation)
		{
			return firstRow(ExecuteTable(connectionString, sql, parameters, cacheInformation));
		}

		#endregion

		#region ExecuteValue

		public object ExecuteValue(string sql)
		{
			return ExecuteValue(ConnectionString, sql, null, null);
		}

		public object ExecuteValue(string sql, DataCacheInformation cacheInformation)
		{
			return ExecuteValue(ConnectionString, sql, null, cacheInformation);
		}

		public object ExecuteValue(string sql, IAdoNetParameterCollection parameters)
		{
			return ExecuteValue(ConnectionString, sql, parameters, null);
		}

		public object ExecuteValue(string sql, IAdoNetParameterCollection parameters, DataCacheInformation cacheInformation)
		{
			return ExecuteValue(ConnectionString, sql, parameters, cacheInformation);
		}

		public object ExecuteValue(SmartConnectionString connectionString, string sql)
		{
			return ExecuteValue(connectionString, sql, null, null);
		}

		public object ExecuteValue(SmartConnectionString connectionString, string sql, IAdoNetParameterCollection parameters)
		{
			return ExecuteValue(connectionString, sql, parameters, null);
		}

		/// <summary>
		/// The first column of the first row of the result, or null when there is none or it is NULL (the callers
		/// convert a MAX over no rows with Convert.ToInt32). A cached query goes through
		/// <see cref="ExecuteTable(SmartConnectionString,string,IAdoNetParameterCollection,DataCacheInformation)"/>.
		/// </summary>
		public object ExecuteValue(SmartConnectionString connectionString, string sql, IAdoNetParameterCollection parameters, DataCacheInformation cacheInformation)
		{
			if (CacheManager != null && CacheManager.CheckWantCache(cacheInformation))
			{
				var row = firstRow(ExecuteTable(connectionString, sql, parameters, cacheInformation));
				return row == null || row.Table.Columns.Count == 0 ? null : nullIfDbNull(row[0]);
			}

			NumberOfPerformedQueries++;
			NumberOfQueriesFromDatabase++;
			return runWithConnection(null, connectionString, sql, parameters, command => nullIfDbNull(command.ExecuteScalar()));
		}

		private static object nullIfDbNull(object value) => value is DBNull ? null : value;

		public object ExecuteValue(IDbConnection connection, string sql)
		{
			return ExecuteValue(connection, sql, null);
		}

		public object ExecuteValue(IDbConnection connection, string sql, IAdoNetParameterCollection parameters)
		{
			NumberOfPerformedQueries++;
			NumberOfQueriesFromDatabase++;
			return runWithConnection((DbConnection)connection, null, sql, parameters, command => nullIfDbNull(command.ExecuteScalar()));
		}

		#endregion

		#region ExecuteNonQuery

		public int ExecuteNonQuery(string sql)
		{
			return ExecuteNonQuery(ConnectionString, sql, null, null);
		}

		public int ExecuteNonQuery(string sql, DataCacheInformation cacheInformation)
		{
			return ExecuteNonQuery(ConnectionString, sql, null, cacheInformation);
		}

		public int ExecuteNonQuery(string sql, IAdoNetParameterCollection parameters)
		{
			return ExecuteNonQuery(ConnectionString, sql, parameters, null);
		}

		public int ExecuteNonQuery(string sql, IAdoNetParameterCollection parameters, DataCacheInformation cacheInformation)
		{
			return ExecuteNonQuery(ConnectionString, sql, parameters, cacheInformation);
		}

		public int ExecuteNonQuery(SmartConnectionString connectionString, string sql)
		{
			return ExecuteNonQuery(connectionString, sql, null, null);
		}

		public int ExecuteNonQuery(SmartConnectionString connectionString, string sql, IAdoNetParameterCollection parameters)
		{
			return ExecuteNonQuery(connectionString, sql, parameters, null);
		}

		public int ExecuteNonQuery(SmartConnectionString connectionString, string sql, DataCacheInformation cacheInformation)
		{
			return ExecuteNonQuery(connectionString, sql, null, cacheInformation);
		}

		/// <summary>
		/// Runs a statement and returns the number of rows it touched. The cached results of the
		/// objects that <paramref name="cacheInformation"/> names are dropped afterwards.
		/// </summary>
		public int ExecuteNonQuery(SmartConnectionString connectionString, string sql, IAdoNetParameterCollection parameters, DataCacheInformation cacheInformation)
		{
			NumberOfPerformedQueries++;
			NumberOfQueriesFromDatabase++;
			var result = runWithConnection(null, connectionString, sql, parameters, command => command.ExecuteNonQuery());
			InvalidateData(cacheInformation);
			OnNonQueryExecuted(sql);
			return result;
		}

		public int ExecuteNonQuery(IDbConnection connection, string sql)
		{
			return ExecuteNonQuery(connection, sql, null);
		}

		public int ExecuteNonQuery(IDbConnection connection, string sql, IAdoNetParameterCollection parameters)
		{
			NumberOfPerformedQueries++;
			NumberOfQueriesFromDatabase++;
			var result = runWithConnection((DbConnection)connection, null, sql, parameters, command => command.ExecuteNonQuery());
			OnNonQueryExecuted(sql);
			return result;
		}

		/// <summary>
		/// Called after each statement that ExecuteNonQuery ran, so that a querier can tell others
		/// that the data changed.
		/// </summary>
		protected virtual void OnNonQueryExecuted(string sql)
		{
		}

		/// <summary>Runs the statements one after another on one connection.</summary>
		public void ExecuteNonQueryBatch(IEnumerable<string> sqlStatements)
		{
			ExecuteNonQueryBatch(ConnectionString, sqlStatements);
		}

		/// <summary>Runs the statements one after another and then drops the cached results of the named objects.</summary>
		public void ExecuteNonQueryBatch(IEnumerable<string> sqlStatements, DataCacheInformation cacheInformation)
		{
			ExecuteNonQueryBatch(ConnectionString, sqlStatements);
			InvalidateData(cacheInformation);
		}

		public void ExecuteNonQueryBatch(SmartConnectionString connectionString, IEnumerable<string> sqlStatements)
		{
			bool mustClose;
			var connection = getConnection(connectionString, out mustClose);
			try
			{
				foreach (var sql in sqlStatements)
				{
					if (!string.IsNullOrWhiteSpace(sql))
						ExecuteNonQuery(connection, sql);
				}
			}
			finally
			{
				if (mustClose)
					connection.Dispose();
			}
		}

		/// <summary>Splits a script at its GO lines into the statements between them.</summary>
		public static string[] SplitSqlStatementsOnGO(string sql)
		{
			if (string.IsNullOrEmpty(sql))
				return new string[0];
			return GoSplitter.Split(sql).Select(statement => statement.Trim()).Where(statement => statement.Length > 0).ToArray();
		}

		#endregion

		#region Cache

		/// <summary>Drops every cached result.</summary>
		public void InvalidateData()
		{
			if (CacheManager != null)
				CacheManager.InvalidateData().Notify(this);
		}

		/// <summary>Drops the cached results of the objects that the information names.</summary>
		public void InvalidateData(DataCacheInformation cacheInformation)
		{
			if (cacheInformation == null || cacheInformation.RelatedObjectNames.Count == 0)
				return;

			if (CacheManager != null)
				CacheManager.InvalidateData(cacheInformation.RelatedObjectNames).Notify(this);
		}

		private static string makeCacheKey(SmartConnectionString connectionString, string sql, IAdoNetParameterCollection parameters)
		{
			var key = new StringBuilder(connectionString == null ? null : connectionString.ConnectionString).Append('\n').Append(sql);
			if (parameters != null)
			{
				foreach (DbParameter parameter in parameters)
					key.Append('\n').Append(parameter.ParameterName).Append('=').Append(Convert.ToString(parameter.Value, CultureInfo.InvariantCulture));
			}
			return key.ToString();
		}

		#endregion

		#region Connections and commands

		/// <summary>
		/// A new open connection to the database; the caller closes it when <paramref name="mustClose"/> is true.
		/// </summary>
		public IDbConnection GetConnection(out bool mustClose)
		{
			return getConnection(ConnectionString, out mustClose);
		}

		private DbConnection getConnection(SmartConnectionString connectionString, out bool mustClose)
		{
			var connection = new TDbConnection { ConnectionString = connectionString.ConnectionString };
			connection.Open();
			mustClose = true;
			return connection;
		}

		/// <summary>Builds a command of this provider on the connection, with the placeholders replaced and the parameters added.</summary>
		protected TDbCommand CreateCommand(DbConnection connection, string sql, IAdoNetParameterCollection parameters)
		{
			sql = ReplaceQueryPlaceholders(sql);
			var command = new TDbCommand { Connection = connection, CommandText = sql, CommandType = DetectCommandType(sql) };
			if (CommandTimeoutSeconds > 0)
				command.CommandTimeout = CommandTimeoutSeconds;
			if (parameters != null)
			{
				foreach (DbParameter parameter in parameters)
				{
					// A parameter belongs to one command at a time; runWithConnection detaches it again.
					command.Parameters.Add(parameter);
				}
			}
			return command;
		}

		private T runWithConnection<T>(DbConnection connection, SmartConnectionString connectionString, string sql, IAdoNetParameterCollection parameters, Func<TDbCommand, T> run)
		{
			var retryCount = 0;
			while (true)
			{
				var mustClose = false;
				var lockObject = _lockNotWanted ? null : LockObject;
				if (WantTrace)
					System.Diagnostics.Trace.WriteLine("[SQL] " + sql);
				if (lockObject != null)
					System.Threading.Monitor.Enter(lockObject);
				try
				{
					if (connection == null)
						connection = getConnection(connectionString, out mustClose);
					else if (connection.State == ConnectionState.Closed)
						connection.Open();

					using (var command = CreateCommand(connection, sql, parameters))
					{
						try
						{
							return run(command);
						}
						finally
						{
							command.Parameters.Clear();
						}
					}
				}
				catch (Exception exception)
				{
					var handler = QueryErrorOccurred;
					if (handler == null)
						throw;
					var args = new QueryErrorOccurredEventArgs(exception, retryCount);
					handler(this, args);
					if (args.ContinueMode == ErrorContinueMode.Retry)
					{
						retryCount++;
						continue;
					}
					if (args.ContinueMode == ErrorContinueMode.Cancel)
						return default(T);
					throw;
				}
				finally
				{
					if (mustClose)
					{
						connection.Dispose();
						connection = null;
					}
					if (lockObject != null)
						System.Threading.Monitor.Exit(lockObject);
				}
			}
		}

		private static DataTable fillTable(TDbCommand command)
		{
			var result = new DataTable { Locale = CultureInfo.InvariantCulture };
			using (var adapter = new TDbDataAdapter())
			{
				adapter.SelectCommand = command;
				adapter.Fill(result);
			}
			return result;
		}

		private static DataRow firstRow(DataTable table)
		{
			return table == null || table.Rows.Count == 0 ? null : table.Rows[0];
		}

		/// <summary>A single word without blanks is taken for the name of a stored procedure, anything else for SQL text.</summary>
		public static CommandType DetectCommandType(string sql)
		{
			return !string.IsNullOrEmpty(sql) && sql.Trim().IndexOfAny(new[] { ' ', '\t', '\r', '\n', '(' }) < 0 && !sql.Trim().StartsWith("[") ? CommandType.StoredProcedure : CommandType.Text;
		}

		/// <summary>Removes the provider's quote characters around a name, e.g. [Page] becomes Page.</summary>
		public string TrimQuotes(string name)
		{
			if (string.IsNullOrEmpty(name))
				return name;
			name = name.Trim();
			if (name.StartsWith(QuotePrefix) && name.EndsWith(QuoteSuffix) && name.Length >= QuotePrefix.Length + QuoteSuffix.Length)
				name = name.Substring(QuotePrefix.Length, name.Length - QuotePrefix.Length - QuoteSuffix.Length);
			return name;
		}

		#endregion
	}
}
