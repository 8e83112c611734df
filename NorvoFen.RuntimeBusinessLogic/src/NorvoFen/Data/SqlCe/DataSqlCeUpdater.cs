// NorvoFen.Data (a product assembly that is not in the repository; only 006 uses it): the updater of DataSqlCeQuerier;
// an insert reads the identity it created back through the output parameter @ID.
using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlServerCe;
using System.Globalization;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Base;
using Ralvenor.VoyagerLibrary.Data.Caching;

namespace NorvoFen.Data.SqlCe
{
    public sealed class DataSqlCeUpdater : AdoNetBaseUpdater<SqlCeCommand, SqlCeConnection, SqlCeDataAdapter, SqlCeParameter>
    {
        private readonly IAdoNetQuerier _associatedQuerier;

        public DataSqlCeUpdater(IAdoNetQuerier associatedQuerier)
            : base(associatedQuerier)
        {
            _associatedQuerier = associatedQuerier;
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
                (_associatedQuerier as DataSqlCeQuerier)?.NotifyDataModified(e.Command.CommandText);
                if (e.StatementType == StatementType.Insert)
                    LastIdentityValue = Convert.ToInt32(((DbParameter)e.Command.Parameters["@ID"]).Value, CultureInfo.InvariantCulture);
            };
            CommandBuilder = new SqlCeCommandBuilder(DataAdapter);
            ApplySettingsToCommandBuilder();

            DataSet = new DataSet();
            DataAdapter.Fill(DataSet);
        }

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
