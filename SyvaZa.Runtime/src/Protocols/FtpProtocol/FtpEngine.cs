/*
 * Publishes to and reads from an FTP or FTPS server through one Rebex Ftp client that lives as
 * long as the engine. Configure copies the settings onto the client and then stores the
 * configuration, so it has to run before DoOpen, which connects and logs in using the stored
 * configuration. Most operations run their client calls through guardFtpCall, which retries
 * timeouts and dropped connections by reopening the session through checkReopenConnection.
 * _ensuredExistingPaths caches remote folders already known to exist, so uploads skip repeated
 * existence checks; removing folders clears that cache. Client events are written to Trace, and
 * progress events are also passed to the event sink.
 */
#region


using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Rebex.IO;
using Rebex.Net;
using Rebex.Security.Certificates;
using ZetaLongPaths;
using SyvaZa.Runtime.Helper;
using SyvaZa.Runtime.Main;
using SyvaZa.Runtime.Properties;

#endregion

namespace SyvaZa.Runtime.Protocols.FtpProtocol
{
    public class FtpEngine : Base.BasePublishingEngine, IActivePassiveDetectorHolder
    {
        #region Data members

        /// <summary>
        /// Remote folder paths confirmed to exist or just created, matched by exact string. A path
        /// spelled with and without a trailing slash counts as two entries. Removing a folder
        /// empties the whole list.
        /// </summary>
        private readonly List<string> _ensuredExistingPaths;
        /// <summary>
        /// The single client used by every operation; reconnects call Disconnect and then connect
        /// on this same instance.
        /// </summary>
        private readonly Ftp _ftp;

        /// <summary>
        /// Copied from the configuration in Configure; when true, FtpOptions.ImproperCloseNotify is
        /// added to the client options.
        /// </summary>
        private bool _enableImproperDataCloseWorkaround;
        /// <summary>
        /// Rebex security mode picked in ConfigureSecurity; DoOpen passes it to Connect only when
        /// _secureConnect is true.
        /// </summary>
        private Rebex.Net.FtpSecurity _ftpSecurity;
        /// <summary>
        /// Passive mode as configured, captured when Configuration is assigned. resetPassiveMode
        /// restores it before a reconnect, so changes made through CurrentPassiveMode do not carry
        /// over into the new session.
        /// </summary>
        private Base.PassiveMode _originalPassiveMode;
        private bool _secureConnect;
        /// <summary>
        /// Created on the first ConfigureSecurity call and reused on later calls, which overwrite
        /// only the properties they set.
        /// </summary>
        private TlsParameters _tlsParameters;

        #endregion

        #region Constructor

        /// <summary>
        /// All client events are hooked before any connection exists, so connect and login traffic
        /// is traced as well. The log writer wraps this engine and goes through the base
        /// CheckSetLogWriter before it is handed to the client.
        /// </summary>
        public FtpEngine(IPublishingEventSink eventSink)
        {
            Sink = eventSink;
            _ftp = new Ftp();
            _ensuredExistingPaths = new List<string>();

            _ftp.ProblemDetected += _ftp_ProblemDetected;
            _ftp.BatchTransferProblemDetected += ftpBatchTransferProblemDetected;
            _ftp.BatchTransferProgress += ftpBatchTransferProgress;
            _ftp.CommandSent += _ftp_CommandSent;
            _ftp.ListItemReceived += _ftp_ListItemReceived;
            _ftp.ResponseRead += _ftp_ResponseRead;
            _ftp.StateChanged += _ftp_StateChanged;
            _ftp.TlsDebug += _ftp_TlsDebug;
            _ftp.TransferProgress += ftpTransferProgress;

            _ftp.LogWriter = CheckSetLogWriter(new FtpLogWriter(this));
        }

        #endregion

        #region Event handlers

        private void _ftp_ProblemDetected(object sender, FtpProblemDetectedEventArgs e)
        {
            // Only traces the problem; e.Reaction is left unchanged.
            string logMessage = string.Format("[FTP] [Problem detected] - action '{0}', exception '{1}', local item '{2}', local path '{3}', overwrite condition '{4}', problem type '{5}', reaction '{6}', remote item '{7}', remote path '{8}'.", e.Action, e.Exception, e.LocalItem, e.LocalPath, e.OverwriteCondition, e.ProblemType, e.Reaction, e.RemoteItem, e.RemotePath);
            Trace.WriteLine(logMessage);
        }

        // -----------------------------------------------------------

        #region Passive mode

        private FtpConfiguration Configuration
        {
            // The base configuration must be an FtpConfiguration, or this cast throws
            // InvalidCastException.
            get { return (FtpConfiguration)base.Configuration; }
            set
            {
                base.Configuration = value;
                // A null configuration records Automatic as the original mode.
                _originalPassiveMode = value == null ? Base.PassiveMode.Automatic : value.PassiveMode;
            }
        }

        private void resetPassiveMode()
        {
            // Requires a configuration to have been set, because Configuration is dereferenced
            // here.
            Configuration.PassiveMode = _originalPassiveMode;
        }

