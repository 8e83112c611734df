/*
 * Wraps ADO.NET RowUpdatingEventArgs for error handlers, raised before a row's command runs.
 * UpdateStatus forwards to the wrapped Status, so a value set by a handler reaches the data
 * adapter directly.
 */
namespace Ralvenor.VoyagerLibrary.Data.Common
{
    using System;
    using System.Data.Common;

    public class RowUpdatingErrorOccursEventArgs : EventArgs
    {
        private readonly RowUpdatingEventArgs _rowUpdatingEventArgs;

        public RowUpdatingErrorOccursEventArgs(RowUpdatingEventArgs rowUpdatingEventArgs)
        {
            _rowUpdatingEventArgs = rowUpdatingEventArgs;
        }

        public RowUpdatingEventArgs RowUpdatingEventArgs
        {
            get { return _rowUpdatingEventArgs; }
        }

        public System.Data.UpdateStatus UpdateStatus
        {
            get { return _rowUpdatingEventArgs.Status; }
            set { _rowUpdatingEventArgs.Status = value; }
        }
    }
}
