using System;
using System.ComponentModel;
using NorvoFen.RuntimeBase.Sys;

namespace NorvoFen.RuntimeBase.BackgroundThreading
{
    public class ExtendedRunWorkerCompletedEventArgs : EventArgs
    {
        /// <summary>
        /// From https://stackoverflow.com/questions/1093032/stop-at-breakpoints-when-marked-threaddebuggernonusercode-attribute
        /// https://stackoverflow.com/questions/5594028/propagating-exception-from-separate-thread-to-parent
        /// </summary>
        public ExtendedRunWorkerCompletedEventArgs( RunWorkerCompletedEventArgs e, Exception? additionalException )
        {
            UserCancelled = e.Cancelled;
            // Reading e.Result throws when Error is set or the work was cancelled, so Result is taken
            // only when neither applies, and UserState only when there is no error.
            Result = e.Error == null && !e.Cancelled ? e.Result : null;
            // A passed-in exception takes precedence over the worker's own error.
            Error = additionalException ?? e.Error?.CheckUnwindAutomatially();
            UserState = e.Error == null ? e.UserState : null;
        }

        bool UserCancelled { get; }

        public bool Cancelled => UserCancelled || Error is OperationCanceledException;

        /// <summary>
        /// Cancellation exceptions count as Cancelled, not as errors.
        /// </summary>
        public bool HasError => Error != null && ( Error is not OperationCanceledException );

        public object? Result { get; }

        public Exception? Error { get; }

        public object? UserState { get; }
    }
}
