/*
 * Publishes files to an SFTP server through one Rebex Sftp client, tracing its events and
 * reporting upload start, progress and end to an IPublishingEventSink. Configure must come before
 * Open, because the Configuration property casts the base configuration to SftpConfiguration; Open
 * connects and logs in with a private key or a password. Uploads, file and folder removals and
 * existence checks each run inside guardFtpCall, which retries after a closed connection and
 * reopens it. A cache of remote folders known to exist is shared by uploads and removals, so each
 * folder is checked or created once until a removal prunes it.
 */
using Rebex.IO;
using ZetaLongPaths.Native;
using SyvaZa.Runtime.Helper;
using SyvaZa.Runtime.Main;
using SyvaZa.Runtime.Protocols.FtpProtocol;

namespace SyvaZa.Runtime.Protocols.SftpProtocol
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.IO;
	using System.Threading;
	using Rebex.Net;
	using ZetaLongPaths;

	public class SftpEngine : Base.BasePublishingEngine
	{
		#region Fields

		/// <summary>
		/// Remote folder paths already confirmed or created, matched as exact strings, so "/a" and
		/// "/a/" are separate entries; it lets uploads skip repeated DirectoryExists calls.
		/// </summary>
		private readonly List<string> _ensuredExistingPaths;

		private readonly Sftp _sftp;

		/// <summary>
		/// 1 after Connect returns and 0 after Disconnect, always read and written through
		/// Interlocked.
		/// </summary>
		private long _isConnected;

		#endregion

		#region Constructors and Destructors

		public SftpEngine(IPublishingEventSink eventSink)
		{
			this._sftp = new Sftp();
			this.Sink = eventSink;
			this._ensuredExistingPaths = new List<string>();

			this._sftp.BannerReceived += this._sftp_BannerReceived;
			this._sftp.BatchTransferProblemDetected += sftpBatchTransferProblemDetected;
			this._sftp.BatchTransferProgress += this.sftpBatchTransferProgress;
			this._sftp.CommandSent += sftpCommandSent;
			this._sftp.FingerprintCheck += this._sftp_FingerprintCheck;
			this._sftp.ListItemReceived += this._sftp_ListItemReceived;
			this._sftp.ResponseRead += this._sftp_ResponseRead;
			this._sftp.StateChanged += this._sftp_StateChanged;
			this._sftp.TransferProgress += this.sftpTransferProgress;

			// The client's log entries go to an FtpLogWriter bound to this engine, after passing
			// through the base class's CheckSetLogWriter.
			this._sftp.LogWriter = CheckSetLogWriter(new FtpLogWriter(this));
		}

		#endregion
		#region Properties

		protected SftpConfiguration Configuration
		{
			get
			{
				return (SftpConfiguration)base.Configuration;
			}

			set
			{
				base.Configuration = value;
			}
		}

		#endregion

		#region Methods

		private void _sftp_FingerprintCheck(object sender, SshFingerprintEventArgs e)
		{
			e.Accept = true;

			Trace.WriteLine(
				string.Format(
					"[SFTP] [Fingerprint check] - accept '{0}', fingerprint '{1}'.",
					e.Accept,
					e.Fingerprint));
		}

		private void _sftp_BannerReceived(object sender, SshMessageEventArgs e)
		{
			Trace.WriteLine(string.Format("[SFTP] [Banner received] - message '{0}'.", e.Message));
		}

		private void sftpTransferProgress(object sender, SftpTransferProgressEventArgs e)
		{
			Trace.WriteLine(
				string.Format(
					"[SFTP] [Transfer progress] - transfered '{0}', since last event '{1}', finished '{2}', state '{3}'.",
					e.BytesTransferred, e.BytesSinceLastEvent, e.Finished, e.State));

			// Only a notification is forwarded; the byte counts of the event reach Trace alone.
			if (this.Sink != null)
			{
				this.Sink.OnUploadProgress(this, EventArgs.Empty);
			}
		}

		private void _sftp_StateChanged(object sender, SftpStateChangedEventArgs e)
		{
			Trace.WriteLine(
				string.Format(
					"[SFTP] [State changed] - old state '{0}', new state '{1}'.",
					e.OldState,
					e.NewState));
		}

		private void _sftp_ResponseRead(object sender, SftpResponseReadEventArgs e)
		{
			Trace.WriteLine(
				string.Format(
					"[SFTP] [Response read] - response '{0}'.",
					e.Response));
		}

		private void _sftp_ListItemReceived(object sender, SftpListItemReceivedEventArgs e)
		{
			Trace.WriteLine(
				string.Format(
					"[SFTP] [List item received] - item '{0}', raw line '{1}'.",
					e.Item, e.RawLine));
		}

		private static void sftpCommandSent(object sender, SftpCommandSentEventArgs e)
		{
			Trace.WriteLine(string.Format("[SFTP] [Command sent] - command '{0}'.", e.Command));
		}

		private void sftpBatchTransferProgress(object sender, SftpBatchTransferProgressEventArgs e)
		{
			Trace.WriteLine(
				string.Format(
					"[SFTP] [Batch transfer progress] - bytes total '{0}', current file length '{1}', current file modified '{2}', files processed '{3}', files total '{4}', files transferred '{5}', local path '{6}', operation '{7}', processed % '{8}', remote path '{9}', state '{10}'.",
					e.BytesTotal,
					e.CurrentFileLength,
					e.CurrentFileModified,
					e.FilesProcessed,
					e.FilesTotal,
					e.FilesTransferred,
					e.LocalPath,
					e.Operation,
					e.ProcessedPercentage,
					e.RemotePath,
					e.State));

			Sink.OnBatchUploadProgress(this, EventArgs.Empty);
		}

		private static void sftpBatchTransferProblemDetected(object sender, SftpBatchTransferProblemDetectedEventArgs e)
		{
			Trace.WriteLine(
				string.Format(
					"[SFTP] [Batch transfer problem detected] - exception '{0}', action '{1}', local file length '{2}', local file modified '{3}', local path '{4}', new name '{5}', possible actions '{6}', problem type '{7}', remote file length '{8}', remote file modified '{9}', remote path '{10}', state '{11}'.",
					e.Exception == null ? null : e.Exception.Message,
					e.Action,
					e.LocalFileLength,
					e.LocalFileModified,
					e.LocalPath,
					e.NewName,
					e.PossibleActions,
					e.ProblemType,
					e.RemoteFileLength,
					e.RemoteFileModified,
					e.RemotePath,
					e.State));
		}

		public void Configure(SftpConfiguration configuration)
		{
			// A null proxy leaves the client's proxy as it was; the configuration is stored after
			// the proxy is applied.
			if (configuration.Proxy != null)
			{
				this._sftp.Proxy = configuration.Proxy.RebexSftpProxy;
			}

			Configuration = configuration;
		}

		public override void Configure(Base.BasePublishingConfiguration configuration)
		{
			Configure((SftpConfiguration)configuration);
		}

		protected override object DoGetImplementation()
		{
			return this._sftp;
		}

		protected override OpenResult DoOpen(OpenInformation information)
		{
			OpenResult result = new OpenResult();

			this._sftp.Connect(Configuration.ServerName, Configuration.Port);
			// The flag is set before Login so that a failed login still lets DoClose disconnect.
			Interlocked.Exchange(ref this._isConnected, 1);

			// The handler is subscribed before Login so that prompts the server raises during
			// login reach it.
			this._sftp.AuthenticationRequest += this._sftp_AuthenticationRequest;
			// A configured private key takes precedence; the plain password login is used only
			// when no key is set.
			if (Configuration.SshPrivateKey == null)
			{
				this._sftp.Login(Configuration.UserName, Configuration.Password);
			}
			else
			{
				this._sftp.Login(Configuration.UserName, Configuration.SshPrivateKey.PrivateKey);
			}

			return result;
		}

		/// <summary>
		/// Logs the prompt name, instructions and every prompt item to the sink. It then answers
		/// only the first item, with the configured password, when that item is secret or its
		/// prompt contains "password" in any letter case. For example, "Password: " lowercases to
		/// "password: " and is answered, while later items stay unanswered.
		/// </summary>
		private void _sftp_AuthenticationRequest(object sender, SshAuthenticationRequestEventArgs e)
		{
			LogToSink(
				@"Received SFTP authentication request. Dumping values:",
				@"Connect",
				LoggingLevel.Info,
				LoggingEventArgs.DirectionType.Informative);

			LogToSink(
					string.Format(
					@"Name = '{0}', instructions = '{1}', {2} items.",
				e.Name,
				e.Instructions,
				e.Items == null ? 0 : e.Items.Count),
				@"Connect",
				LoggingLevel.Info,
				LoggingEventArgs.DirectionType.Informative);

			if (e.Items != null)
			{
				for (int index = 0; index < e.Items.Count; index++)
				{
					LogToSink(
				string.Format(
						@"Item {0} of {1}: Is secret = {2}, prompt = '{3}'.",
					index + 1,
				e.Items.Count,
				e.Items[index].IsSecret,
				e.Items[index].Prompt),
				@"Connect",
				LoggingLevel.Info,
				LoggingEventArgs.DirectionType.Informative);
				}
			}

			if (e.Items != null && e.Items.Count > 0)
			{
				if (e.Items[0].IsSecret ||
					(e.Items[0].Prompt ?? string.Empty).ToLowerInvariant()
						.Contains(@"password".ToLowerInvariant()))
				{
					e.Items[0].Response = Configuration.Password;
				}
			}
		}

		protected override SendFileResult DoSendFile(SendFileInformation information)
		{
			SendFileResult result = new SendFileResult();

			foreach (SingleSendFileInformation file in information.Files)
			{
				// Each file runs in its own guarded call, so a retry after a dropped connection
				// repeats only this file's folder check and upload.
				guardFtpCall(
					delegate
						{
							if (!ensureDirectoryCreatedDuringSendFile(file.RemoteFolderPath, true))
							{
								// This return leaves only the delegate, so the file is skipped and
								// the loop continues with the next one.
								return;
							}

							// This path is built only for the end-upload event; the upload target
							// below is joined with '/' instead.
							string remoteFilePath = ZlpPathHelper.Combine(file.RemoteFolderPath, new ZlpFileInfo(file.LocalFilePath).Name);

							if (this.Sink != null)
							{
								this.Sink.OnStartUpload(this, EventArgs.Empty);
							}

							// The measured time runs from opening the local file to the end of
							// PutFile.
							var startTime = DateTime.Now;

							using (
								FileStream fileStream = new FileStream(
									ZlpIOHelper.CreateFileHandle(
										file.LocalFilePath,
										CreationDisposition.OpenExisting,
										ZetaLongPaths.Native.FileAccess.GenericRead,
										ZetaLongPaths.Native.FileShare.Read),
									System.IO.FileAccess.Read))
							{
								this._sftp.PutFile(
									fileStream,
									file.RemoteFolderPath.TrimEnd(new char[] { '/' }) + '/' +
									ZlpPathHelper.GetFileNameFromFilePath(file.LocalFilePath));
							}

							var endTime = DateTime.Now;
							if (Sink != null)
							{
								ZlpFileInfo fileInfo = new ZlpFileInfo(file.LocalFilePath);

								PublishingEventSinkEndUploadArgs singleSendFileEventArgs = new PublishingEventSinkEndUploadArgs
																							   {
																								   LocalFilePath = fileInfo,
																								   RemoteFolder = file.RemoteFolderPath,
																								   RemoteFilePath = remoteFilePath,
																								   FileSize = (int)fileInfo.Length,
																								   TransferDuration = endTime - startTime
																							   };
								Sink.OnEndUpload(this, singleSendFileEventArgs);
							}
						});
			}

			return result;
		}

		protected override SendFolderResult DoSendFolder(SendFolderInformation information)
		{
			throw new NotImplementedException();
		}

		protected override DownloadFolderResult DoDownloadFolder(DownloadFolderInformation information)
		{
			throw new NotImplementedException();
		}

		protected override DownloadFileResult DoDownloadFile(DownloadFileInformation information)
		{
			throw new NotImplementedException();
		}

		protected override BrowseFolderChildFoldersResult DoBrowseFolderChildFolders(BrowseFolderChildFoldersInformation information)
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// Returns true at once when the exact path is cached. With recursive set, each ancestor is
		/// first ensured on its own, non-recursively. For example, "/a/b/c" keeps a leading "/" in
		/// combined, then visits "a" and "b", joining each onto combined with
		/// PathHelper.CombineVirtual, and leaves the last segment "c" to the full-path check below.
		/// An empty segment, as in "/a//b", stops the walk, because the next slash is then found at
		/// index 0.
		/// </summary>
		private bool ensureDirectoryCreatedDuringSendFile(string remoteFolderPath, bool recursive)
		{
			if (this._ensuredExistingPaths.Contains(remoteFolderPath))
			{
				return true;
			}

			if (recursive)
			{
				string restOfName = remoteFolderPath;
				string combined = string.Empty;

				// A leading slash is moved into combined so the ancestor paths stay rooted.
				if (restOfName.IndexOf("/", StringComparison.Ordinal) == 0)
				{
					combined += '/';
					restOfName = restOfName.Substring("/".Length);
				}

				int index;
				while ((index = restOfName.IndexOf("/", StringComparison.Ordinal)) > 0)
				{
					string currentPath = restOfName.Substring(0, index);
					restOfName = restOfName.Substring(index + "/".Length);

					combined = PathHelper.CombineVirtual(combined, currentPath);

					if (!ensureDirectoryCreatedDuringSendFile(combined, false))
					{
						return false;
					}
				}
			}
			// This check runs for the full path and, from the recursive walk, for each ancestor:
			// an existing folder is cached and a missing one is created.
			bool exists = this._sftp.DirectoryExists(remoteFolderPath);
			if (exists)
			{
				this._ensuredExistingPaths.Add(remoteFolderPath);
				return true;
			}

			return doCreateDirectory(remoteFolderPath);
		}

		/// <summary>
		/// Caches the folder after creating it; an exception from CreateDirectory propagates to the
		/// surrounding guarded call.
		/// </summary>
		private bool doCreateDirectory(string remoteFolderPath)
		{
			this._sftp.CreateDirectory(remoteFolderPath);
			this._ensuredExistingPaths.Add(remoteFolderPath);
			return true;
		}

		protected override RemoveFileResult DoRemoveFile(RemoveFileInformation information)
		{
			RemoveFileResult result = new RemoveFileResult();

			foreach (string remoteFilePath in information.RemoteFilePaths)
			{
				string filePath = remoteFilePath;

				guardFtpCall(
					delegate
						{
							// Paths that do not exist are skipped without error.
							bool exists = this._sftp.FileExists(filePath);
							if (exists)
							{
								this._sftp.DeleteFile(filePath);

								checkDeleteEmptyFolder(filePath);
							}
						});
			}

			return result;
		}

		/// <summary>
		/// Splits the path with FtpEngine.ExtractFolderPathFromFilePath, changes the client's
		/// current directory to that folder and lists it; an empty listing removes the folder and
		/// drops it from the cache. Any error, even after the guarded retries, is logged to the
		/// sink and swallowed, so a file removal never fails because of this step. The client's
		/// current directory stays changed afterwards.
		/// </summary>
		private void checkDeleteEmptyFolder(string filePath)
		{
			string folderPath;
			string fileName;

			FtpEngine.ExtractFolderPathFromFilePath(filePath, out folderPath, out fileName);

			if (string.IsNullOrEmpty(folderPath))
			{
				// Probably in root folder.
				return;
			}

			try
			{
				guardFtpCall(
				delegate
				{
					this._sftp.ChangeDirectory(folderPath);
					SftpItemCollection folderItems = this._sftp.GetList();
					if (folderItems.Count <= 0)
					{
						this._sftp.RemoveDirectory(folderPath);
						this._ensuredExistingPaths.Remove(folderPath);
					}
				});
				return;
			}
			catch (Exception exc)
			{
				LogToSink(
					string.Format(
						@"Silently catching FTP exception '{0}' when try to remove empty folder '{1}'.",
						exc.Message,
						folderPath),
					@"Data transfer",
					LoggingLevel.Info,
					LoggingEventArgs.DirectionType.FromServer);
				return;
			}
		}

		protected override RemoveFolderResult DoRemoveFolder(RemoveFolderInformation information)
		{
			RemoveFolderResult result = new RemoveFolderResult();

			foreach (string remoteFolderPath in information.RemoteFolderPaths)
			{
				string folderPath = remoteFolderPath;

				guardFtpCall(
					delegate
						{
							bool exists = this._sftp.DirectoryExists(folderPath);
							// With OnlyIfEmpty, a folder whose raw listing has any entries is
							// treated as absent and kept.
							if (exists && information.OnlyIfEmpty)
							{
								exists = this._sftp.GetRawList(folderPath).Length <= 0;
							}
							if (exists)
							{
								// Removes the folder with all its content, then clears the whole
								// cache, since any cached subfolders of the removed folder are
								// gone too.
								this._sftp.Delete(folderPath, TraversalMode.Recursive);
								if (this._ensuredExistingPaths.Contains(folderPath))
								{
									this._ensuredExistingPaths.Remove(folderPath);
								}
								this._ensuredExistingPaths.Clear();
							}
						});
			}

			return result;
		}

		protected override ExecuteCommandResult DoExecuteCommand(ExecuteCommandInformation information)
		{
			throw new NotImplementedException(@"Command execution is not supported by the SFTP protocol.");
		}

		protected override CloseResult DoClose(CloseInformation information)
		{
			CloseResult result = new CloseResult();

			// Both checks must pass, so a repeated Close or a Close after a failed Connect does
			// nothing.
			if (this._sftp.State != SftpState.Disconnected && Interlocked.Read(ref this._isConnected) == 1)
			{
				this._sftp.Disconnect();
				Interlocked.Exchange(ref this._isConnected, 0);
			}

			return result;
		}

		#region FTP Called Methods

		protected void guardFtpCall(FtpCall call)
		{
			this.guardFtpCall(call, null);
		}

		/// <summary>
		/// Runs the call until it succeeds, and a handler returning true ends the loop as handled.
		/// Only an SftpException with status ConnectionClosed is retried, each time after a 500 ms
		/// pause and a reconnect check, at most three times, so the call runs at most four times:
		/// four such failures in a row rethrow the fourth. Any other exception is rethrown at once,
		/// and throw keeps its stack trace.
		/// </summary>
		protected void guardFtpCall(FtpCall call, HandleException handleException)
		{
			int currentRetrial = 0;

			while (true)
			{
				try
				{
					call();
					break;
				}
				catch (Exception x)
				{
					if (handleException != null && handleException(x))
					{
						break;
					}

					if (x is SftpException && ((SftpException)x).Status == SftpExceptionStatus.ConnectionClosed)
					{
						if (currentRetrial < 3)
						{
							currentRetrial++;

							// Wait a little before retrying
							Thread.Sleep(500);

							// If the connection is closed. Reopen it.
							checkReopenConnection(x);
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
			}
		}

		/// <summary>
		/// Logs the exception to the sink and calls Open with an empty OpenInformation only when
		/// the client reports no live connection.
		/// </summary>
		private void checkReopenConnection(Exception x)
		{
			LogToSink("Silently catching FTP exception (socket) and trying to login again.", "Data transfer", LoggingLevel.Info, LoggingEventArgs.DirectionType.FromServer);
			LogToSink(x.Message, "Data transfer", LoggingLevel.Info, LoggingEventArgs.DirectionType.FromServer);

			if (!this._sftp.GetConnectionState().Connected)
			{
				Open(new OpenInformation());
			}
		}

		#endregion

		protected override FileExistsResult DoFileExists(FileExistsInformation information)
		{
			// Without a handler, guardFtpCall either runs the delegate to completion or throws, so
			// the returned result is never null.
			FileExistsResult result = null;

			guardFtpCall(
				delegate
					{
						result = new FileExistsResult
									 {
										 Exists =
											 this._sftp.FileExists(
												 information
													 .RemoteFilePath)
									 };
					});

			return result;
		}

		/// <summary>
		/// A unit of protocol work that guardFtpCall may run more than once, so it must tolerate
		/// being repeated.
		/// </summary>
		protected delegate void FtpCall();

		/// <summary>
		/// Returns true when it has dealt with the exception, which stops guardFtpCall without a
		/// retry or rethrow.
		/// </summary>
		protected delegate bool HandleException(Exception x);

		#endregion
	}
}
