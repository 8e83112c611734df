// NorvoFen.Data (a product assembly that is not in the repository; only 006 uses it): a project querier (IDataQuerier)
// that hands the database specific work to one of 018's (or 015's) queriers of the same provider.
using System;
using System.Data.Common;
using NorvoFen.Data.Base;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Base;

namespace NorvoFen.Data.Abstract
{
    public abstract class DelegatingQuerier<TDbCommand, TDbConnection, TDbDataAdapter, TDbParameter, TInner> :
        BaseQuerier<TDbCommand, TDbConnection, TDbDataAdapter, TDbParameter>, IDataQuerier
        where TDbCommand : DbCommand, new()
        where TDbConnection : DbConnection, new()
        where TDbDataAdapter : DbDataAdapter, new()
        where TDbParameter : DbParameter, new()
        where TInner : AdoNetBaseQuerier<TDbCommand, TDbConnection, TDbDataAdapter, TDbParameter>, new()
    {
        protected readonly TInner Inner = new TInner();

        public override object LockObject { get; set; } = new object();

        public IExternalConnectionProvider ExternalConnectionProvider { get; set; }

        public event EventHandler<DataModifiedEventArgs> DatabaseDataModified;

        protected override void OnNonQueryExecuted(string sql) => DatabaseDataModified?.Invoke(this, new DataModifiedEventArgs(sql));

        /// <summary>
        /// Each call opens and closes its own connection; nothing is buffered here.
        /// </summary>
        public void FlushDatabase()
        {
        }

        public override string QuotePrefix => Inner.QuotePrefix;

        public override string QuoteSuffix => Inner.QuoteSuffix;

        public override IAdoNetParameterCollection CreateParameterCollection(params DbParameter[] parameters) => Inner.CreateParameterCollection(parameters);

        public override string[] GetTableNames(SmartConnectionString connectionString) => Inner.GetTableNames(connectionString);

        public override void DropTableColumn(SmartConnectionString connectionString, string tableName, string columnName) => Inner.DropTableColumn(connectionString, tableName, columnName);

        public override void DropIndex(SmartConnectionString connectionString, string tableName, string indexName) => Inner.DropIndex(connectionString, tableName, indexName);

        public override void DropAllTableConstraints(SmartConnectionString connectionString, string tableName) => Inner.DropAllTableConstraints(connectionString, tableName);

        public override bool ContainsConstraint(SmartConnectionString connectionString, string tableName, string constraintName) => Inner.ContainsConstraint(connectionString, tableName, constraintName);

        public override bool ContainsIndex(SmartConnectionString connectionString, string tableName, string indexName) => Inner.ContainsIndex(connectionString, tableName, indexName);

        public override void DropConstraint(SmartConnectionString connectionString, string tableName, string constraintName) => Inner.DropConstraint(connectionString, tableName, constraintName);

        public override bool IsIdentityColumn(SmartConnectionString connectionString, string tableName, string columnName) => Inner.IsIdentityColumn(connectionString, tableName, columnName);

        public override void MakeIdentityColumn(SmartConnectionString connectionString, string tableName, string columnName) => Inner.MakeIdentityColumn(connectionString, tableName, columnName);

        public override bool IsPrimaryKeyColumn(SmartConnectionString connectionString, string tableName, string columnName) => Inner.IsPrimaryKeyColumn(connectionString, tableName, columnName);

        public override void MakePrimaryKeyColumn(SmartConnectionString connectionString, string tableName, string columnName) => Inner.MakePrimaryKeyColumn(connectionString, tableName, columnName);

        public override string ReplaceQueryPlaceholders(string sql) => Inner.ReplaceQueryPlaceholders(sql);

        public override string FormatDateAndTime(DateTime dateToFormat) => Inner.FormatDateAndTime(dateToFormat);

        public override string FormatDateOnly(DateTime dateToFormat) => Inner.FormatDateOnly(dateToFormat);

        public override string FormatTimeOnly(DateTime dateToFormat) => Inner.FormatTimeOnly(dateToFormat);
    }
}
