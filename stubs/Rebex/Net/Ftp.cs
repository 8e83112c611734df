// Stand-in for Rebex's Ftp client (FTP and FTPS): hands each call on to FluentFTP's FtpClient.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using FluentFTP;
using FluentFTP.Exceptions;
using FluentFTP.Proxy.SyncProxy;
using Rebex.IO;

namespace Rebex.Net
{
    public enum FtpState
    {
        Disconnected,
        Ready,
        LoggedIn
    }

    public enum FtpTransferMode
    {
        Stream,
        /// <summary>
        /// MODE Z; FluentFTP has no compressed mode, so data goes uncompressed.
        /// </summary>
        Zlib
    }

    [Flags]
    public enum FtpOptions
    {
        None = 0,
        /// <summary>
        /// Tolerates servers that close a TLS data connection without close-notify.
        /// </summary>
        ImproperCloseNotify = 1
    }

    public enum FtpSecurity
    {
        Unsecure,
        Implicit,
        Explicit
    }

    public class Ftp : IDisposable
    {
        public const int DefaultPort = 21;

        private FtpClient _client;
        private string _host;
        private int _port;
        private TlsParameters _tls;
        private FtpSecurity _security;
        private FtpState _state;

        public event EventHandler<FtpBatchTransferProgressEventArgs> BatchTransferProgress;
        public event EventHandler<FtpCommandSentEventArgs> CommandSent;
        public event EventHandler<FtpListItemReceivedEventArgs> ListItemReceived;
        public event EventHandler<FtpResponseReadEventArgs> ResponseRead;
        public event EventHandler<FtpStateChangedEventArgs> StateChanged;
        public event EventHandler<FtpTransferProgressEventArgs> TransferProgress;

        // FluentFTP reports no problems or TLS debug lines as events: these have no subscribers to call.
        public event EventHandler<FtpProblemDetectedEventArgs> ProblemDetected { add { } remove { } }
        public event EventHandler<FtpBatchTransferProblemDetectedEventArgs> BatchTransferProblemDetected { add { } remove { } }
        public event EventHandler<FtpTlsDebugEventArgs> TlsDebug { add { } remove { } }

        public ILogWriter LogWriter { get; set; }
        public bool Passive { get; set; } = true;
        public int MaxUploadSpeed { get; set; }
        public FtpTransferMode TransferMode { get; set; }
        public FtpProxy Proxy { get; set; }
        public bool SecureTransfers { get; set; }
        public FtpOptions Options { get; set; }

        public FtpState State
        {
            get { return _state; }
            private set
            {
                if (_state == value) return;
                var old = _state;
                _state = value;
                StateChanged?.Invoke(this, new FtpStateChangedEventArgs { OldState = old, NewState = value });
            }
        }

        public void Connect(string serverName, int serverPort)
        {
            Connect(serverName, serverPort, null, FtpSecurity.Unsecure);
        }

        /// <summary>
        /// Keeps the server and security; FluentFTP opens the connection together with the login.
        /// </summary>
        public void Connect(string serverName, int serverPort, TlsParameters parameters, FtpSecurity security)
        {
            _host = serverName;
            _port = serverPort;
            _tls = parameters;
            _security = security;
            State = FtpState.Ready;
        }

        public void Login(string userName, string password)
        {
            var credentials = new NetworkCredential(userName, password);
            _client = createClient(credentials);
            _client.Config.EncryptionMode = _tls == null ? FtpEncryptionMode.None :
                _security == FtpSecurity.Implicit ? FtpEncryptionMode.Implicit :
                _security == FtpSecurity.Explicit ? FtpEncryptionMode.Explicit : FtpEncryptionMode.None;
            if (_tls != null)
            {
                _client.Config.SslProtocols = _tls.SslProtocols;
                _client.Config.DataConnectionEncryption = SecureTransfers;
                var verifier = _tls.CertificateVerifier ?? CertificateVerifier.Default;
                _client.ValidateCertificate += (control, e) => e.Accept = verifier.Verify(e.Certificate, e.PolicyErrors);
                if (_tls.CertificateRequestHandler?.Chain != null)
                    _client.Config.ClientCertificates.Add(_tls.CertificateRequestHandler.Chain.LeafCertificate);
            }
            if (MaxUploadSpeed > 0) _client.Config.UploadRateLimit = (uint)MaxUploadSpeed;
            _client.LegacyLogger = log;
            call(() => _client.Connect());
            State = FtpState.LoggedIn;
        }

