// Stand-in for the event arguments of Rebex's Ftp client, raised by the Ftp stand-in.
using System;

namespace Rebex.Net
{
    public class FtpTransferProgressEventArgs : TransferProgressEventArgs
    {
    }

    public class FtpBatchTransferProgressEventArgs : BatchTransferProgressEventArgs
    {
    }

    public class FtpBatchTransferProblemDetectedEventArgs : BatchTransferProblemDetectedEventArgs
    {
    }

    public class FtpProblemDetectedEventArgs : EventArgs
    {
        public string Action { get; set; }
        public Exception Exception { get; set; }
        public FtpItem LocalItem { get; set; }
        public string LocalPath { get; set; }
        public string OverwriteCondition { get; set; }
        public string ProblemType { get; set; }
        public string Reaction { get; set; }
        public FtpItem RemoteItem { get; set; }
        public string RemotePath { get; set; }
    }

    public class FtpTlsDebugEventArgs : EventArgs
    {
        public string Group { get; set; }
        public LogLevel Level { get; set; }
        public string Source { get; set; }
        public string Type { get; set; }
    }

    public class FtpStateChangedEventArgs : EventArgs
    {
        public FtpState OldState { get; set; }
        public FtpState NewState { get; set; }
    }

    public class FtpResponseReadEventArgs : EventArgs
    {
        public string Response { get; set; }
    }

    public class FtpCommandSentEventArgs : EventArgs
    {
        public string Command { get; set; }
    }

    public class FtpListItemReceivedEventArgs : EventArgs
    {
        public FtpItem Item { get; set; }
        public string ListingType { get; set; }
        public string RawLine { get; set; }
    }
}
