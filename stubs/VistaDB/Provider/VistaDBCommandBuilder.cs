// Stand-in for VistaDB's VistaDBCommandBuilder: builds the INSERT, UPDATE and DELETE of an adapter's SELECT.

using System.Data.Common;

namespace VistaDB.Provider
{
    public sealed class VistaDBCommandBuilder : StandInCommandBuilder
    {
        public VistaDBCommandBuilder(VistaDBDataAdapter adapter) : base(adapter) { }

        public new VistaDBCommand GetInsertCommand() => (VistaDBCommand)base.GetInsertCommand();
        public new VistaDBCommand GetUpdateCommand() => (VistaDBCommand)base.GetUpdateCommand();
        public new VistaDBCommand GetDeleteCommand() => (VistaDBCommand)base.GetDeleteCommand();

        protected override void SetRowUpdatingHandler(DbDataAdapter adapter)
        {
            if (adapter == DataAdapter) ((VistaDBDataAdapter)adapter).RowUpdating -= OnRowUpdating;
            else ((VistaDBDataAdapter)adapter).RowUpdating += OnRowUpdating;
        }

        private void OnRowUpdating(object sender, VistaDBRowUpdatingEventArgs e) => RowUpdatingHandler(e);
    }
}
