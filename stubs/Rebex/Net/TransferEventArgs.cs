// Stand-in for the event arguments that Rebex's Ftp and Sftp share: single and batch transfer progress and problems.
using System;

namespace Rebex.Net
{
    public enum TransferState
    {
        None,
        Uploading,
        Downloading
    }

    public class TransferProgressEventArgs : EventArgs
    {
        public long BytesTransferred { get; set; }
        public long BytesSinceLastEvent { get; set; }
        public bool Finished { get; set; }
        public TransferState State { get; set; }
    }

    public class BatchTransferProgressEventArgs : EventArgs
    {
        public long BytesTotal { get; set; }
        public long CurrentFileLength { get; set; }
        public DateTime CurrentFileModified { get; set; }
        public int FilesProcessed { get; set; }
        public int FilesTotal { get; set; }
        public int FilesTransferred { get; set; }
        public string LocalPath { get; set; }
        public string Operation { get; set; }
        public decimal ProcessedPercentage { get; set; }
        public string RemotePath { get; set; }
        public TransferState State { get; set; }
    }

    public class BatchTransferProblemDetectedEventArgs : EventArgs
    {
        public Exception Exception { get; set; }
        public string Action { get; set; }
        public long LocalFileLength { get; set; }
        public DateTime LocalFileModified { get; set; }
        public string LocalPath { get; set; }
        public string NewName { get; set; }
        public string PossibleActions { get; set; }
        public string ProblemType { get; set; }
        public long RemoteFileLength { get; set; }
        public DateTime RemoteFileModified { get; set; }
        public string RemotePath { get; set; }
        public TransferState State { get; set; }
    }

    /// <summary>
    /// What GetConnectionState reports.
    /// </summary>
    public class ConnectionState
    {
        public ConnectionState(bool connected)
        {
            Connected = connected;
        }

        public bool Connected { get; }
    }
}
