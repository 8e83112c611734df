// Stand-in for the event arguments of Rebex's Sftp and Scp clients, raised by their stand-ins.
using System;
using System.Collections.Generic;

namespace Rebex.Net
{
    public class SshFingerprintEventArgs : EventArgs
    {
        public string Fingerprint { get; set; }
        public bool Accept { get; set; }
    }

    public class SshMessageEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

    public class SshAuthenticationRequestItem
    {
        public string Prompt { get; set; }
        public bool IsSecret { get; set; }
        public string Response { get; set; }
    }

    public class SshAuthenticationRequestEventArgs : EventArgs
    {
        public string Name { get; set; }
        public string Instructions { get; set; }
        public IList<SshAuthenticationRequestItem> Items { get; set; }
    }

    public class SftpTransferProgressEventArgs : TransferProgressEventArgs
    {
    }

    public class SftpBatchTransferProgressEventArgs : BatchTransferProgressEventArgs
    {
    }

    public class SftpBatchTransferProblemDetectedEventArgs : BatchTransferProblemDetectedEventArgs
    {
    }

    public class SftpStateChangedEventArgs : EventArgs
    {
        public SftpState OldState { get; set; }
        public SftpState NewState { get; set; }
    }

    public class SftpResponseReadEventArgs : EventArgs
    {
        public string Response { get; set; }
    }

    public class SftpCommandSentEventArgs : EventArgs
    {
        public string Command { get; set; }
    }

    public class SftpListItemReceivedEventArgs : EventArgs
    {
        public SftpItem Item { get; set; }
        public string RawLine { get; set; }
    }

    public class ScpTransferProgressEventArgs : TransferProgressEventArgs
    {
        public string LocalPath { get; set; }
        public string RemotePath { get; set; }
    }
}
