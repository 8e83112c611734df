// A SQL CE querier and updater for the tests, in the shape of 015's AdoNetSqlCEQuerier/Updater and the
// VistaDB ones of 014/015/019, on the newer base classes of 018; it runs over stubs/System.Data.SqlServerCe.
using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlServerCe;
using System.Globalization;
using System.Linq;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Base;
using Ralvenor.VoyagerLibrary.Data.Caching;

namespace NorvoFen.Tests.Data
{
    internal sealed class SqlCeTestQuerier : AdoNetBaseQuerier<SqlCeCommand, SqlCeConnection, SqlCeDataAdapter, SqlCeParameter>
    {
        public override string QuotePrefix => "[";

        public override string QuoteSuffix => "]";

        public override IAdoNetParameterCollection CreateParameterCollection(params DbParameter[] parameters) =>
            new AdoNetBaseParameterCollection<SqlCeParameter>(parameters);

        public override IAdoNetUpdater CreateUpdater() => new SqlCeTestUpdater(this);

        public override string[] GetTableNames(SmartConnectionString connectionString)
        {
            var tables = ExecuteTable(connectionString, "SELECT * FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_TYPE = 'TABLE' ORDER BY TABLE_NAME");
            var names = tables.Rows.Cast<DataRow>().Select(row => DBHelper.ReadFieldString(row["TABLE_NAME"])).ToArray();
            return names.Length > 0 ? names : null;
        }

        public override string FormatDateAndTime(DateTime dateToFormat) => DBHelper.FormatSqlServerDateAndTime(dateToFormat);

        public override string FormatDateOnly(DateTime dateToFormat) => DBHelper.FormatSqlServerDateOnly(dateToFormat);

        public override string FormatTimeOnly(DateTime dateToFormat) => DBHelper.FormatSqlServerTimeOnly(dateToFormat);

        // Schema changes are not used by these tests.
        public override void DropTableColumn(SmartConnectionString connectionString, string tableName, string columnName) => throw new NotSupportedException();

        public override void DropIndex(SmartConnectionString connectionString, string tableName, string indexName) => throw new NotSupportedException();

        public override void DropAllTableConstraints(SmartConnectionString connectionString, string tableName) => throw new NotSupportedException();

        public override bool ContainsConstraint(SmartConnectionString connectionString, string tableName, string constraintName) => throw new NotSupportedException();

        public override bool ContainsIndex(SmartConnectionString connectionString, string tableName, string indexName) => throw new NotSupportedException();

        public override void DropConstraint(SmartConnectionString connectionString, string tableName, string constraintName) => throw new NotSupportedException();
    }

    internal sealed class SqlCeTestUpdater : AdoNetBaseUpdater<SqlCeCommand, SqlCeConnection, SqlCeDataAdapter, SqlCeParameter>
    {
        public SqlCeTestUpdater(IAdoNetQuerier associatedQuerier)
            : base(associatedQuerier)
        {
        }

        public override string QuotePrefix => "[";

        public override string QuoteSuffix => "]";

        public override void Open(DataCacheInformation cacheInformation, string query)
        {
            Initialize(cacheInformation);
            Open(query);
        }

        public override void Open(DataCacheInformation cacheInformation, string spName, IAdoNetParameterCollection spParameters)
        {
            Initialize(cacheInformation);
            Open(spName, spParameters);
        }

        public override void Open(string query) => Open(query, null);

        public override void Open(string spName, IAdoNetParameterCollection spParameters) => Open(ConnectionString, spName, spParameters);

        public override void Open(SmartConnectionString connectionString, string query) => Open(connectionString, query, null);

        public override void Open(SmartConnectionString connectionString, string spName, IAdoNetParameterCollection spParameters)
        {
            ConnectionString = connectionString;
            Query = spName;
            AssignNewConnection(new SqlCeConnection(connectionString.ConnectionString), true);

            Command = new SqlCeCommand(ReplaceQueryPlaceholders(spName), Connection) { CommandType = DetectCommandType(spName) };
            if (spParameters != null)
                foreach (SqlCeParameter parameter in spParameters)
                    Command.Parameters.Add(parameter);

            DataAdapter = new SqlCeDataAdapter(Command);
            DataAdapter.RowUpdating += (sender, e) => HandleRowUpdating(e);
            DataAdapter.RowUpdated += (sender, e) =>
            {
                HandleRowUpdated(e);
                if (e.StatementType == StatementType.Insert)
                    LastIdentityValue = Convert.ToInt32(((DbParameter)e.Command.Parameters["@ID"]).Value, CultureInfo.InvariantCulture);
            };
            CommandBuilder = new SqlCeCommandBuilder(DataAdapter);
            ApplySettingsToCommandBuilder();

            DataSet = new DataSet();
            DataAdapter.Fill(DataSet);
        }

        // As the VistaDB updaters do: the insert reads back the identity it created through the output parameter @ID.
        protected override void OnBeforeUpdate()
        {
            base.OnBeforeUpdate();
            var insert = (SqlCeCommand)((SqlCeCommandBuilder)CommandBuilder).GetInsertCommand().Clone();
            insert.CommandText += " SET @ID = @@identity ";
            insert.Parameters.Add(new SqlCeParameter { ParameterName = "@ID", Direction = ParameterDirection.Output, DbType = DbType.Int32 });
            DataAdapter.InsertCommand = insert;
        }
    }
}
