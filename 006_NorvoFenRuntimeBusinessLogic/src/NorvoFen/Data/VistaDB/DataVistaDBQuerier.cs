// NorvoFen.Data (a product assembly that is not in the repository; only 006 uses it): the querier of a project
// database in a VistaDB file, as 006's IDataQuerier; the VistaDB specific work is 015's AdoNetVistaDBQuerier's.
using System;
using System.Data.Common;
using NorvoFen.Data.Abstract;
using NorvoFen.Data.Base;
using NorvoFen.RuntimeBase.Data.VistaDB;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Base;
using VistaDB.Provider;

namespace NorvoFen.Data.VistaDB
{
    public sealed class DataVistaDBQuerier : BaseQuerier<VistaDBCommand, VistaDBConnection, VistaDBDataAdapter, VistaDBParameter>, IDataQuerier
    {
        private readonly AdoNetVistaDBQuerier _vistaDB = new AdoNetVistaDBQuerier();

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

        public override string QuotePrefix => _vistaDB.QuotePrefix;

        public override string QuoteSuffix => _vistaDB.QuoteSuffix;

        public override IAdoNetParameterCollection CreateParameterCollection(params DbParameter[] parameters) => _vistaDB.CreateParameterCollection(parameters);

        public override IAdoNetUpdater CreateUpdater() => new AdoNetVistaDBUpdater(this);

        public override string[] GetTableNames(SmartConnectionString connectionString) => _vistaDB.GetTableNames(connectionString);

        public override void DropTableColumn(SmartConnectionString connectionString, string tableName, string columnName) => _vistaDB.DropTableColumn(connectionString, tableName, columnName);

        public override void DropIndex(SmartConnectionString connectionString, string tableName, string indexName) => _vistaDB.DropIndex(connectionString, tableName, indexName);

        public override void DropAllTableConstraints(SmartConnectionString connectionString, string tableName) => _vistaDB.DropAllTableConstraints(connectionString, tableName);

        public override bool ContainsConstraint(SmartConnectionString connectionString, string tableName, string constraintName) => _vistaDB.ContainsConstraint(connectionString, tableName, constraintName);

        public override bool ContainsIndex(SmartConnectionString connectionString, string tableName, string indexName) => _vistaDB.ContainsIndex(connectionString, tableName, indexName);

        public override void DropConstraint(SmartConnectionString connectionString, string tableName, string constraintName) => _vistaDB.DropConstraint(connectionString, tableName, constraintName);

        public override bool IsIdentityColumn(SmartConnectionString connectionString, string tableName, string columnName) => _vistaDB.IsIdentityColumn(connectionString, tableName, columnName);

        public override void MakeIdentityColumn(SmartConnectionString connectionString, string tableName, string columnName) => _vistaDB.MakeIdentityColumn(connectionString, tableName, columnName);

        public override bool IsPrimaryKeyColumn(SmartConnectionString connectionString, string tableName, string columnName) => _vistaDB.IsPrimaryKeyColumn(connectionString, tableName, columnName);

        public override void MakePrimaryKeyColumn(SmartConnectionString connectionString, string tableName, string columnName) => _vistaDB.MakePrimaryKeyColumn(connectionString, tableName, columnName);

        public override string ReplaceQueryPlaceholders(string sql) => _vistaDB.ReplaceQueryPlaceholders(sql);

        public override string FormatDateAndTime(DateTime dateToFormat) => _vistaDB.FormatDateAndTime(dateToFormat);

        public override string FormatDateOnly(DateTime dateToFormat) => _vistaDB.FormatDateOnly(dateToFormat);

        public override string FormatTimeOnly(DateTime dateToFormat) => _vistaDB.FormatTimeOnly(dateToFormat);
    }
}
