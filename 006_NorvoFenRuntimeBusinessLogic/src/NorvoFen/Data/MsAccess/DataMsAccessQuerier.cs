// NorvoFen.Data (a product assembly that is not in the repository; only 006 uses it): the querier of a project
// database in an Access (Jet) file, as 006's IDataQuerier; the Access specific work is 018's AdoNetMsAccessQuerier's.
using System;
using System.Data.Common;
using System.Data.OleDb;
using NorvoFen.Data.Abstract;
using NorvoFen.Data.Base;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Base;
using Ralvenor.VoyagerLibrary.Data.Common;
using Ralvenor.VoyagerLibrary.Data.MsAccess;

namespace NorvoFen.Data.MsAccess
{
    public sealed class DataMsAccessQuerier : BaseQuerier<OleDbCommand, OleDbConnection, OleDbDataAdapter, OleDbParameter>, IDataQuerier
    {
        private readonly AdoNetMsAccessQuerier _access = new AdoNetMsAccessQuerier();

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

        /// <summary>
        /// The constraints of this querier's database (its connection string).
        /// </summary>
        public SchemaConstraintInfo[] GetConstraintInfos()
        {
            _access.ConnectionString = ConnectionString;
            return _access.GetConstraintInfos();
        }

        public override string QuotePrefix => _access.QuotePrefix;

        public override string QuoteSuffix => _access.QuoteSuffix;

        public override IAdoNetParameterCollection CreateParameterCollection(params DbParameter[] parameters) => _access.CreateParameterCollection(parameters);

        public override IAdoNetUpdater CreateUpdater() => new AdoNetMsAccessUpdater(this);

        public override string[] GetTableNames(SmartConnectionString connectionString) => _access.GetTableNames(connectionString);

        public override void DropTableColumn(SmartConnectionString connectionString, string tableName, string columnName) => _access.DropTableColumn(connectionString, tableName, columnName);

        public override void DropIndex(SmartConnectionString connectionString, string tableName, string indexName) => _access.DropIndex(connectionString, tableName, indexName);

        public override void DropAllTableConstraints(SmartConnectionString connectionString, string tableName) => _access.DropAllTableConstraints(connectionString, tableName);

        public override bool ContainsConstraint(SmartConnectionString connectionString, string tableName, string constraintName) => _access.ContainsConstraint(connectionString, tableName, constraintName);

        public override bool ContainsIndex(SmartConnectionString connectionString, string tableName, string indexName) => _access.ContainsIndex(connectionString, tableName, indexName);

        public override void DropConstraint(SmartConnectionString connectionString, string tableName, string constraintName) => _access.DropConstraint(connectionString, tableName, constraintName);

        public override string ReplaceQueryPlaceholders(string sql) => _access.ReplaceQueryPlaceholders(sql);

        public override string FormatDateAndTime(DateTime dateToFormat) => _access.FormatDateAndTime(dateToFormat);

        public override string FormatDateOnly(DateTime dateToFormat) => _access.FormatDateOnly(dateToFormat);

        public override string FormatTimeOnly(DateTime dateToFormat) => _access.FormatTimeOnly(dateToFormat);
    }
}