        private FtpClient createClient(NetworkCredential credentials)
        {
            var proxy = Proxy;
            bool bypass = proxy != null && proxy.BypassProxyOnLocal && isLocal(_host);
            if (proxy == null || proxy.ProxyType == FtpProxyType.None || bypass)
                return new FtpClient(_host, credentials, _port);
            var profile = new FtpProxyProfile
            {
                ProxyHost = proxy.Host,
                ProxyPort = proxy.Port,
                ProxyCredentials = string.IsNullOrEmpty(proxy.UserName) ? null : new NetworkCredential(proxy.UserName, proxy.Password),
                FtpHost = _host,
                FtpPort = _port,
                FtpCredentials = credentials
            };
            switch (proxy.ProxyType)
            {
                case FtpProxyType.Socks4: return new FtpClientSocks4Proxy(profile);
                case FtpProxyType.Socks4a: return new FtpClientSocks4aProxy(profile);
                case FtpProxyType.Socks5: return new FtpClientSocks5Proxy(profile);
                default: return new FtpClientHttp11Proxy(profile);
            }
        }

        private static bool isLocal(string host)
        {
            IPAddress address;
            if (IPAddress.TryParse(host, out address)) return IPAddress.IsLoopback(address);
            return host.IndexOf('.') < 0;
        }

        /// <summary>
        /// FluentFTP writes commands as "&gt; ..." and replies as "&lt; ..."; both go to the events
        /// and every line to the log writer.
        /// </summary>
        private void log(FtpTraceLevel level, string message)
        {
            string line = message.Trim();
            if (line.StartsWith(">")) CommandSent?.Invoke(this, new FtpCommandSentEventArgs { Command = line.Substring(1).Trim() });
            else if (line.StartsWith("<")) ResponseRead?.Invoke(this, new FtpResponseReadEventArgs { Response = line.Substring(1).Trim() });
            var writer = LogWriter;
            var logLevel = level == FtpTraceLevel.Error ? LogLevel.Error : level == FtpTraceLevel.Verbose ? LogLevel.Debug : LogLevel.Info;
            if (writer != null && logLevel >= writer.Level) writer.Write(logLevel, typeof(Ftp), GetHashCode(), "FTP", line);
        }

        public ConnectionState GetConnectionState() => new ConnectionState(_client != null && _client.IsConnected);

        public void PutFile(Stream sourceStream, string remotePath)
        {
            long last = 0;
            call(() => client.UploadStream(sourceStream, remotePath, FtpRemoteExists.Overwrite, false, p =>
            {
                TransferProgress?.Invoke(this, new FtpTransferProgressEventArgs
                {
                    BytesTransferred = p.TransferredBytes,
                    BytesSinceLastEvent = p.TransferredBytes - last,
                    Finished = p.Progress >= 100,
                    State = TransferState.Uploading
                });
                last = p.TransferredBytes;
            }));
        }

        /// <summary>
        /// Uploads the contents of a local folder ("folder/*") into the remote folder.
        /// </summary>
        public void Upload(string localPath, string remotePath, TraversalMode mode, TransferMethod method, ActionOnExistingFiles action)
        {
            string localFolder = stripMask(localPath, Path.DirectorySeparatorChar);
            call(() => client.UploadDirectory(localFolder, remotePath, FtpFolderSyncMode.Update,
                action == ActionOnExistingFiles.OverwriteAll ? FtpRemoteExists.Overwrite : FtpRemoteExists.Skip,
                FtpVerify.None, null, p => batchProgress(p, TransferState.Uploading)));
        }

        /// <summary>
        /// Downloads a remote file, or the contents of a remote folder ("folder/*"), into the local folder.
        /// </summary>
        public void Download(string remotePath, string localPath, TraversalMode mode, TransferMethod method, ActionOnExistingFiles action)
        {
            var exists = action == ActionOnExistingFiles.OverwriteAll ? FtpLocalExists.Overwrite : FtpLocalExists.Skip;
            Directory.CreateDirectory(localPath);
            if (remotePath.EndsWith("*"))
            {
                string remoteFolder = stripMask(remotePath, '/');
                call(() => client.DownloadDirectory(localPath, remoteFolder, FtpFolderSyncMode.Update, exists,
                    FtpVerify.None, null, p => batchProgress(p, TransferState.Downloading)));
            }
            else
            {
                string localFile = Path.Combine(localPath, remotePath.Substring(remotePath.LastIndexOf('/') + 1));
                call(() => client.DownloadFile(localFile, remotePath, exists, FtpVerify.None, p => batchProgress(p, TransferState.Downloading)));
            }
        }

        private void batchProgress(FtpProgress p, TransferState state)
        {
            BatchTransferProgress?.Invoke(this, new FtpBatchTransferProgressEventArgs
            {
                FilesProcessed = p.FileIndex + 1,
                FilesTotal = p.FileCount,
                FilesTransferred = p.FileIndex + (p.Progress >= 100 ? 1 : 0),
                LocalPath = p.LocalPath,
                RemotePath = p.RemotePath,
                CurrentFileLength = p.TransferredBytes,
                ProcessedPercentage = (decimal)p.Progress,
                Operation = state.ToString(),
                State = state
            });
        }