        Base.PassiveMode IActivePassiveDetectorHolder.CurrentPassiveMode
        {
            get { return Configuration.PassiveMode; }
            // The value is assigned before NotifyPassiveModeChanged, so anything reacting to the
            // notification already sees the new mode.
            set
            {
                Configuration.PassiveMode = value;
                Configuration.NotifyPassiveModeChanged();
            }
        }

        Base.PassiveMode IActivePassiveDetectorHolder.OriginalPassiveMode
        {
            get { return _originalPassiveMode; }
        }

        Ftp IActivePassiveDetectorHolder.Ftp
        {
            get { return _ftp; }
        }

        void IActivePassiveDetectorHolder.LogToSink(string message, string area, LoggingLevel level, LoggingEventArgs.DirectionType direction)
        {
            // Explicit interface member that forwards to the engine's own LogToSink, so the
            // detector logs to the same sink.
            LogToSink(message, area, level, direction);
        }

        #endregion

        // ----------------------------------------------------------------------------------------

        private void ftpTransferProgress(object sender, FtpTransferProgressEventArgs e)
        {
            // With no sink attached, progress is only traced. The sink receives EventArgs.Empty,
            // so byte counts appear only in the trace.
            Trace.WriteLine(string.Format("[FTP] [Transfer progress] - transfered '{0}', since last event '{1}', finished '{2}', state '{3}'.", e.BytesTransferred, e.BytesSinceLastEvent, e.Finished, e.State));
            if (Sink != null) Sink.OnUploadProgress(this, EventArgs.Empty);
        }

        private static void _ftp_TlsDebug(object sender, FtpTlsDebugEventArgs e)
        {
            Trace.WriteLine(string.Format("[FTP] [TLS debug] - group '{0}', level '{1}', source '{2}', type '{3}'.", e.Group, e.Level, e.Source, e.Type));
        }

        private static void _ftp_StateChanged(object sender, FtpStateChangedEventArgs e)
        {
            Trace.WriteLine(string.Format("[FTP] [State changed] - old state '{0}', new state '{1}'.", e.OldState, e.NewState));
        }

        private static void _ftp_ResponseRead(object sender, FtpResponseReadEventArgs e)
        {
            Trace.WriteLine(string.Format("[FTP] [Response read] - response '{0}'.", e.Response));
        }

        private static void _ftp_ListItemReceived(object sender, FtpListItemReceivedEventArgs e)
        {
            Trace.WriteLine(string.Format("[FTP] [List item received] - item '{0}', listing type '{1}', raw line '{2}'.", e.Item, e.ListingType, e.RawLine));
        }

        private static void _ftp_CommandSent(object sender, FtpCommandSentEventArgs e)
        {
            Trace.WriteLine(string.Format("[FTP] [Command sent] - command '{0}'.", e.Command));
        }

        private void ftpBatchTransferProgress(object sender, FtpBatchTransferProgressEventArgs e)
        {
            // Same pattern as single transfers: every batch event is traced, and the sink gets an
            // empty notification.
            Trace.WriteLine(string.Format("[FTP] [Batch transfer progress] - bytes total '{0}', current file length '{1}', current file modified '{2}', files processed '{3}', files total '{4}', files transferred '{5}', local path '{6}', operation '{7}', processed % '{8}', remote path '{9}', state '{10}'.", e.BytesTotal, e.CurrentFileLength, e.CurrentFileModified, e.FilesProcessed, e.FilesTotal, e.FilesTransferred, e.LocalPath, e.Operation, e.ProcessedPercentage, e.RemotePath, e.State));
            if (Sink != null) Sink.OnBatchUploadProgress(this, EventArgs.Empty);
        }

        private static void ftpBatchTransferProblemDetected(object sender, FtpBatchTransferProblemDetectedEventArgs e)
        {
            // e.Exception can be null, so only its message is read, and only when it is present.
            Trace.WriteLine(string.Format("[FTP] [Batch transfer problem detected] - exception '{0}', action '{1}', local file length '{2}', local file modified '{3}', local path '{4}', new name '{5}', possible actions '{6}', problem type '{7}', remote file length '{8}', remote file modified '{9}', remote path '{10}', state '{11}'.", e.Exception == null ? null : e.Exception.Message, e.Action, e.LocalFileLength, e.LocalFileModified, e.LocalPath, e.NewName, e.PossibleActions, e.ProblemType, e.RemoteFileLength, e.RemoteFileModified, e.RemotePath, e.State));
        }

        #endregion

        #region Configuration

