namespace NorvoFen.RuntimeBase.Code.Ftp
{
    using System;

    /// <summary>
    /// <see cref="EventArgs"/> used by <see cref="FtpEventSink.OnLog"/>.
    /// </summary>
    public class FtpEventSinkLogArgs : EventArgs
    {
        #region enum DirectionType

        /// <summary>
        /// Type of <see cref="FtpEventSinkLogArgs.Direction"/> for <see cref="FtpEventSinkLogArgs"/>.
        /// </summary>
        public enum DirectionType
        {
            /// <summary>
            /// Info is from server
            /// </summary>
            FromServer,

            /// <summary>
            /// Info is from client
            /// </summary>
            FromClient,

            /// <summary>
            /// Info is not from client, but from driver
            /// </summary>
            Informative,

            /// <summary>
            /// Other
            /// </summary>
            Other,
        }

        #endregion

        #region Private Members

        /// <summary>
        /// When never set, Message stays null. Direction stays FromServer, the first enum member
        /// with value 0.
        /// </summary>
        private string _message;
        private DirectionType _direction;

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the message.
        /// </summary>
        /// <value>The message.</value>
        public string Message
        {
            get { return _message; }
            // Any value, including null or an empty string, is stored unchecked.
            set { _message = value; }
        }

        /// <summary>
        /// Gets or sets the direction.
        /// </summary>
        /// <value>The direction.</value>
        public DirectionType Direction
        {
            get { return _direction; }
            // No range check is made here. A cast integer outside the defined members is stored as
            // is.
            set { _direction = value; }
        }

        #endregion
    }
}
