// NorvoFen.Data (a product assembly that is not in the repository; only 006 uses it): the querier of a project's
// SQL CE database file, on 018's AdoNetBaseQuerier and the System.Data.SqlServerCe provider.
using NorvoFen.Data.Base;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlServerCe;
using System.IO;
using System.Linq;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Base;
using NorvoFen.Data.Abstract;

namespace NorvoFen.Data.SqlCe
{
    public sealed class DataSqlCeQuerier : BaseQuerier<SqlCeCommand, SqlCeConnection, SqlCeDataAdapter, SqlCeParameter>, IDataQuerier
    {
        public override object LockObject { get; set; } = new object();

        public IExternalConnectionProvider ExternalConnectionProvider { get; set; }

        public event EventHandler<DataModifiedEventArgs> DatabaseDataModified;

        protected override void OnNonQueryExecuted(string sql) => NotifyDataModified(sql);

        internal void NotifyDataModified(string sql) => DatabaseDataModified?.Invoke(this, new DataModifiedEventArgs(sql));

        public override string QuotePrefix => "[";

        public override string QuoteSuffix => "]";

        public static SqlCeConnectionStringBuilder MakeCsb(string databaseFilePath, int? flushInterval = null, int? maxBufferSize = null, bool isReadOnly = false)
        {
            if (databaseFilePath == null) throw new ArgumentNullException(nameof(databaseFilePath));

            var csb = new SqlCeConnectionStringBuilder
            {
                DataSource = databaseFilePath,
                FileMode = isReadOnly ? "Read Only" : "read write",
                FlushInterval = flushInterval is > 0 ? flushInterval.Value : 1,
                MaxDatabaseSize = 4091,
            };
            if (maxBufferSize is > 0) csb.MaxBufferSize = maxBufferSize.Value;
            return csb;
        }

        public static SmartConnectionString GetSqlCeFilePathConnectionString(string databaseFilePath, bool checkFileExists = true,
            int? flushInterval = null, int? maxBufferSize = null, bool isReadOnly = false)
        {
            if (checkFileExists && !File.Exists(databaseFilePath))
                throw new FileNotFoundException("SQL CE file was not found.", databaseFilePath);
            return new SmartConnectionString(MakeCsb(databaseFilePath, flushInterval, maxBufferSize, isReadOnly).ConnectionString);
        }

        /// <summary>
        /// Each call of the base querier opens and closes its own connection, so no buffered connection is held here.
        /// </summary>
        public void FlushDatabase()
        {
        }

        public override IAdoNetParameterCollection CreateParameterCollection(params DbParameter[] parameters) =>
            new AdoNetBaseParameterCollection<SqlCeParameter>(parameters);

        public override IAdoNetUpdater CreateUpdater() => new DataSqlCeUpdater(this);

        public override string[] GetTableNames(SmartConnectionString connectionString) =>
            names(connectionString, "SELECT TABLE_NAME FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_TYPE = 'TABLE' ORDER BY TABLE_NAME", "TABLE_NAME");

        public override string FormatDateAndTime(DateTime dateToFormat) => DBHelper.FormatSqlServerDateAndTime(dateToFormat);

        public override string FormatDateOnly(DateTime dateToFormat) => DBHelper.FormatSqlServerDateOnly(dateToFormat);

        public override string FormatTimeOnly(DateTime dateToFormat) => DBHelper.FormatSqlServerTimeOnly(dateToFormat);

        public override void DropTableColumn(SmartConnectionString connectionString, string tableName, string columnName)
        {
            if (ContainsTableColumn(connectionString, TrimQuotes(tableName), TrimQuotes(columnName)))
                ExecuteNonQuery(connectionString, "ALTER TABLE [" + TrimQuotes(tableName) + "] DROP COLUMN [" + TrimQuotes(columnName) + "]");
        }

        public override void DropIndex(SmartConnectionString connectionString, string tableName, string indexName)
        {
            if (ContainsIndex(connectionString, tableName, indexName))
                ExecuteNonQuery(connectionString, "DROP INDEX [" + TrimQuotes(tableName) + "].[" + TrimQuotes(indexName) + "]");
        }

        public override void DropAllTableConstraints(SmartConnectionString connectionString, string tableName)
        {
            foreach (var name in constraintNames(connectionString, tableName))
                DropConstraint(connectionString, tableName, name);
        }

        public override bool ContainsConstraint(SmartConnectionString connectionString, string tableName, string constraintName) =>
            constraintNames(connectionString, tableName).Any(n => string.Equals(n, TrimQuotes(constraintName), StringComparison.OrdinalIgnoreCase));

        public override bool ContainsIndex(SmartConnectionString connectionString, string tableName, string indexName)
        {
            var parameters = CreateParameterCollection(new SqlCeParameter("@T", TrimQuotes(tableName)), new SqlCeParameter("@I", TrimQuotes(indexName)));
            return Convert.ToInt32(ExecuteValue(connectionString,
                "SELECT COUNT(*) FROM INFORMATION_SCHEMA.INDEXES WHERE TABLE_NAME = @T AND INDEX_NAME = @I", parameters)) > 0;
        }

        public override void DropConstraint(SmartConnectionString connectionString, string tableName, string constraintName)
        {
            if (ContainsConstraint(connectionString, tableName, constraintName))
                ExecuteNonQuery(connectionString, "ALTER TABLE [" + TrimQuotes(tableName) + "] DROP CONSTRAINT [" + TrimQuotes(constraintName) + "]");
        }

        private string[] constraintNames(SmartConnectionString connectionString, string tableName)
        {
            var table = ExecuteTable(connectionString, "SELECT CONSTRAINT_NAME FROM INFORMATION_SCHEMA.TABLE_CONSTRAINTS WHERE TABLE_NAME = @T",
                CreateParameterCollection(new SqlCeParameter("@T", TrimQuotes(tableName))));
            return table == null ? new string[0] : table.Rows.Cast<DataRow>().Select(r => DBHelper.ReadFieldString(r["CONSTRAINT_NAME"])).ToArray();
        }

        private string[] names(SmartConnectionString connectionString, string sql, string column)
        {
            var table = ExecuteTable(connectionString, sql);
            var result = table?.Rows.Cast<DataRow>().Select(r => DBHelper.ReadFieldString(r[column])).ToArray();
            return result is { Length: > 0 } ? result : null;
        }
    }
}
