using System;

namespace NorvoFen.LegacyRuntimeBase.BackgroundThreading
{
    /// <summary>
    /// Merges a BackgroundWorker result with an exception caught outside DoWork, such as in a
    /// progress handler.
    /// </summary>
    public class ExtendedRunWorkerCompletedEventArgs : EventArgs
    {
        private readonly bool _cancelled;

        public ExtendedRunWorkerCompletedEventArgs(
            System.ComponentModel.RunWorkerCompletedEventArgs e,
            Exception additionalException)
        {
            _cancelled = e.Cancelled;
            // Reading Result on the framework args throws when Error is set or the work was cancelled,
            // so it is only read without an error or cancellation.
            Result = e.Error == null && !e.Cancelled ? e.Result : null;
            UserState = e.Error == null ? e.UserState : null;
            // The extra exception takes precedence over the worker's own error.
            Error = additionalException ?? e.Error;
        }

        public bool Cancelled
        {
            get
            {
                // An OperationCanceledException counts as cancellation, not as an error.
                return _cancelled || Error is OperationCanceledException;
            }
        }

        public bool HasError
        {
            get
            {
                return Error != null && !(Error is OperationCanceledException);
            }
        }

        public object Result { get; private set; }
        public Exception Error { get; private set; }
        public object UserState { get; private set; }
    }
}
