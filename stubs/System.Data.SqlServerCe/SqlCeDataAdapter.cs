// Stand-in for SQL Server Compact's SqlCeDataAdapter, with its row updating/updated events.

using System.Data.Common;

namespace System.Data.SqlServerCe
{
    public delegate void SqlCeRowUpdatingEventHandler(object sender, SqlCeRowUpdatingEventArgs e);
    public delegate void SqlCeRowUpdatedEventHandler(object sender, SqlCeRowUpdatedEventArgs e);

    public sealed class SqlCeRowUpdatingEventArgs : RowUpdatingEventArgs
    {
        public SqlCeRowUpdatingEventArgs(DataRow row, IDbCommand command, StatementType statementType, DataTableMapping tableMapping)
            : base(row, command, statementType, tableMapping) { }
    }

    public sealed class SqlCeRowUpdatedEventArgs : RowUpdatedEventArgs
    {
        public SqlCeRowUpdatedEventArgs(DataRow row, IDbCommand command, StatementType statementType, DataTableMapping tableMapping)
            : base(row, command, statementType, tableMapping) { }
    }

    public sealed class SqlCeDataAdapter : DbDataAdapter
    {
        public SqlCeDataAdapter() { }
        public SqlCeDataAdapter(SqlCeCommand selectCommand) => SelectCommand = selectCommand;
        public SqlCeDataAdapter(string selectCommandText, SqlCeConnection connection) => SelectCommand = new SqlCeCommand(selectCommandText, connection);

        public event SqlCeRowUpdatingEventHandler RowUpdating;
        public event SqlCeRowUpdatedEventHandler RowUpdated;

        protected override RowUpdatingEventArgs CreateRowUpdatingEvent(DataRow dataRow, IDbCommand command, StatementType statementType, DataTableMapping tableMapping) =>
            new SqlCeRowUpdatingEventArgs(dataRow, command, statementType, tableMapping);

        protected override RowUpdatedEventArgs CreateRowUpdatedEvent(DataRow dataRow, IDbCommand command, StatementType statementType, DataTableMapping tableMapping) =>
            new SqlCeRowUpdatedEventArgs(dataRow, command, statementType, tableMapping);

        protected override void OnRowUpdating(RowUpdatingEventArgs value) => RowUpdating?.Invoke(this, (SqlCeRowUpdatingEventArgs)value);
        protected override void OnRowUpdated(RowUpdatedEventArgs value) => RowUpdated?.Invoke(this, (SqlCeRowUpdatedEventArgs)value);
    }
}