        private static string stripMask(string path, char separator)
        {
            int index = Math.Max(path.LastIndexOf('/'), path.LastIndexOf(separator));
            return path.EndsWith("*") && index >= 0 ? path.Substring(0, index) : path;
        }

        public bool FileExists(string remotePath) => call(() => client.FileExists(remotePath));

        public bool DirectoryExists(string remotePath) => call(() => client.DirectoryExists(remotePath));

        public void CreateDirectory(string remotePath)
        {
            call(() => client.CreateDirectory(remotePath, false));
        }

        public void ChangeDirectory(string remotePath)
        {
            call(() => client.SetWorkingDirectory(remotePath));
        }

        public string GetCurrentDirectory() => call(() => client.GetWorkingDirectory());

        public void DeleteFile(string remotePath)
        {
            call(() => client.DeleteFile(remotePath));
        }

        public void RemoveDirectory(string remotePath)
        {
            call(() => client.DeleteDirectory(remotePath, FtpListOption.Auto));
        }

        /// <summary>
        /// Deletes a file, or a folder with all its contents.
        /// </summary>
        public void Delete(string remotePath, TraversalMode mode)
        {
            if (FileExists(remotePath)) DeleteFile(remotePath);
            else call(() => client.DeleteDirectory(remotePath));
        }

        /// <summary>
        /// The items of the current folder.
        /// </summary>
        public FtpItemCollection GetList() => GetItems(null, TraversalMode.NonRecursive);

        /// <summary>
        /// The items of a folder; a trailing "/*" names the folder whose items are listed.
        /// </summary>
        public FtpItemCollection GetItems(string remotePath, TraversalMode mode)
        {
            string folder = remotePath == null ? null : stripMask(remotePath, '/');
            var listing = call(() => folder == null ? client.GetListing() : client.GetListing(folder,
                mode == TraversalMode.Recursive ? FtpListOption.Recursive : FtpListOption.Auto));
            var items = listing.Select(entry => new FtpItem
            {
                Name = entry.Name,
                Path = entry.FullName,
                IsDirectory = entry.Type == FtpObjectType.Directory,
                Length = entry.Size
            }).ToList();
            foreach (var item in items)
                ListItemReceived?.Invoke(this, new FtpListItemReceivedEventArgs { Item = item, ListingType = "List", RawLine = item.Name });
            return new FtpItemCollection(items);
        }

        /// <summary>
        /// The names of a folder's entries.
        /// </summary>
        public string[] GetRawList(string remotePath) => call(() => client.GetNameListing(remotePath));

        public void SendCommand(string command)
        {
            var reply = call(() => client.Execute(command));
            if (!reply.Success)
                throw new FtpException(reply.ErrorMessage, FtpExceptionStatus.ProtocolError, response(reply.Code, reply.ErrorMessage));
        }

        public void Disconnect()
        {
            var current = _client;
            _client = null;
            State = FtpState.Disconnected;
            ClientCall.Close(current, () => current.Disconnect());
        }

        public void Dispose()
        {
            if (_client != null) Disconnect();
        }

        private FtpClient client => ClientCall.Connected(_client);

        private void call(Action action) => ClientCall.Run(action, translate);

        private T call<T>(Func<T> function) => ClientCall.Run(function, translate);

        /// <summary>
        /// The exception with the status that Rebex gives for an exception of the library or the socket, or null.
        /// </summary>
        private Exception translate(Exception x)
        {
            var command = x as FtpCommandException;
            if (command != null)
                return new FtpException(x.Message, FtpExceptionStatus.ProtocolError, response(command.CompletionCode, x.Message), x);
            if (x is TimeoutException)
            {
                var status = State == FtpState.LoggedIn ? FtpExceptionStatus.Timeout : FtpExceptionStatus.ConnectFailure;
                return new FtpException(x.Message, status, null, x);
            }
            if (x is SocketException || x.InnerException is SocketException)
            {
                var status = State == FtpState.LoggedIn ? FtpExceptionStatus.ConnectionClosed : FtpExceptionStatus.ConnectFailure;
                return new FtpException(x.Message, status, null, x);
            }
            if (x is IOException || x is FluentFTP.Exceptions.FtpException)
            {
                var status = State == FtpState.LoggedIn ? FtpExceptionStatus.ConnectionClosed : FtpExceptionStatus.UnclassifiableError;
                return new FtpException(x.Message, status, null, x);
            }
            return null;
        }

        private static FtpResponse response(string code, string message)
        {
            int number;
            int.TryParse(code, out number);
            return new FtpResponse(number, code + " " + message);
        }
    }
}