        public void Configure(FtpConfiguration configuration)
        {
            // Only PassiveMode.Passive turns client passive mode on; Active and Automatic both
            // start in active mode. Automatic may be switched later through the detector holder.
            _ftp.Passive = configuration.PassiveMode == Base.PassiveMode.Passive;
            // A zero or negative limit leaves the client's current MaxUploadSpeed untouched.
            if (configuration.MaxUploadSpeed > 0) _ftp.MaxUploadSpeed = configuration.MaxUploadSpeed;
            _ftp.TransferMode = configuration.UseCompression ? FtpTransferMode.Zlib : FtpTransferMode.Stream;

            // A port of 0 is replaced with Ftp.DefaultPort and written back into the caller's
            // configuration object.
            if (configuration.Port == 0) configuration.Port = Ftp.DefaultPort;

            if (configuration.Proxy != null) _ftp.Proxy = configuration.Proxy.RebexFtpProxy;
            
            // Any non-null TlsSettings turns on the TLS path, even with SecurityType Unsecure. In
            // that case DoOpen still uses the TLS Connect overload and passes Rebex
            // FtpSecurity.Unsecure.
            if (configuration.TlsSettings != null)
            {
                _secureConnect = true;
                _ftp.SecureTransfers = true;
                ConfigureSecurity(configuration);
            }

            _enableImproperDataCloseWorkaround = configuration.EnableImproperDataCloseWorkaround;
            // This only ORs the flag in; a false value does not remove a flag already set on the
            // client.
            if (_enableImproperDataCloseWorkaround) _ftp.Options |= FtpOptions.ImproperCloseNotify;

            // Assigned last, so the property setter snapshots this configuration's PassiveMode
            // into _originalPassiveMode.
            Configuration = configuration;
        }

