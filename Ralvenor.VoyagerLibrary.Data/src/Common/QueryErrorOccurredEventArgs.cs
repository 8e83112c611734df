/*
 * Passes a query exception and its retry count to a handler, whose ContinueMode choice starts as
 * ForwardError and may be changed.
 */
namespace Ralvenor.VoyagerLibrary.Data.Common
{
    using System;

    public class QueryErrorOccurredEventArgs : EventArgs
    {
        public QueryErrorOccurredEventArgs(Exception exception, int retryCount)
        {
            Exception = exception;
            RetryCount = retryCount;
            ContinueMode = ErrorContinueMode.ForwardError;
        }

        public Exception Exception { get; private set; }

        public ErrorContinueMode ContinueMode { get; set; }

        public int RetryCount { get; private set; }
    }
}
