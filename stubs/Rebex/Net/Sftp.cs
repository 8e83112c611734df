// Stand-in for Rebex's Sftp client: hands each call on to SSH.NET's SftpClient.
using System;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using Rebex.IO;
using Renci.SshNet;
using Renci.SshNet.Common;
using Renci.SshNet.Sftp;

namespace Rebex.Net
{
    public enum SftpState
    {
        Disconnected,
        Connected,
        Authenticated
    }

    public class Sftp : IDisposable
    {
        private SftpClient _client;
        private string _host;
        private int _port;
        private SftpState _state;

        public event EventHandler<SshMessageEventArgs> BannerReceived;
        public event EventHandler<SshFingerprintEventArgs> FingerprintCheck;
        public event EventHandler<SshAuthenticationRequestEventArgs> AuthenticationRequest;
        public event EventHandler<SftpListItemReceivedEventArgs> ListItemReceived;
        public event EventHandler<SftpStateChangedEventArgs> StateChanged;
        public event EventHandler<SftpTransferProgressEventArgs> TransferProgress;

        // The stand-in runs no batch transfers and SSH.NET reports no single packets: these have no subscribers to call.
        public event EventHandler<SftpBatchTransferProblemDetectedEventArgs> BatchTransferProblemDetected { add { } remove { } }
        public event EventHandler<SftpBatchTransferProgressEventArgs> BatchTransferProgress { add { } remove { } }
        public event EventHandler<SftpCommandSentEventArgs> CommandSent { add { } remove { } }
        public event EventHandler<SftpResponseReadEventArgs> ResponseRead { add { } remove { } }

        public ILogWriter LogWriter { get; set; }
        public Proxy Proxy { get; set; }

        public SftpState State
        {
            get { return _state; }
            private set
            {
                if (_state == value) return;
                var old = _state;
                _state = value;
                StateChanged?.Invoke(this, new SftpStateChangedEventArgs { OldState = old, NewState = value });
            }
        }

        /// <summary>
        /// Keeps the server; SSH.NET opens the connection together with the login.
        /// </summary>
        public void Connect(string serverName, int serverPort)
        {
            _host = serverName;
            _port = serverPort;
            State = SftpState.Connected;
        }

        public void Login(string userName, string password)
        {
            login(userName, password, null);
        }

        public void Login(string userName, SshPrivateKey privateKey)
        {
            login(userName, null, privateKey);
        }

        private void login(string userName, string password, SshPrivateKey key)
        {
            var info = SshLogin.Create(_host, _port, userName, password, key, Proxy,
                e => AuthenticationRequest?.Invoke(this, e),
                message => BannerReceived?.Invoke(this, new SshMessageEventArgs { Message = message }));
            _client = new SftpClient(info);
            _client.HostKeyReceived += (sender, e) =>
            {
                var args = new SshFingerprintEventArgs { Fingerprint = e.FingerPrintSHA256 };
                FingerprintCheck?.Invoke(this, args);
                e.CanTrust = args.Accept;
            };
            call(() => _client.Connect());
            write("Logged in as " + userName + ".");
            State = SftpState.Authenticated;
        }

        private void write(string message)
        {
            var writer = LogWriter;
            if (writer != null && LogLevel.Info >= writer.Level) writer.Write(LogLevel.Info, typeof(Sftp), GetHashCode(), "SFTP", message);
        }

        public ConnectionState GetConnectionState() => new ConnectionState(_client != null && _client.IsConnected);

        public void PutFile(Stream sourceStream, string remotePath)
        {
            ulong last = 0;
            call(() => client.UploadFile(sourceStream, remotePath, true, bytes =>
            {
                TransferProgress?.Invoke(this, new SftpTransferProgressEventArgs
                {
                    BytesTransferred = (long)bytes,
                    BytesSinceLastEvent = (long)(bytes - last),
                    State = TransferState.Uploading
                });
                last = bytes;
            }));
            TransferProgress?.Invoke(this, new SftpTransferProgressEventArgs { BytesTransferred = (long)last, Finished = true, State = TransferState.Uploading });
        }

        public bool FileExists(string remotePath) => call(() => client.Exists(remotePath) && !client.GetAttributes(remotePath).IsDirectory);

        public bool DirectoryExists(string remotePath) => call(() => client.Exists(remotePath) && client.GetAttributes(remotePath).IsDirectory);

        public void CreateDirectory(string remotePath)
        {
            call(() => client.CreateDirectory(remotePath));
        }

        public void ChangeDirectory(string remotePath)
        {
            call(() => client.ChangeDirectory(remotePath));
        }

        public void DeleteFile(string remotePath)
        {
            call(() => client.DeleteFile(remotePath));
        }

        public void RemoveDirectory(string remotePath)
        {
            call(() => client.DeleteDirectory(remotePath));
        }

        /// <summary>
        /// Deletes a file, or a folder with all its contents.
        /// </summary>
        public void Delete(string remotePath, TraversalMode mode)
        {
            call(() => delete(remotePath));
        }

        private void delete(string remotePath)
        {
            if (!client.GetAttributes(remotePath).IsDirectory)
            {
                client.DeleteFile(remotePath);
                return;
            }
            foreach (var entry in list(remotePath)) delete(entry.FullName);
            client.DeleteDirectory(remotePath);
        }

        private System.Collections.Generic.IEnumerable<ISftpFile> list(string remotePath) =>
            client.ListDirectory(remotePath).Where(entry => entry.Name != "." && entry.Name != "..");

        /// <summary>
        /// The items of the current folder.
        /// </summary>
        public SftpItemCollection GetList()
        {
            var items = call(() => list(client.WorkingDirectory).Select(entry => new SftpItem
            {
                Name = entry.Name,
                Path = entry.FullName,
                IsDirectory = entry.IsDirectory,
                Length = entry.Length
            }).ToList());
            foreach (var item in items) ListItemReceived?.Invoke(this, new SftpListItemReceivedEventArgs { Item = item, RawLine = item.Name });
            return new SftpItemCollection(items);
        }

        /// <summary>
        /// The names of a folder's entries.
        /// </summary>
        public string[] GetRawList(string remotePath) => call(() => list(remotePath).Select(entry => entry.Name).ToArray());

        public void Disconnect()
        {
            var current = _client;
            _client = null;
            State = SftpState.Disconnected;
            ClientCall.Close(current, () => current.Disconnect());
        }

        public void Dispose()
        {
            if (_client != null) Disconnect();
        }

        private SftpClient client => ClientCall.Connected(_client);

        private void call(Action action) => ClientCall.Run(action, translate);

        private T call<T>(Func<T> function) => ClientCall.Run(function, translate);

        /// <summary>
        /// The exception with the status that Rebex gives for an exception of the library or the socket, or null.
        /// </summary>
        private Exception translate(Exception x)
        {
            if (x is SshConnectionException || x is SocketException || x is SshOperationTimeoutException)
            {
                var status = State == SftpState.Authenticated ? SftpExceptionStatus.ConnectionClosed : SftpExceptionStatus.ConnectFailure;
                return new SftpException(x.Message, status, x);
            }
            if (x is SshException)
                return new SftpException(x.Message, SftpExceptionStatus.ProtocolError, x);
            return null;
        }
    }

    public class SftpItem : FileSystemItem
    {
    }

    public class SftpItemCollection : System.Collections.Generic.List<SftpItem>
    {
        public SftpItemCollection(System.Collections.Generic.IEnumerable<SftpItem> items) : base(items)
        {
        }
    }
}
