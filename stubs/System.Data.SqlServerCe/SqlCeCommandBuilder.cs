// Stand-in for SQL Server Compact's SqlCeCommandBuilder: builds the INSERT, UPDATE and DELETE of an adapter's SELECT.

using System.Data.Common;

namespace System.Data.SqlServerCe
{
    public sealed class SqlCeCommandBuilder : StandInCommandBuilder
    {
        public SqlCeCommandBuilder() : base(null) { }
        public SqlCeCommandBuilder(SqlCeDataAdapter adapter) : base(adapter) { }

        public new SqlCeCommand GetInsertCommand() => (SqlCeCommand)base.GetInsertCommand();
        public new SqlCeCommand GetUpdateCommand() => (SqlCeCommand)base.GetUpdateCommand();
        public new SqlCeCommand GetDeleteCommand() => (SqlCeCommand)base.GetDeleteCommand();

        protected override void SetRowUpdatingHandler(DbDataAdapter adapter)
        {
            if (adapter == DataAdapter) ((SqlCeDataAdapter)adapter).RowUpdating -= OnRowUpdating;
            else ((SqlCeDataAdapter)adapter).RowUpdating += OnRowUpdating;
        }

        private void OnRowUpdating(object sender, SqlCeRowUpdatingEventArgs e) => RowUpdatingHandler(e);
    }
}
