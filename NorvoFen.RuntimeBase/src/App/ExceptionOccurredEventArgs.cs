using System;

namespace NorvoFen.RuntimeBase.App
{
    /// <summary>
    /// Für Ereignisse beim Auftreten von Ausnahmen.
    /// </summary>
    public class ExceptionOccurredEventArgs : EventArgs
    {
        /// <summary>
        /// Routings-Ergebnis - welcher Handler als nächstes aufgerufen wird.
        /// </summary>
        public enum HandlerRoutingResult
        {
            /// <summary>
            /// Standard-Behandlung.
            /// </summary>
            Default,

            /// <summary>
            /// Nächsten Handler aufrufen.
            /// </summary>
            Continue,

            /// <summary>
            /// Keinen weiteren Handler aufrufen.
            /// </summary>
            Stop
        }

        /// <summary>
        /// Initialisiert eine neue Instanz des ExceptionOccurredEventArgs-Typs.
        /// </summary>
        /// <param name="exception">Ausnahme.</param>
        public ExceptionOccurredEventArgs( Exception exception )
        {
            // RoutingResult starts as Default, the enum's zero value, until a handler sets
            // Continue or Stop. The exception is stored as given; null is not rejected.
            Exception = exception;
        }

        /// <summary>
        /// Ausnahme.
        /// </summary>
        public Exception Exception { get; }

        /// <summary>
        /// Routings-Ergebnis - ob weitere Handler aufgerufen werden sollen.
        /// </summary>
        public HandlerRoutingResult RoutingResult { get; set; }
    }
}
