// NorvoFen.Data (a product assembly that is not in the repository; only 006 uses it): the querier of a project
// database on SQL Server, as 006's IDataQuerier; the SQL Server specific work is 018's AdoNetSqlQuerier's.
using System;
using System.Data.Common;
using System.Data.SqlClient;
using NorvoFen.Data.Abstract;
using NorvoFen.Data.Base;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Base;
using Ralvenor.VoyagerLibrary.Data.Sql;

namespace NorvoFen.Data.Sql
{
    public sealed class DataSqlQuerier : BaseQuerier<SqlCommand, SqlConnection, SqlDataAdapter, SqlParameter>, IDataQuerier
    {
        private readonly AdoNetSqlQuerier _sql = new AdoNetSqlQuerier();

        public override object LockObject { get; set; } = new object();

        public IExternalConnectionProvider ExternalConnectionProvider { get; set; }

        public event EventHandler<DataModifiedEventArgs> DatabaseDataModified;

        protected override void OnNonQueryExecuted(string sql) => DatabaseDataModified?.Invoke(this, new DataModifiedEventArgs(sql));

        /// <summary>
        /// SQL Server writes at once; nothing is buffered here.
        /// </summary>
        public void FlushDatabase()
        {
        }

        public override string QuotePrefix => _sql.QuotePrefix;

        public override string QuoteSuffix => _sql.QuoteSuffix;

        public override IAdoNetParameterCollection CreateParameterCollection(params DbParameter[] parameters) => _sql.CreateParameterCollection(parameters);

        public override IAdoNetUpdater CreateUpdater() => new AdoNetSqlUpdater(this);

        public override string[] GetTableNames(SmartConnectionString connectionString) => _sql.GetTableNames(connectionString);

        public override void DropTableColumn(SmartConnectionString connectionString, string tableName, string columnName) => _sql.DropTableColumn(connectionString, tableName, columnName);

        public override void DropIndex(SmartConnectionString connectionString, string tableName, string indexName) => _sql.DropIndex(connectionString, tableName, indexName);

        public override void DropAllTableConstraints(SmartConnectionString connectionString, string tableName) => _sql.DropAllTableConstraints(connectionString, tableName);

        public override bool ContainsConstraint(SmartConnectionString connectionString, string tableName, string constraintName) => _sql.ContainsConstraint(connectionString, tableName, constraintName);

        public override bool ContainsIndex(SmartConnectionString connectionString, string tableName, string indexName) => _sql.ContainsIndex(connectionString, tableName, indexName);

        public override void DropConstraint(SmartConnectionString connectionString, string tableName, string constraintName) => _sql.DropConstraint(connectionString, tableName, constraintName);

        public override bool IsIdentityColumn(SmartConnectionString connectionString, string tableName, string columnName) => _sql.IsIdentityColumn(connectionString, tableName, columnName);

        public override void MakeIdentityColumn(SmartConnectionString connectionString, string tableName, string columnName) => _sql.MakeIdentityColumn(connectionString, tableName, columnName);

        public override bool IsPrimaryKeyColumn(SmartConnectionString connectionString, string tableName, string columnName) => _sql.IsPrimaryKeyColumn(connectionString, tableName, columnName);

        public override void MakePrimaryKeyColumn(SmartConnectionString connectionString, string tableName, string columnName) => _sql.MakePrimaryKeyColumn(connectionString, tableName, columnName);

        public override string ReplaceQueryPlaceholders(string sql) => _sql.ReplaceQueryPlaceholders(sql);

        public override string FormatDateAndTime(DateTime dateToFormat) => _sql.FormatDateAndTime(dateToFormat);

        public override string FormatDateOnly(DateTime dateToFormat) => _sql.FormatDateOnly(dateToFormat);

        public override string FormatTimeOnly(DateTime dateToFormat) => _sql.FormatTimeOnly(dateToFormat);
    }
}
