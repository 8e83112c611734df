/*
 * Carries an exception to event handlers, which may set RoutingResult to Default, Continue or
 * Stop; it starts at Default, and the exception is fixed at construction.
 */
using System;

namespace NorvoFen.LegacyRuntimeBase.App
{
    public class ExceptionOccurredEventArgs : EventArgs
    {
        public ExceptionOccurredEventArgs(Exception exception)
        {
            this.RoutingResult = HandlerRoutingResult.Default;
            this.Exception = exception;
        }

        public Exception Exception { get; private set; }
        public HandlerRoutingResult RoutingResult { get; set; }

        #region enum HandlerRoutingResult

        public enum HandlerRoutingResult
        {
            Default = 0,
            Continue,
            Stop
        }

        #endregion
    }
}
