// Stand-in for VistaDB's VistaDBDataAdapter, with its row updating/updated events.

using System.Data;
using System.Data.Common;

namespace VistaDB.Provider
{
    public delegate void VistaDBRowUpdatingEventHandler(object sender, VistaDBRowUpdatingEventArgs e);
    public delegate void VistaDBRowUpdatedEventHandler(object sender, VistaDBRowUpdatedEventArgs e);

    public sealed class VistaDBRowUpdatingEventArgs : RowUpdatingEventArgs
    {
        public VistaDBRowUpdatingEventArgs(DataRow row, IDbCommand command, StatementType statementType, DataTableMapping tableMapping)
            : base(row, command, statementType, tableMapping) { }
    }

    public sealed class VistaDBRowUpdatedEventArgs : RowUpdatedEventArgs
    {
        public VistaDBRowUpdatedEventArgs(DataRow row, IDbCommand command, StatementType statementType, DataTableMapping tableMapping)
            : base(row, command, statementType, tableMapping) { }

        public new VistaDBCommand Command => (VistaDBCommand)base.Command;
    }

    public sealed class VistaDBDataAdapter : DbDataAdapter
    {
        public VistaDBDataAdapter() { }
        public VistaDBDataAdapter(VistaDBCommand selectCommand) => SelectCommand = selectCommand;
        public VistaDBDataAdapter(string selectCommandText, VistaDBConnection connection) => SelectCommand = new VistaDBCommand(selectCommandText, connection);

        public event VistaDBRowUpdatingEventHandler RowUpdating;
        public event VistaDBRowUpdatedEventHandler RowUpdated;

        protected override RowUpdatingEventArgs CreateRowUpdatingEvent(DataRow dataRow, IDbCommand command, StatementType statementType, DataTableMapping tableMapping) =>
            new VistaDBRowUpdatingEventArgs(dataRow, command, statementType, tableMapping);

        protected override RowUpdatedEventArgs CreateRowUpdatedEvent(DataRow dataRow, IDbCommand command, StatementType statementType, DataTableMapping tableMapping) =>
            new VistaDBRowUpdatedEventArgs(dataRow, command, statementType, tableMapping);

        protected override void OnRowUpdating(RowUpdatingEventArgs value) => RowUpdating?.Invoke(this, (VistaDBRowUpdatingEventArgs)value);
        protected override void OnRowUpdated(RowUpdatedEventArgs value) => RowUpdated?.Invoke(this, (VistaDBRowUpdatedEventArgs)value);
    }
}
