// Stand-in for Rebex's FtpException: the status and server reply that 025 reads from a failed FTP call.
using System;

namespace Rebex.Net
{
    public enum FtpExceptionStatus
    {
        UnclassifiableError,
        ConnectFailure,
        ProtocolError,
        Timeout,
        ConnectionClosed
    }

    /// <summary>
    /// A server reply: its code and the raw text.
    /// </summary>
    public class FtpResponse
    {
        public FtpResponse(int code, string raw)
        {
            Code = code;
            Raw = raw;
        }

        public int Code { get; }
        public string Raw { get; }
        public override string ToString() => Raw;
    }

    [Serializable]
    public class FtpException : Exception
    {
        public FtpException(string message, FtpExceptionStatus status, FtpResponse response = null, Exception inner = null)
            : base(message, inner)
        {
            Status = status;
            Response = response;
        }

        public FtpExceptionStatus Status { get; }
        public FtpResponse Response { get; }
        public string ProtocolCode => Response?.Code.ToString();
        public string ProtocolMessage => Response?.Raw;
    }
}
