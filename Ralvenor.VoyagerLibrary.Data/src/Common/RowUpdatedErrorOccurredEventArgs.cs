/*
 * Wraps ADO.NET RowUpdatedEventArgs for error handlers. UpdateStatus reads and writes the wrapped
 * Status directly, so a handler that sets it changes what the data adapter sees for that row.
 */
namespace Ralvenor.VoyagerLibrary.Data.Common
{
    using System;
    using System.Data.Common;

    public class RowUpdatedErrorOccurredEventArgs : EventArgs
    {
        private readonly RowUpdatedEventArgs _rowUpdatedEventArgs;

        public RowUpdatedErrorOccurredEventArgs(RowUpdatedEventArgs rowUpdatedEventArgs)
        {
            _rowUpdatedEventArgs = rowUpdatedEventArgs;
        }

        public RowUpdatedEventArgs RowUpdatedEventArgs
        {
            get { return _rowUpdatedEventArgs; }
        }

        public System.Data.UpdateStatus UpdateStatus
        {
            get { return _rowUpdatedEventArgs.Status; }
            set { _rowUpdatedEventArgs.Status = value; }
        }
    }
}
