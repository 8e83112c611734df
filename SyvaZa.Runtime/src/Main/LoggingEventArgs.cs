using System;
using SyvaZa.Runtime.Protocols;

namespace SyvaZa.Runtime.Main
{
    /// <summary>
    /// These <see cref="EventArgs"/> are passed when a logging entry is created/received.
    /// </summary>
    public class LoggingEventArgs : EventArgs
    {
        /// <summary>
        /// Creates a new instance of <see cref="LoggingEventArgs"/>.
        /// </summary>
        protected LoggingEventArgs()
        {
        }

        /// <summary>
        /// Creates a new instance of <see cref="LoggingEventArgs"/>.
        /// </summary>
        internal LoggingEventArgs(LoggingLevel level, DirectionType direction, string area, string message)
        {
            // Only the constructor sets all four values at once; UserState is left null here and
            // is for callers to set after construction. Every property keeps a public setter, so
            // any handler receiving this instance can overwrite what later handlers see.
            Level = level;
            // Direction and Area are set for every entry even though the property comments tie
            // them to Ftp and Sftp, so callers of other kinds must still pass a value.
            Direction = direction;
            Area = area;
            // Message is stored as given, without a null check; handlers should allow for a null
            // or empty message.
            Message = message;
        }

        /// <summary>
        /// A user-defined state object.
        /// </summary>
        public object UserState { get; set; }
        /// <summary>
        /// The <see cref="LoggingLevel"/> of the log entry.
        /// </summary>
        public LoggingLevel Level { get; set; }
        /// <summary>
        /// The <see cref="DirectionType"/> of the log entry (for Ftp and Sftp).
        /// </summary>
        public DirectionType Direction { get; set; }
        /// <summary>
        /// The area of the log entry (for Ftp and Sftp).
        /// </summary>
        public string Area { get; set; }
        /// <summary>
        /// The message of the log entry.
        /// </summary>
        public string Message { get; set; }
        /// <summary>
        /// The direction from the view of the client:<br />
        /// <list type="table">
        /// <listheader><term>Enum</term><description>Description</description></listheader>
        /// <item><term><see cref="FromServer"/></term><description>The data comes from the server.</description></item>
        /// <item><term><see cref="FromClient"/></term><description>The data comes from the client.</description></item>
        /// <item><term><see cref="Informative"/></term><description>The data is informative (no client/server communication).</description></item>
        /// <item><term><see cref="Other"/></term><description>Other data.</description></item>
        /// </list>
        /// </summary>
        public enum DirectionType
        {
            /// <summary>
            /// The data comes from the server.
            /// </summary>
            FromServer,
            /// <summary>
            /// The data comes from the client.
            /// </summary>
            FromClient,
            /// <summary>
            /// The data is informative (no client/server communication).
            /// </summary>
            Informative,
            /// <summary>
            /// Other data.
            /// </summary>
            Other
        }

    }
}
