using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Ralvenor.VoyagerLibrary.Data.Caching;
using Ralvenor.VoyagerLibrary.Data.Common;

namespace Ralvenor.VoyagerLibrary.Data.Base
{
	/// <summary>
	/// Runs SQL on one database and returns tables, rows, values and row counts; see
	/// <see cref="AdoNetBaseQuerier{TDbCommand,TDbConnection,TDbDataAdapter,TDbParameter}"/>.
	/// </summary>
	public interface IAdoNetQuerier : IAdoNetParameterCreator
	{
		SmartConnectionString ConnectionString { get; set; }
		DataCacheManager CacheManager { get; set; }
		int CommandTimeoutSeconds { get; set; }
		object LockObject { get; set; }
		string QuotePrefix { get; }
		string QuoteSuffix { get; }
		int NumberOfPerformedQueries { get; set; }
		int NumberOfQueriesFromCache { get; set; }
		int NumberOfQueriesFromDatabase { get; set; }

		event QueryErrorOccurredEvent QueryErrorOccurred;

		void Initialize(DataCacheManager cacheManager);
		void Initialize(DataCacheManager cacheManager, SmartConnectionString connectionString);

		IAdoNetParameterCollection CreateParameterCollection(params DbParameter[] parameters);
		IAdoNetUpdater CreateUpdater();

		string ReplaceQueryPlaceholders(string sql);
		string ReplaceQueryBoolean(string sql);
		string FormatDateAndTime(DateTime dateToFormat);
		string FormatDateOnly(DateTime dateToFormat);
		string FormatTimeOnly(DateTime dateToFormat);

		string[] GetTableNames();
		string[] GetTableNames(SmartConnectionString connectionString);
		string[] GetViewNames();
		bool ContainsTable(string tableName);
		bool ContainsTableColumn(string tableName, string columnName);
		bool ContainsTableColumn(SmartConnectionString connectionString, string tableName, string columnName);
		DataColumnCollection GetTableSchema(string tableName);
		void DropTableColumn(string tableName, string columnName);
		void DropTableColumn(SmartConnectionString connectionString, string tableName, string columnName);
		void DropIndex(string tableName, string indexName);
		void DropIndex(SmartConnectionString connectionString, string tableName, string indexName);
		void DropAllTableConstraints(string tableName);
		void DropAllTableConstraints(SmartConnectionString connectionString, string tableName);
		bool ContainsConstraint(string tableName, string constraintName);
		bool ContainsConstraint(SmartConnectionString connectionString, string tableName, string constraintName);
		bool ContainsIndex(string tableName, string indexName);
		bool ContainsIndex(SmartConnectionString connectionString, string tableName, string indexName);
		void DropConstraint(string tableName, string constraintName);
		void DropConstraint(SmartConnectionString connectionString, string tableName, string constraintName);
		bool IsIdentityColumn(SmartConnectionString connectionString, string tableName, string columnName);
		void MakeIdentityColumn(SmartConnectionString connectionString, string tableName, string columnName);
		bool IsPrimaryKeyColumn(SmartConnectionString connectionString, string tableName, string columnName);
		void MakePrimaryKeyColumn(SmartConnectionString connectionString, string tableName, string columnName);

		DataTable ExecuteTable(string sql);
		DataTable ExecuteTable(string sql, DataCacheInformation cacheInformation);
		DataTable ExecuteTable(string sql, IAdoNetParameterCollection parameters);
		DataTable ExecuteTable(string sql, IAdoNetParameterCollection parameters, DataCacheInformation cacheInformation);
		DataTable ExecuteTable(string sql, AdoNetExecuteOption executeOption, DataCacheInformation cacheInformation);
		DataTable ExecuteTable(SmartConnectionString connectionString, string sql);
		DataTable ExecuteTable(SmartConnectionString connectionString, string sql, IAdoNetParameterCollection parameters);
		DataTable ExecuteTable(SmartConnectionString connectionString, string sql, DataCacheInformation cacheInformation);
		DataTable ExecuteTable(SmartConnectionString connectionString, string sql, IAdoNetParameterCollection parameters, DataCacheInformation cacheInformation);
		DataTable ExecuteTable(IDbConnection connection, string sql);
		DataTable ExecuteTable(IDbConnection connection, string sql, IAdoNetParameterCollection parameters);

		DataRow ExecuteRow(string sql);
		DataRow ExecuteRow(string sql, DataCacheInformation cacheInformation);
		DataRow ExecuteRow(string sql, IAdoNetParameterCollection parameters);
		DataRow ExecuteRow(string sql, IAdoNetParameterCollection parameters, DataCacheInformation cacheInformation);
		DataRow ExecuteRow(SmartConnectionString connectionString, string sql);
		DataRow ExecuteRow(SmartConnectionString connectionString, string sql, IAdoNetParameterCollection parameters);
		DataRow ExecuteRow(SmartConnectionString connectionString, string sql, IAdoNetParameterCollection parameters, DataCacheInformation cacheInformation);

		object ExecuteValue(string sql);
		object ExecuteValue(string sql, DataCacheInformation cacheInformation);
		object ExecuteValue(string sql, IAdoNetParameterCollection parameters);
		object ExecuteValue(string sql, IAdoNetParameterCollection parameters, DataCacheInformation cacheInformation);
		object ExecuteValue(SmartConnectionString connectionString, string sql);
		object ExecuteValue(SmartConnectionString connectionString, string sql, IAdoNetParameterCollection parameters);
		object ExecuteValue(SmartConnectionString connectionString, string sql, IAdoNetParameterCollection parameters, DataCacheInformation cacheInformation);
		object ExecuteValue(IDbConnection connection, string sql);
		object ExecuteValue(IDbConnection connection, string sql, IAdoNetParameterCollection parameters);

		int ExecuteNonQuery(string sql);
		int ExecuteNonQuery(string sql, DataCacheInformation cacheInformation);
		int ExecuteNonQuery(string sql, IAdoNetParameterCollection parameters);
		int ExecuteNonQuery(string sql, IAdoNetParameterCollection parameters, DataCacheInformation cacheInformation);
		int ExecuteNonQuery(SmartConnectionString connectionString, string sql);
		int ExecuteNonQuery(SmartConnectionString connectionString, string sql, IAdoNetParameterCollection parameters);
		int ExecuteNonQuery(SmartConnectionString connectionString, string sql, DataCacheInformation cacheInformation);
		int ExecuteNonQuery(SmartConnectionString connectionString, string sql, IAdoNetParameterCollection parameters, DataCacheInformation cacheInformation);
		int ExecuteNonQuery(IDbConnection connection, string sql);
		int ExecuteNonQuery(IDbConnection connection, string sql, IAdoNetParameterCollection parameters);
		void ExecuteNonQueryBatch(IEnumerable<string> sqlStatements);
		void ExecuteNonQueryBatch(IEnumerable<string> sqlStatements, DataCacheInformation cacheInformation);
		void ExecuteNonQueryBatch(SmartConnectionString connectionString, IEnumerable<string> sqlStatements);

		void InvalidateData();
		void InvalidateData(DataCacheInformation cacheInformation);
		IDbConnection GetConnection(out bool mustClose);
	}
}
