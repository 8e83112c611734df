/*
 * Wraps the IPWorks Ftp component behind operations to connect, upload, check for a file, delete,
 * manage folders and send raw commands, and forwards the component's events to an optional
 * IFtpEventSink. OpenConnection must run first. It records its arguments in _currentLogInfo, which
 * checkReopenConnection reuses to log on again after a socket reset, and it applies the Proxy
 * assigned beforehand. Each remote operation runs inside guardFtpCall, which retries socket resets
 * and lets a per-call handler turn chosen IPWorks errors into success. FileExists and the
 * OnDirList handler communicate through _fileExistsFileFound, and folder creation remembers the
 * folders it made in _existingFolders.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using nsoftware.IPWorks;
using Zeta.EnterpriseLibrary.Common.Collections;
using Zeta.EnterpriseLibrary.Common.IO;
using Zeta.EnterpriseLibrary.Logging;
using NorvoFen.RuntimeBase.Properties;
using IPWorksException=nsoftware.IPWorks.IPWorksException;

namespace NorvoFen.RuntimeBase.Code.Ftp {
	public class FtpEngine {
		/// <summary>
		/// Holds the last connection settings, both for reconnecting and for ToString. ToString
		/// formats the server, user, port, passive mode and any proxy, but not Password.
		/// </summary>
		private class FtpLogInfo {
			public override string ToString() {
				string retVal = String.Format(
					Resources.Str_FtpEngine_FtpEngineFtpLogInfoToStringInfo1,
					new object[] { ServerName, UserName, Port, UsePassive } );
				if(Proxy != null && Proxy.Type != FtpProxy.ProxyType.None) {
					retVal += String.Format(
					Resources.Str_FtpEngine_FtpEngineFtpLogInfoToStringInfo2,
					new object[] { Proxy.Type, Proxy.Host, Proxy.Port, Proxy.UserName } );
				}
				return retVal;
			}

			public string ServerName { get; set; }

			public string UserName { get; set; }

			public int Port { get; set; }

			public bool UsePassive { get; set; }

			public FtpProxy Proxy { get; set; }

			public string Password { get; set; }

			public string AdditionalConfigurationSettings { get; set; }
		}

		/// <summary>
		/// FileExists reports a file as missing only when this code comes with a last server reply
		/// whose code is 550.
		/// </summary>
		private const int IpwExceptionCodeFileNotFound = 141;
		private const int FtpReplyCodeFileNotFound = 550;
		/// <summary>
		/// Has the same value as IpwExceptionCodeFileNotFound, so the handlers in FileExists and
		/// doMakeDirectory react to the same IPWorks code.
		/// </summary>
		private const int IpwExceptionCodeFtpReplyError = 141;
		private const int IpwExceptionCodeSocketException = 10054;
		private const int IpwExceptionCodeFtpUndefinedError = 700;
		/// <summary>
		/// applyProxy leaves the firewall port unset when the proxy port equals this value or 0.
		/// </summary>
		private const int FtpProxtyDefaultPortNumber = 21;

		/// <summary>
		/// Reset by FileExists and set by coreFtpEngine_OnDirList while ListDirectory runs.
		/// </summary>
		private bool _fileExistsFileFound;
		private readonly IFtpEventSink _sink;
		private FtpProxy _proxy;

		private readonly FtpLogInfo _currentLogInfo = new FtpLogInfo();
		private delegate void FtpCall();
		private delegate bool HandleIpwException(IPWorksException x);
		private delegate bool HandleException(Exception x);

		private readonly nsoftware.IPWorks.Ftp _coreFtpEngine = new nsoftware.IPWorks.Ftp();
		/// <summary>
		/// Entries are added but never removed, so each folder path is sent to MakeDirectory at
		/// most once per engine after it succeeds.
		/// </summary>
		private readonly Set<string> _existingFolders = new Set<string>();
		
		/// <summary>
		/// Every handler subscribed here ends in logToSink, except OnDirList, which only feeds
		/// FileExists.
		/// </summary>
		public FtpEngine(IFtpEventSink sink) {
			_sink = sink;
			_coreFtpEngine.OnDirList += coreFtpEngine_OnDirList;
			_coreFtpEngine.OnPITrail += coreFtpEngine_OnPITrail;
			
			_coreFtpEngine.OnConnectionStatus += _coreFtpEngine_OnConnectionStatus;
			_coreFtpEngine.OnEndTransfer += _coreFtpEngine_OnEndTransfer;
			_coreFtpEngine.OnError += _coreFtpEngine_OnError;
			_coreFtpEngine.OnStartTransfer += _coreFtpEngine_OnStartTransfer;
		}

		private void _coreFtpEngine_OnStartTransfer (object sender, FtpStartTransferEventArgs e) {
			string msg = string.Format( Resources.Str_FtpEngine_Event_StartTransfer, e.Direction);
			logToSink( msg, FtpEventSinkLogArgs.DirectionType.Other );
		}

		private void _coreFtpEngine_OnError (object sender, FtpErrorEventArgs e) {
			string msg = string.Format( Resources.Str_FtpEngine_Event_Error, e.ErrorCode, e.Description );
			logToSink( msg, FtpEventSinkLogArgs.DirectionType.Other );
		}

		private void _coreFtpEngine_OnEndTransfer (object sender, FtpEndTransferEventArgs e) {
			string msg = string.Format( Resources.Str_FtpEngine_Event_EndTransfer, e.Direction );
			logToSink( msg, FtpEventSinkLogArgs.DirectionType.Other );
		}

		private void _coreFtpEngine_OnConnectionStatus (object sender, FtpConnectionStatusEventArgs e) {
			string msg = string.Format( Resources.Str_FtpEngine_Event_ConnectionStatus, e.ConnectionEvent, e.StatusCode, e.Description );
			logToSink( msg, FtpEventSinkLogArgs.DirectionType.Other );
		}

		public void OpenConnection(string serverName, string userName, string password, int port, bool usePassive, string additionalConfigurationSettings) {
			_currentLogInfo.ServerName = serverName;
			_currentLogInfo.UserName = userName;
			_currentLogInfo.Port = port;
			_currentLogInfo.UsePassive = usePassive;
			// Proxy must be assigned before this call: it is recorded here for reconnects, and
			// applyProxy below reads it.
			_currentLogInfo.Proxy = Proxy;
			_currentLogInfo.Password = password;
			_currentLogInfo.AdditionalConfigurationSettings = additionalConfigurationSettings;

			_coreFtpEngine.RemoteHost = serverName;
			_coreFtpEngine.User = userName;
			_coreFtpEngine.Password = password;
			_coreFtpEngine.Passive = usePassive;
            
            // 0 and 21 leave the component's RemotePort untouched; any other value, such as 2121,
            // is assigned.
            switch (port) {
                case 0:
                    // no port specified
                    break;

                case 21:
                    // standard port
                    break;

                default:
                    _coreFtpEngine.RemotePort = port;
                    break;
            }
			
			applyProxy();
			
			// Each non-blank line is trimmed and passed to Config: "A=1\r\n\r\n B=2" results in
			// Config("A=1") and then Config("B=2").
			if (!string.IsNullOrEmpty( additionalConfigurationSettings ) &&
				additionalConfigurationSettings.Trim().Length > 0) {
				string[] lines = additionalConfigurationSettings.Split(
					new [] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries );
				foreach (string l in lines) {
					if (l.Trim().Length > 0) {
						_coreFtpEngine.Config( l.Trim() );
					}
				}
			}
			
			// Logon is not wrapped in guardFtpCall, so its errors reach the caller directly,
			// including when checkReopenConnection calls this during a retry.
			_coreFtpEngine.Logon();
		}

		public void CloseConnection() {
			_coreFtpEngine.Logoff();
		}

		public void SendFile(FileInfo localFilePath, string remoteFolder) {
			SendFile(localFilePath, remoteFolder, FileTransferMode.Binary);
		}
		
		/// <summary>
		/// Refresh makes localFilePath.Length current for the end-upload event. Every step runs
		/// inside the guarded delegate, so a retry after a socket reset sets the mode, the folders
		/// and both file paths again before Upload.
		/// </summary>
		public void SendFile(FileInfo localFilePath, string remoteFolder, FileTransferMode mode) {
			localFilePath.Refresh();
			remoteFolder = PathHelper.ConvertBackSlashsToForwardSlashs( remoteFolder );
			string fileName = localFilePath.Name;
			string remoteFilePath = PathHelper.CombineVirtual( remoteFolder, fileName );

			FtpTransferModes txm;
			switch (mode) {
				case FileTransferMode.Ascii:
					txm = FtpTransferModes.tmASCII;
					break;
				case FileTransferMode.Binary:
					txm = FtpTransferModes.tmBinary;
					break;
				// Any other mode value falls back to binary transfer.
				default:
					txm = FtpTransferModes.tmBinary;
					break;
			}

			guardFtpCall(
				delegate {
							_coreFtpEngine.TransferMode = txm;
							checkCreateFolderPath( remoteFolder );
							_coreFtpEngine.LocalFile = localFilePath.FullName;
							_coreFtpEngine.RemoteFile = remoteFilePath;
							if (_sink != null) {
								FtpEventSinkStartUploadArgs args = new FtpEventSinkStartUploadArgs {
																										LocalFilePath = localFilePath,
																										RemoteFolder = remoteFolder,
																										RemoteFilePath = remoteFilePath
																									};
								_sink.OnStartUpload( this, args );
							}
							// The measured duration covers only Upload, not folder creation or the
							// start event.
							DateTime startDate = DateTime.Now;
							_coreFtpEngine.Upload();
							DateTime endDate = DateTime.Now;
							if (_sink != null) {
								FtpEventSinkEndUploadArgs args = new FtpEventSinkEndUploadArgs {
																									LocalFilePath = localFilePath,
																									RemoteFolder = remoteFolder,
																									RemoteFilePath = remoteFilePath,
																									FileSize = ((int)localFilePath.Length),
																									TransferDuration = endDate - startDate
																								};
								_sink.OnEndUpload( this, args );
							}
						} );
		}

		/// <summary>
		/// Sets RemoteFile to the path and lists it; any directory entry the component reports sets
		/// the flag through OnDirList. An IPWorks 141 error whose last reply starts with 550 counts
		/// as missing and ends the call. Other errors follow guardFtpCall's usual rules and can
		/// throw.
		/// </summary>
		public bool FileExists(string remotePath) {
			remotePath = PathHelper.ConvertBackSlashsToForwardSlashs( remotePath );
			_fileExistsFileFound = false;
			_coreFtpEngine.RemoteFile = remotePath;

			guardFtpCall(
				delegate {
							_coreFtpEngine.ListDirectory();
						},
				delegate(IPWorksException x) {
						if (x.Code == IpwExceptionCodeFileNotFound) {
							int respCode = getFtpResponseCodeFromString( _coreFtpEngine.LastReply );
							if (respCode == FtpReplyCodeFileNotFound) {
								_fileExistsFileFound = false;
								return true;
							}
							return false;
						}
						return false;
					} );

			return _fileExistsFileFound;
		}

		/// <summary>
		/// Parses the first three characters after trimming: "550 No such file" gives 550. Text
		/// shorter than three characters gives 0, and non-numeric leading characters make
		/// Convert.ToInt32 throw FormatException.
		/// </summary>
		private static int getFtpResponseCodeFromString(string message) {
			message = message.Trim();
			if(message.Length < 3) {
				return 0;
			}
			return Convert.ToInt32( message.Substring( 0, 3 ) );
		}

		public void RemoveFile(string remotePath) {
			remotePath = PathHelper.ConvertBackSlashsToForwardSlashs( remotePath );
			guardFtpCall( delegate {
									_coreFtpEngine.DeleteFile( remotePath );
									} );
		}

		/// <summary>
		/// Sends the removal only when onlyIfEmpty is true; with false, nothing is sent.
		/// </summary>
		public void RemoveFolder(string remoteFolder, bool onlyIfEmpty) {
			if (onlyIfEmpty) {
				guardFtpCall(
					delegate {
								_coreFtpEngine.RemoveDirectory(
									PathHelper.ConvertBackSlashsToForwardSlashs(
										remoteFolder ) );
							} );
			}
		}
		
		/// <summary>
		/// retVal is assigned inside the delegate. If guardFtpCall ends through the ignored
		/// ObjectDisposedException case before that assignment, the method returns null.
		/// </summary>
		public string ExecuteCommand(string command) {
			string retVal = null;
			guardFtpCall( delegate {
									_coreFtpEngine.Command = command;
									retVal = _coreFtpEngine.LastReply;
									} );
			return retVal;
		}

		/// <summary>
		/// Empty proxies are stored and returned as null, so callers and applyProxy only ever see
		/// null or a non-empty proxy. A change reaches the component only at the next
		/// OpenConnection.
		/// </summary>
		public FtpProxy Proxy { 
			get {
				if(_proxy == null || _proxy.IsEmpty) {
					return null;
				}
				return _proxy;
			}
			set {
				if(value == null || value.IsEmpty) {
					_proxy = null;
					return;
				}
				_proxy = value;
			}
		}

		public string CurrentFolder {
			get {
				return _coreFtpEngine.RemotePath;
			}
			set {
				string val = PathHelper.ConvertBackSlashsToForwardSlashs( value );
				_coreFtpEngine.RemotePath = val;
			}
		}

		/// <summary>
		/// Creates each level of the path in turn. For "/a/b/c" it makes "/", then joins "a", "b"
		/// and finally the trailing "c" onto the parent with PathHelper.CombineVirtual, calling
		/// doMakeDirectory after each step. An empty path makes a single doMakeDirectory call.
		/// </summary>
		private void checkCreateFolderPath(string remoteFolderPath) {
			remoteFolderPath = PathHelper.ConvertBackSlashsToForwardSlashs( remoteFolderPath );
			if (string.IsNullOrEmpty( remoteFolderPath )) {
				doMakeDirectory( remoteFolderPath );
				return;
			}
			string remainder = remoteFolderPath;
			string parentFolder = string.Empty;
			if (remainder.IndexOf( "/" ) == 0) {
				parentFolder += '/';
				remainder = remainder.Substring( "/".Length );
				doMakeDirectory( parentFolder );
			}
			int firstSep;
			// The loop needs at least one character before the next slash. The segment after the
			// last slash is handled below.
			while ((firstSep = remainder.IndexOf("/")) > 0) {
				string currentFolder = remainder.Substring( 0, firstSep );
				remainder = remainder.Substring( firstSep + "/".Length );
				parentFolder = PathHelper.CombineVirtual( parentFolder, currentFolder );
				doMakeDirectory( parentFolder );
			}
			remainder.Trim( '/' );
			if (!string.IsNullOrEmpty( remainder )) {
				parentFolder = PathHelper.CombineVirtual( parentFolder, remainder );
				doMakeDirectory( parentFolder );
			}
		}

		/// <summary>
		/// Skips folders already in the cache, and a success adds the folder to it. An IPWorks 141
		/// error is logged and the folder is cached as existing. A "/" folder or an inner
		/// IndexOutOfRangeException is logged and ignored without caching, so later calls try
		/// again. Any other error is rethrown.
		/// </summary>
		private void doMakeDirectory(string folder) {
			if (!_existingFolders.Contains( folder )) {
				guardFtpCall( delegate {
										_coreFtpEngine.MakeDirectory( folder );
										_existingFolders.Add( folder );
										},
							delegate(IPWorksException x) {
														if (x.Code == IpwExceptionCodeFtpReplyError) {
															LogCentral.Current.LogWarn(
																"Silently catching FTP exception during remote folder creation.",
																x );
															_existingFolders.Add( folder );
															return true;
															}
														if(!string.IsNullOrEmpty( folder ) &&
															folder == "/" ||
															(x.InnerException != null &&
															x.InnerException is IndexOutOfRangeException)) {
															LogCentral.Current.LogWarn(
																string.Format(
																	"Silently catching exception during remote FTP folder creation for folder '{0}'.",
																	folder ),
																x );
															return true;
															}
														return false;
													} );
			}
		}

		private void coreFtpEngine_OnPITrail(object sender, FtpPITrailEventArgs e) {
			FtpEventSinkLogArgs.DirectionType dirType;
			switch (e.Direction) {
				case 0:
					// dtFromClient, // 0
					dirType = FtpEventSinkLogArgs.DirectionType.FromClient;
					break;
				case 1:
					// dtFromServer, // 1
					dirType = FtpEventSinkLogArgs.DirectionType.FromServer;
					break;
				case 2:
					// dtInformative, // 2
					dirType = FtpEventSinkLogArgs.DirectionType.Informative;
					break;
				// Direction values outside 0–2 are reported as Informative.
				default:
					dirType = FtpEventSinkLogArgs.DirectionType.Informative;
					break;
			}
			logToSink( e.Message, dirType );
		}

		private void coreFtpEngine_OnDirList(object sender, FtpDirListEventArgs e) {
			_fileExistsFileFound = true;
		}

		/// <summary>
		/// Without a sink, messages are dropped. Every message passes through
		/// filterReservedLogPhrases first.
		/// </summary>
		private void logToSink(string message, FtpEventSinkLogArgs.DirectionType direction) {
			if (_sink != null) {
				FtpEventSinkLogArgs args = new FtpEventSinkLogArgs {
																Message = filterReservedLogPhrases( message ),
																Direction = direction
															};

				_sink.OnLog( this, args );
			}
		}
        
		/// <summary>
		/// Only text starting exactly with "PASS" (case-sensitive, at position 0) is replaced by
		/// the fixed resource string, so the PASS command line never reaches the sink. "pass x" and
		/// " PASS x" pass through unchanged.
		/// </summary>
		private static string filterReservedLogPhrases(string text) {
			if (text.IndexOf( "PASS" ) == 0) {
				return Resources.Str_FtpEngine_PassHidden;
			}
			return text;
		}
        
		/// <summary>
		/// Http proxies map to the component's tunnel firewall type and unknown types map to
		/// fwNone. Host, user and password are assigned before the type, and the port is copied
		/// only when it is neither 0 nor 21.
		/// </summary>
		private void applyProxy() {
			FtpProxy proxy = Proxy;
			if (proxy != null && !proxy.IsEmpty) {
				_coreFtpEngine.Firewall.Host = proxy.Host;
				_coreFtpEngine.Firewall.User = proxy.UserName;
				_coreFtpEngine.Firewall.Password = proxy.Password;

				FirewallTypes netProxyType;
				switch (proxy.Type) {
					case FtpProxy.ProxyType.Socks4:
						netProxyType = FirewallTypes.fwSOCKS4;
						break;
					case FtpProxy.ProxyType.Socks5:
						netProxyType = FirewallTypes.fwSOCKS5;
						break;
					case FtpProxy.ProxyType.Http:
						netProxyType = FirewallTypes.fwTunnel;
						break;
					default:
						netProxyType = FirewallTypes.fwNone;
						break;
				}

				_coreFtpEngine.Firewall.FirewallType = netProxyType;
				if (proxy.Port != 0 && proxy.Port != FtpProxtyDefaultPortNumber) {
					_coreFtpEngine.Firewall.Port = proxy.Port;
				}
			}
		}

		#region Retry Helper Methods

		private void guardFtpCall(FtpCall call) {
			guardFtpCall( call, null, null );
		}
		private void guardFtpCall(FtpCall call, HandleIpwException handleIpwException) {
			guardFtpCall( call, handleIpwException, null );
		}
		/// <summary>
		/// A handler that returns true ends the call as a success. Socket resets (10054) are
		/// retried up to 3 times, 500 ms apart, reconnecting if needed. A 700 error caused by
		/// ObjectDisposedException is logged and ignored, which ends the call.
		/// </summary>
		private void guardFtpCall(FtpCall call, HandleIpwException handleIpwException, HandleException handleException) {
			// retryCount is never reset, so a call gets at most four attempts in total, however
			// many resets occur.
			int retryCount = 0;
			while (true) {
				try {
					call();
					break;
				}
				catch (IPWorksFtpException ex) {
					// The handler runs before the built-in rules, so returning true ends even a
					// socket-reset case without a retry. Returning false falls through to those
					// rules.
					if (handleIpwException != null) {
						if (handleIpwException( ex )) {
							break;
						}
					}
					
					if (ex.Code == IpwExceptionCodeSocketException &&
						ex.InnerException is SocketException) {
						// retry to recover
						if (retryCount < 3) {
							++retryCount;
							Thread.Sleep( 500 );
							checkReopenConnection( ex );
							continue;
						}
						throw;
					}
					if (ex.Code == IpwExceptionCodeFtpUndefinedError &&
						ex.InnerException is ObjectDisposedException) {
						LogCentral.Current.LogWarn( "FTP Engine: Ignoring ObjectDisposedException." );
						break;
					}
					else {
						throw;
					}
				}
				catch (Exception x) {
					if (handleException != null) {
						if (handleException( x )) {
							break;
						}
					}
					throw;
				}
			}
		}

		/// <summary>
		/// Logs on again with the recorded settings only when the component reports no connection.
		/// A component that is still connected is simply retried as it is.
		/// </summary>
		private void checkReopenConnection(Exception x) {

			LogCentral.Current.LogWarn( "Silently catching FTP exception (socket) and trying to login again.", x );

			if (_coreFtpEngine == null || !_coreFtpEngine.Connected) {
				OpenConnection( _currentLogInfo.ServerName, _currentLogInfo.UserName, _currentLogInfo.Password,
								_currentLogInfo.Port, _currentLogInfo.UsePassive, _currentLogInfo.AdditionalConfigurationSettings );
			}
		}
		#endregion
	}
}
