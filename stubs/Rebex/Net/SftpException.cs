// Stand-in for Rebex's SftpException: the status that 025 reads from a failed SFTP call.
using System;

namespace Rebex.Net
{
    public enum SftpExceptionStatus
    {
        UnclassifiableError,
        ConnectFailure,
        ProtocolError,
        ConnectionClosed
    }

    [Serializable]
    public class SftpException : Exception
    {
        public SftpException(string message, SftpExceptionStatus status, Exception inner)
            : base(message, inner)
        {
            Status = status;
        }

        public SftpExceptionStatus Status { get; }
    }
}