        private void ConfigureSecurity(FtpConfiguration configuration)
        {
            // Maps the application's TLS settings onto Rebex TLS parameters. An unknown security
            // type or cipher-suite value throws ArgumentOutOfRangeException after CommonName has
            // already been written.
            if (_tlsParameters == null) _tlsParameters = new TlsParameters();

            // The expected certificate common name is the configured server name.
            _tlsParameters.CommonName = configuration.ServerName;

            switch (configuration.TlsSettings.SecurityType)
            {
                case FtpSecurity.Unsecure:
                    _ftpSecurity = Rebex.Net.FtpSecurity.Unsecure;
                    break;
                case FtpSecurity.Implicit:
                    _ftpSecurity = Rebex.Net.FtpSecurity.Implicit;
                    break;
                case FtpSecurity.Explicit:
                    _ftpSecurity = Rebex.Net.FtpSecurity.Explicit;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            switch (configuration.TlsSettings.AllowedCipherSuites)
            {
                case TlsCipherSuite.Secure:
                    _tlsParameters.AllowedSuites = Rebex.Net.TlsCipherSuite.Secure;
                    break;
                case TlsCipherSuite.All:
                    _tlsParameters.AllowedSuites = Rebex.Net.TlsCipherSuite.All;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            Rebex.Net.TlsVersion tlsVersion = Rebex.Net.TlsVersion.None;
            // Each flag is translated separately. For example, TLS11|TLS12 becomes Rebex
            // TLS11|TLS12, and SSL30 on its own becomes Rebex SSL30.
            if ((configuration.TlsSettings.TlsVersion & TlsVersion.TLS10) != 0) tlsVersion |= Rebex.Net.TlsVersion.TLS10;
            if ((configuration.TlsSettings.TlsVersion & TlsVersion.TLS11) != 0) tlsVersion |= Rebex.Net.TlsVersion.TLS11;
            if ((configuration.TlsSettings.TlsVersion & TlsVersion.TLS12) != 0) tlsVersion |= Rebex.Net.TlsVersion.TLS12;
            if ((configuration.TlsSettings.TlsVersion & TlsVersion.SSL30) != 0) tlsVersion |= Rebex.Net.TlsVersion.SSL30;

            // With no version flag set, any protocol version is allowed instead of none.
            if (tlsVersion == Rebex.Net.TlsVersion.None) tlsVersion = Rebex.Net.TlsVersion.Any;
            _tlsParameters.Version = tlsVersion;

            _tlsParameters.CertificateVerifier = CertificateVerifier.Default;

            // KeyFilePath must not be null, because Trim is called on it directly. An empty or
            // whitespace path falls back to searching the certificate store when the server asks
            // for a client certificate.
            if (!string.IsNullOrEmpty(configuration.TlsSettings.KeyFilePath.Trim()))
            {
                // The PFX file is loaded with its passphrase, and that certificate chain is
                // offered whenever the server requests a client certificate.
                CertificateChain chain = CertificateChain.LoadPfx(configuration.TlsSettings.KeyFilePath, configuration.TlsSettings.KeyFilePassphrase);
                _tlsParameters.CertificateRequestHandler = CertificateRequestHandler.CreateRequestHandler(chain);
            }
            else
            {
                _tlsParameters.CertificateRequestHandler = CertificateRequestHandler.StoreSearch;
            }
        }

        public override void Configure(Base.BasePublishingConfiguration configuration)
        {
            // Non-FTP configurations fail here with InvalidCastException.
            Configure((FtpConfiguration)configuration);
        }

        #endregion

        #region Public methods overrides

        protected override object DoGetImplementation()
        {
            // Hands out the live client; anything the caller does to it affects this engine's
            // session.
            return _ftp;
        }

        /// <summary>
        /// Connects and logs in without the guardFtpCall retry loop. Client exceptions are
        /// translated into PublishingException messages for the common failure cases; anything else
        /// is rethrown unchanged.
        /// </summary>
        protected override OpenResult DoOpen(OpenInformation information)
        {
            var result = new OpenResult();

            try
            {
                // Connect and login are given as a delegate to the guard, which is constructed
                // with this engine as its IActivePassiveDetectorHolder. Through that interface the
                // guard can read and change the passive mode and reach the client.
                ActivePassiveDetectorGuard guard = new ActivePassiveDetectorGuard(
                    this, 
                    () =>
                    {
                        if (_secureConnect)
                        {
                            _ftp.Connect(Configuration.ServerName, Configuration.Port, _tlsParameters, _ftpSecurity);
                        }
                        else
                        {
                            _ftp.Connect(Configuration.ServerName, Configuration.Port);
                        }

                        _ftp.Login(Configuration.UserName, Configuration.Password);
                    });

                // The empty using only constructs and disposes the guard; the connect and login
                // work happens inside that span.
                using (guard)
                {
                }

                return result;
            }
            catch (FtpException x)
            {
                // ConnectFailure is reported as an unknown server, naming the configured host.
                if (x.Status == FtpExceptionStatus.ConnectFailure)
                {
                    string right = string.Format(Resources.FtpEngine_DoOpen_UnknownServer, Configuration.ServerName);
                    throw new PublishingException(right, x);
                }

                if (x.Status == FtpExceptionStatus.ProtocolError)
                {
                    // Reply 530 is treated as bad credentials. Any other protocol error is
                    // rethrown as is and never reaches the quota check below.
                    if (x.Response != null && x.Response.Code == 530)
                    {
                        string right = Resources.FtpEngine_DoOpen_InvalidUserNameOrPassword;
                        throw new PublishingException(right, x);
                    }

                    throw;
                }

                // Reached only for statuses other than ConnectFailure and ProtocolError.
                if (isQuotaExceeded(x))
                {
                    string right = Resources.FtpEngine_DoOpen_NoMoreSpace;
                    throw new PublishingException(right, x);
                }

                throw;
            }
        }

        private static bool isQuotaExceeded(FtpException x)
        {
            // Walks down the InnerException chain while each link is an FtpException. The first
            // link that is not an FtpException becomes null here and ends the walk with false.
            if (x == null) return false;

            if (coreIsQuotaExceeded(x)) return true;

            return isQuotaExceeded(x.InnerException as FtpException);
        }

        private static bool coreIsQuotaExceeded(FtpException x)
        {
            // Both words must appear somewhere in the raw reply, in any order, compared
            // case-insensitively. "552 Disk quota exceeded" matches; "quota OK" does not.
            if (x == null || x.Response == null || string.IsNullOrEmpty(x.Response.Raw)) return false;

            string raw = x.Response.Raw;

            bool hasQuota = raw.IndexOf("quota", StringComparison.InvariantCultureIgnoreCase) >= 0;
            if (!hasQuota) return false;

            bool hasExceeded = raw.IndexOf("exceeded", StringComparison.InvariantCultureIgnoreCase) >= 0;
            return hasExceeded;
        }

        /// <summary>
        /// Each file is uploaded in its own guarded call, so a retry repeats only the current file.
        /// Files are sent one at a time in list order.
        /// </summary>
        protected override SendFileResult DoSendFile(SendFileInformation information)
        {
            SendFileResult result = new SendFileResult();

            foreach (SingleSendFileInformation fileInformation in information.Files)
            {
                // Copied into a local so the delegate, which guardFtpCall may run several times,
                // refers to this iteration's file.
                SingleSendFileInformation captureFileInformation = fileInformation;
                guardFtpCall(
                    delegate
                    {
                        // On a retry the whole delegate runs again from here, so the sink can see
                        // OnStartUpload more than once for the same file.
                        if (!ensureDirectoryCreatedDuringSendFile(captureFileInformation.RemoteFolderPath, true)) return;

                        // we need an explicit full path just in order to be able to fire the EndUpload event
                        string remoteFilePath = ZetaLongPaths.ZlpPathHelper.Combine(captureFileInformation.RemoteFolderPath, new ZlpFileInfo(captureFileInformation.LocalFilePath).Name);

                        if (Sink != null) Sink.OnStartUpload(this, EventArgs.Empty);

                        // The transfer duration covers only opening the local file and PutFile,
                        // not the folder check before it.
                        DateTime startTime = DateTime.Now;
                        // The file is opened read-only through a long-path handle while allowing
                        // other readers; the stream is disposed when PutFile returns or throws.
                        using (Stream fileStream = new FileStream(ZlpIOHelper.CreateFileHandle(captureFileInformation.LocalFilePath, ZetaLongPaths.Native.CreationDisposition.OpenExisting, ZetaLongPaths.Native.FileAccess.GenericRead, ZetaLongPaths.Native.FileShare.Read), FileAccess.Read))
                        {
                            // Trailing slashes are trimmed before a single one is added, so
                            // "/site/" and "a.txt" give "/site/a.txt", as does "/site".
                            _ftp.PutFile(fileStream, captureFileInformation.RemoteFolderPath.TrimEnd('/') + '/' + ZlpPathHelper.GetFileNameFromFilePath(captureFileInformation.LocalFilePath));
                        }
                        DateTime endTime = DateTime.Now;

                        if (Sink != null)
                        {
                            var li = new ZlpFileInfo(captureFileInformation.LocalFilePath);
                            var ea = new PublishingEventSinkEndUploadArgs { LocalFilePath = li, RemoteFolder = captureFileInformation.RemoteFolderPath, RemoteFilePath = remoteFilePath, FileSize = (int)li.Length, TransferDuration = endTime - startTime };
                            Sink.OnEndUpload(this, ea);
                        }

                    });
            }

            return result;
        }

        protected override SendFolderResult DoSendFolder(SendFolderInformation information)
        {
            SendFolderResult result = new SendFolderResult();

            foreach (SingleSendFolderInformation folderInformation in information.Folders)
                guardFtpCall(
                    delegate { doSendOneFolder(information, folderInformation); });

            return result;
        }

        private void doSendOneFolder(SendFolderInformation information, SingleSendFolderInformation folderInformation)
        {
            if (!ensureDirectoryCreatedDuringSendFile(folderInformation.RemoteFolderPath, true)) return;
            // The "*" mask uploads the folder's contents, not the folder itself, into the remote
            // folder, recursing into subfolders. OverwriteExisting chooses between replacing and
            // skipping files already on the server.
            _ftp.Upload(ZlpPathHelper.Combine(folderInformation.LocalFolderPath, "*"), folderInformation.RemoteFolderPath, TraversalMode.Recursive, TransferMethod.Copy, information.OverwriteExisting ? ActionOnExistingFiles.OverwriteAll : ActionOnExistingFiles.SkipAll);
        }

        protected override DownloadFolderResult DoDownloadFolder(DownloadFolderInformation information)
        {
            DownloadFolderResult result = new DownloadFolderResult();

            foreach (SingleDownloadFolderInformation folderInformation in information.Folders)
            {
                // Remote folders that do not exist are skipped without an error.
                // safeDirectoryExists does its own guarded call and can reconnect.
                if (safeDirectoryExists(folderInformation.RemoteFolderPath))
                {
                    SingleDownloadFolderInformation captureFolderInformation = folderInformation;

                    guardFtpCall(
                        delegate { doDownloadOneFolder(captureFolderInformation); });

                }
            }

            return result;
        }

        private void doDownloadOneFolder(SingleDownloadFolderInformation folderInformation)
        {
            // Existing local files are always overwritten.
            _ftp.Download(ZetaLongPaths.ZlpPathHelper.CombineVirtual(folderInformation.RemoteFolderPath, "*"), folderInformation.LocalFolderPath, TraversalMode.Recursive, TransferMethod.Copy, ActionOnExistingFiles.OverwriteAll);
        }

        protected override DownloadFileResult DoDownloadFile(DownloadFileInformation information)
        {
            DownloadFileResult result = new DownloadFileResult();

            foreach (SingleDownloadFileInformation fileInformation in information.Files)
            {
                // This method calls the client directly, not through guardFtpCall, so a failure
                // here propagates without retry or reconnect. Missing remote files are skipped.
                if (_ftp.FileExists(fileInformation.RemoteFilePath))
                {
                    doDownloadOneFile(fileInformation);
                }
            }

            return result;
        }

        private void doDownloadOneFile(SingleDownloadFileInformation fileInformation)
        {
            _ftp.Download(fileInformation.RemoteFilePath, fileInformation.LocalFolderPath, TraversalMode.Recursive, TransferMethod.Copy, ActionOnExistingFiles.OverwriteAll);
        }

        /// <summary>
        /// Unguarded listing of the folder's direct children. For each child directory,
        /// hasChildFolders sends one more listing request, so the cost grows with the number of
        /// subfolders.
        /// </summary>
        protected override BrowseFolderChildFoldersResult DoBrowseFolderChildFolders(BrowseFolderChildFoldersInformation information)
        {
            BrowseFolderChildFoldersResult result = new BrowseFolderChildFoldersResult();

            FtpItemCollection items = _ftp.GetItems(information.RemoteFolderPath, TraversalMode.NonRecursive);
            foreach (FtpItem item in items)
            {
                if (item.IsDirectory)
                {
                    var folder = new SingleBrowseFolderChildFoldersResult { FolderName = item.Name, FolderPath = item.Path, HasChildFolders = hasChildFolders(item) };
                    result.Folders.Add(folder);
                }
            }

            return result;
        }

        private bool hasChildFolders(FileSystemItem item)
        {
            try
            {
                FtpItemCollection items = _ftp.GetItems(item.Path.TrimEnd('/') + "/*", TraversalMode.NonRecursive);
                foreach (FtpItem child in items)
                {
                    if (child.IsDirectory) return true;
                }
                return false;
            }
            catch (FtpException x)
            {
                // Any listing failure is logged and treated as "no child folders", so browsing a
                // single folder still returns results.
                LogToSink(x.Message, "Ignoring FTP exception during child folder browsing.", LoggingLevel.Info, LoggingEventArgs.DirectionType.FromServer);
                return false;
            }
            catch (InvalidOperationException x)
            {
                LogToSink(x.Message, "Ignoring FTP exception during child folder browsing.", LoggingLevel.Info, LoggingEventArgs.DirectionType.FromServer);
                return false;
            }
        }

        private bool ensureDirectoryCreatedDuringSendFile(string remoteFolderPath, bool recursive)
        {
            // Ensures a remote folder exists, creating it if needed. When recursive is true, every
            // parent prefix is ensured first, each non-recursively. The cache returns immediately
            // for a path already confirmed in this session.
            if (_ensuredExistingPaths.Contains(remoteFolderPath)) return true;

            if (recursive)
            {
                const string cr = "/";
                string tmpPath = remoteFolderPath;
                string virtualPath = string.Empty;
                // A leading slash is kept on the prefix being built, so absolute paths stay
                // absolute as their parents are ensured.
                if (tmpPath.IndexOf(cr, StringComparison.Ordinal) == 0)
                {
                    virtualPath += '/';
                    tmpPath = tmpPath.Substring(cr.Length);
                }
                int currSeparatorDelimiterPos;
                // Each segment before a separator is appended to the prefix and ensured. For
                // "/a/b/c" that is the prefix for "a", then for "a/b". "c" has no separator after
                // it, so the full path is handled below. An empty segment from "//" gives index 0
                // and stops the walk.
                while ((currSeparatorDelimiterPos = tmpPath.IndexOf(cr, StringComparison.Ordinal)) > 0)
                {
                    string subPath = tmpPath.Substring(0, currSeparatorDelimiterPos);
                    tmpPath = tmpPath.Substring(currSeparatorDelimiterPos + cr.Length);

                    virtualPath = PathHelper.CombineVirtual(virtualPath, subPath);
                    if (!ensureDirectoryCreatedDuringSendFile(virtualPath, false)) return false;
                }                
            }

            // The existence check goes through safeDirectoryExists, which may reconnect on failure
            // before answering.
            if (safeDirectoryExists(remoteFolderPath))
            {
                _ensuredExistingPaths.Add(remoteFolderPath);
                return true;
            }

            return doCreateDirectory(remoteFolderPath);
        }

        private bool doCreateDirectory(string remoteFolderPath)
        {
            try
            {
                _ftp.CreateDirectory(remoteFolderPath);
            }
            catch(FtpException x)
            {
                // Reply 550 with "file exists" in its message counts as success, because the
                // folder is already there. Every other failure propagates to the caller's guard.
                if (x.Status == FtpExceptionStatus.ProtocolError && x.ProtocolCode=="550" && !string.IsNullOrEmpty(x.ProtocolMessage) && x.ProtocolMessage.IndexOf("file exists", StringComparison.InvariantCultureIgnoreCase) >= 0)
                {
                    LogToSink(string.Format("Silently catching FTP exception when trying to create directory: {0}", x), "Data transfer", LoggingLevel.Info, LoggingEventArgs.DirectionType.FromServer);
                }
                else
                {
                    throw;
                }
            }
            // Cached both after a real creation and after the "file exists" case.
            _ensuredExistingPaths.Add(remoteFolderPath);
            return true;
        }

        /// <summary>
        /// Each path is deleted in its own guarded call. If a FileExists check fails, the code
        /// lists the parent folder and looks for the file name instead. After each attempt, the
        /// parent folder is removed if it is now empty.
        /// </summary>
        protected override RemoveFileResult DoRemoveFile(RemoveFileInformation information)
        {
            var result = new RemoveFileResult();

            foreach (string v in information.RemoteFilePaths)
            {
                string path = v;
                guardFtpCall(
                    delegate
                        {
                            bool fileexists;

                            try
                            {
                                fileexists = _ftp.FileExists(path);
                            }
                            catch (FtpException x)
                            {
                                LogToSink(
                                    "Silently catching FTP exception when checking for file and using alternative method.",
                                    "Data transfer", 
                                    LoggingLevel.Info, LoggingEventArgs.DirectionType.FromServer);

                                // Reconnects first if the failure left the client disconnected or
                                // not logged in. Otherwise the fallback listing continues on the
                                // same session.
                                checkReopenConnection(x);

                                string folderpath;
                                string filename;

                                ExtractFolderPathFromFilePath(path, out folderpath, out filename);
                                if (!string.IsNullOrEmpty(folderpath))
                                {
                                    // This changes the session's current directory, and it stays
                                    // changed after the fallback.
                                    _ftp.ChangeDirectory(folderpath);
                                }

                                FtpItemCollection list = _ftp.GetList();

                                // A name that does not appear in the listing counts as not
                                // existing.
                                fileexists = list[filename] != null;
                            }
                            catch (InvalidOperationException x)
                            {
                                LogToSink("Silently catching FTP exception when checking for file and using alternative method.", "Data transfer", LoggingLevel.Info, LoggingEventArgs.DirectionType.FromServer);

                                checkReopenConnection(x);

                                string folderpath;
                                string filename;

                                ExtractFolderPathFromFilePath(path, out folderpath, out filename);
                                if (!string.IsNullOrEmpty(folderpath))
                                {
                                    _ftp.ChangeDirectory(folderpath);
                                }

                                FtpItemCollection list = _ftp.GetList();

                                fileexists = list[filename] != null;
                            }


                            if (fileexists)
                            {
                                _ftp.DeleteFile(path);
                            }

                            // Runs even when the file was not found, so an empty parent is removed
                            // either way.
                            checkDeleteEmptyFolder(path);
                        });
            }

            return result;
        }

        private void checkDeleteEmptyFolder(string filePath)
        {
            string folderPath;
            string fileName;
            ExtractFolderPathFromFilePath(filePath, out folderPath, out fileName);
            // Checking and removing the folder is best-effort. The work runs in its own guarded
            // call, and any exception that is still thrown is logged and swallowed, so it never
            // makes the file removal fail.
            if (!string.IsNullOrEmpty(folderPath))
            {
                try
                {
                    guardFtpCall(
                        delegate
                        {
                            _ftp.ChangeDirectory(folderPath);
                            FtpItemCollection list = _ftp.GetList();
                            // Any entry at all in the listing keeps the folder.
                            if (list.Count > 0) return;
                            _ftp.RemoveDirectory(folderPath);
                            // The whole cache is cleared, not just this path, so later uploads
                            // check again for any folder that was removed.
                            _ensuredExistingPaths.Clear();
                        });
                }
                catch (Exception e)
                {
                    LogToSink(string.Format("Silently catching FTP exception '{0}' when try to remove empty folder '{1}'.", e.Message, folderPath), "Data transfer", LoggingLevel.Info, LoggingEventArgs.DirectionType.FromServer);                    
                }
            }
        }

        internal static void ExtractFolderPathFromFilePath(string path, out string folderPath, out string fileName)
        {
            // Splits at the last slash after trimming trailing ones. "/a/b/c.txt" gives "/a/b" and
            // "c.txt"; "/a/b/" gives "/a" and "b". "/x" gives an empty folder and "x", while
            // "c.txt" with no slash puts everything in folderPath.
            if (string.IsNullOrEmpty(path))
            {
                folderPath = string.Empty;
                fileName = string.Empty;
                return;
            }

            path = path.TrimEnd('/'); // ignore last '/' (cause it's suspicious as last character but doesn't actually belong to the path)

            int lastSeperatorPos = path.LastIndexOf('/');
            if (lastSeperatorPos < 0)
            {
                folderPath = path;
                fileName = string.Empty;
                return;
            }

            folderPath = path.Substring(0, lastSeperatorPos);
            fileName = (lastSeperatorPos >= path.Length) ? string.Empty : path.Substring(lastSeperatorPos + 1);
        }

        protected override FileExistsResult DoFileExists(FileExistsInformation information)
        {
            // Only assigned inside the delegate. If the guard gives up, it throws instead of
            // returning, so a normal return carries a result.
            FileExistsResult result = null;
            guardFtpCall(
                delegate { result = new FileExistsResult { Exists = _ftp.FileExists(information.RemoteFilePath) }; });

            return result;
        }

        protected override RemoveFolderResult DoRemoveFolder(RemoveFolderInformation information)
        {
            RemoveFolderResult result = new RemoveFolderResult();

            foreach (string remoteFolderPath in information.RemoteFolderPaths)
            {
                string captureRemoteFolderPath = remoteFolderPath;
                guardFtpCall(
                    delegate
                    {
                        // Nothing happens for a path that does not exist.
                        bool exists = safeDirectoryExists(captureRemoteFolderPath);

                        // if caller specified remove the folder only if it is empty, then check the content / silently quit if not empty
                        if (exists && information.OnlyIfEmpty)
                        {
                            // With OnlyIfEmpty, any raw listing line, including lines for files,
                            // keeps the folder.
                            exists = _ftp.GetRawList(captureRemoteFolderPath).Length <= 0;
                        }

                        // remove the folder regardless of wether it is empty or not, if it exists.
                        if (exists)
                        {
                            // Deletes the folder with all its contents; the whole cache is then
                            // cleared, so cached subfolders are re-checked by later uploads.
                            _ftp.Delete(captureRemoteFolderPath, TraversalMode.Recursive);
                            // Runs after the recursive delete; the Clear below then empties the
                            // whole list anyway.
                            if (_ensuredExistingPaths.Contains(captureRemoteFolderPath))
                            {
                                _ensuredExistingPaths.Remove(captureRemoteFolderPath);
                            }
                            _ensuredExistingPaths.Clear();
                        }
                    });
            }

            return result;
        }

        /// <summary>
        /// Records the current directory only for the log message. If DirectoryExists still throws
        /// an FtpException after guardFtpCall's own handling, the code disconnects, runs the reopen
        /// check and tries once more; that second attempt's exceptions propagate.
        /// InvalidOperationException is not caught here.
        /// </summary>
        private bool safeDirectoryExists(string path)
        {
            string curr = null;
            guardFtpCall(delegate { curr = _ftp.GetCurrentDirectory(); });

            try
            {
                bool result = false;
                guardFtpCall(
                    delegate { result = _ftp.DirectoryExists(path); });
                return result;
            }
            catch (FtpException x)
            {
                LogToSink(x.Message, string.Format("Getting FTP exception during DirectoryExists checking. Path = '{0}', current directory = '{1}'.", path, curr), LoggingLevel.Info, LoggingEventArgs.DirectionType.FromServer);
                // Disconnecting first means the reopen check that follows sees a dropped session,
                // not a half-working one.
                safeClose();
                checkReopenConnection(x);

                bool result = false;
                guardFtpCall(
                    delegate { result = _ftp.DirectoryExists(path); });
                return result;
            }
        }

        protected override ExecuteCommandResult DoExecuteCommand(ExecuteCommandInformation information)
        {
            ExecuteCommandResult result = new ExecuteCommandResult();

            // Each command is sent in its own guarded call, in order. Server replies are not
            // checked here, so a failed command shows up only if the client throws.
            foreach (string command in information.Commands)
            {
                string capturedCommand = command;
                guardFtpCall(delegate { _ftp.SendCommand(capturedCommand); });
            }

            return result;
        }

        protected override CloseResult DoClose(CloseInformation information)
        {
            CloseResult result = new CloseResult();

            // Errors during disconnect are logged and swallowed, so closing does not throw from
            // here.
            safeClose();

            return result;
        }

        #endregion

        #region Helper methods / nested classes

        protected delegate void FtpCall();
        protected delegate bool HandleException(Exception x);
        /// <summary>
        /// Runs the call and retries certain failures. Timeouts get up to three retries.
        /// ConnectionClosed and InvalidOperationException share a second counter, also capped at
        /// three. Each retry waits 500 ms and reconnects if needed. For example, timeout, timeout,
        /// closed, success makes four attempts with about 1.5 s of sleep. The whole delegate runs
        /// again on every attempt.
        /// </summary>
        protected void guardFtpCall(FtpCall call, HandleException handleException = null)
        {
            int reauthenticationCounter = 0;
            int socketExceptionCounter = 0;

            while (true)
            {
                try // reauthentication if timeout situation occurred
                {
                    // Each attempt runs inside a fresh guard that is built and disposed
                    // immediately, the same way DoOpen uses it.
                    ActivePassiveDetectorGuard guard = new ActivePassiveDetectorGuard(this, () => call());

                    using (guard)
                    {
                    }
                }
                catch (Exception x)
                {
                    // If handleException returns true, the exception is swallowed and the loop
                    // ends without another attempt.
                    if (handleException != null && handleException(x)) break;

                    if (x is FtpException)
                    {
                        var rx = (FtpException)x;

                        if (rx.Status == FtpExceptionStatus.Timeout)
                        {
                            if (reauthenticationCounter < 3)
                            {
                                reauthenticationCounter++;
                                Thread.Sleep(500);
                                checkReopenConnection(x); // reopen maybe recovers exceptions
                            }
                            else
                            {
                                // The fourth timeout is rethrown; the counter is per guardFtpCall
                                // invocation, not per engine.
                                throw;
                            }
                        }
                        else if (rx.Status == FtpExceptionStatus.ConnectionClosed)
                        {
                            if (socketExceptionCounter < 3)
                            {
                                socketExceptionCounter++;
                                Thread.Sleep(500);
                                checkReopenConnection(x); // reopen maybe recovers exceptions
                            }
                            else
                            {
                                throw;
                            }
                        }
                        else
                        {
                            throw;
                        }
                    }
                    else if (x is InvalidOperationException)
                    {
                        // InvalidOperationException uses the same counter as ConnectionClosed, so
                        // a mix of the two is capped at three retries in total.
                        if (socketExceptionCounter < 3)
                        {
                            socketExceptionCounter++;
                            Thread.Sleep(500);
                            checkReopenConnection(x); // reopen maybe recovers exceptions
                        }
                        else
                        {
                            throw;
                        }
                    }
                    else
                    {
                        // Any other exception, or an FtpException with a different status, is
                        // rethrown on its first occurrence.
                        throw;
                    }

                    continue;
                }

                break;
            }
        }

        private void checkReopenConnection(Exception x)
        {
            LogToSink("Silently catching FTP exception (socket) and trying to login again.", "Data transfer", LoggingLevel.Info, LoggingEventArgs.DirectionType.FromServer);
            LogToSink(x.Message, "Data transfer", LoggingLevel.Info, LoggingEventArgs.DirectionType.FromServer);

            // Only a session that is disconnected or not logged in is rebuilt; a healthy one is
            // left as it is. The passive mode is reset before reconnecting so the new session
            // starts from the configured mode. The reopen uses an empty OpenInformation.
            if (!_ftp.GetConnectionState().Connected || _ftp.State != FtpState.LoggedIn)
            {
                resetPassiveMode();
                safeClose();
                Open(new OpenInformation());
            }
        }

        private void safeClose()
        {
            // Disconnect failures are logged and ignored, which lets reconnect and close continue
            // past a broken socket.
            if (_ftp != null)
            {
                try
                {
                    _ftp.Disconnect();
                }
                catch (Exception toBeSilentlyIgnored)
                {
                    LogToSink("Silently catching FTP exception when trying to FTP-disconnect.", "Data transfer", LoggingLevel.Info, LoggingEventArgs.DirectionType.FromServer);
                    LogToSink(toBeSilentlyIgnored.Message, "Data transfer", LoggingLevel.Info, LoggingEventArgs.DirectionType.FromServer);
                }
            }
        }

        #endregion
    }
}
