/*
 * Uploads files to a server over SCP through one Rebex Scp client created per engine. Configure
 * must run before Open, because the Configuration property casts whatever the base class holds to
 * ScpConfiguration, and Open reads server, port, user name and password from it. Open connects and
 * logs in. Each send creates the remote folder and then streams the local file into it. Close
 * disconnects only when a connection was recorded, and transfer progress and the client's own log
 * entries are written to Trace with an [SCP] prefix.
 */
using Rebex.Net;
using SyvaZa.Runtime.Main;
using SyvaZa.Runtime.Protocols.Base;

namespace SyvaZa.Runtime.Protocols.ScpProtocol
{
	using System;
	using System.Diagnostics;
	using System.IO;
	using System.Threading;
	using ZetaLongPaths;
	using ZetaLongPaths.Native;

	public class ScpEngine : BasePublishingEngine
	{
		#region Fields

		/// <summary>
		/// Every protocol call goes through this one client, and DoGetImplementation hands the same
		/// instance to callers.
		/// </summary>
		private readonly Scp _scp;

		/// <summary>
		/// Set to 1 once Connect returns and back to 0 after Disconnect; it is a long so
		/// Interlocked can read and swap it.
		/// </summary>
		private long _isConnected;

		#endregion

		#region Constructors and Destructors

		public ScpEngine()
		{
			this._scp = new Scp();
			this._scp.TransferProgress += this._scp_TransferProgress;

			// The helper passes through the base class's CheckSetLogWriter, and the writer it
			// returns becomes the client's log writer.
			this._scp.LogWriter = CheckSetLogWriter(new LogWriterHelper());
		}

		#endregion

		#region Properties

		/// <summary>
		/// Reading throws InvalidCastException if the base configuration is not an
		/// ScpConfiguration.
		/// </summary>
		protected ScpConfiguration Configuration
		{
			get
			{
				return (ScpConfiguration)base.Configuration;
			}

			set
			{
				base.Configuration = value;
			}
		}

		#endregion

		#region Methods

		private void _scp_TransferProgress(object sender, ScpTransferProgressEventArgs e)
		{
			Trace.WriteLine(
				string.Format(
					"[SCP] [Transfer progress] - transfered '{0}', since last event '{1}', finished '{2}', state '{3}', local path '{4}', remote path '{5}'.",
					e.BytesTransferred, e.BytesSinceLastEvent, e.Finished, e.State, e.LocalPath, e.RemotePath));
		}

		public void Configure(ScpConfiguration configuration)
		{
			Configuration = configuration;
		}

		public override void Configure(BasePublishingConfiguration configuration)
		{
			Configure((ScpConfiguration)configuration);
		}

		protected override object DoGetImplementation()
		{
			return this._scp;
		}

		protected override OpenResult DoOpen(OpenInformation information)
		{
			OpenResult result = new OpenResult();

			this._scp.Connect(Configuration.ServerName, Configuration.Port);
			// The flag is set before Login, so a failed login still leaves it at 1 and DoClose
			// will disconnect the connected client.
			Interlocked.Exchange(ref this._isConnected, 1);

			this._scp.Login(Configuration.UserName, Configuration.Password);
			return result;
		}

		protected override SendFileResult DoSendFile(SendFileInformation information)
		{
			SendFileResult result = new SendFileResult();

			foreach (SingleSendFileInformation file in information.Files)
			{
				// The folder is created before every file, even when several files share it; the
				// helper returns true unless CreateDirectory throws.
				if (!ensureDirectoryCreatedDuringSendFile(file.RemoteFolderPath))
				{
					return result;
				}

				// The file is opened through a ZetaLongPaths native handle with OpenExisting, so a
				// missing local file fails instead of being created; other readers may keep it
				// open.
				using (
					FileStream fileStream = new FileStream(
						ZlpIOHelper.CreateFileHandle(
							file.LocalFilePath,
							CreationDisposition.OpenExisting,
							ZetaLongPaths.Native.FileAccess.GenericRead,
							ZetaLongPaths.Native.FileShare.Read),
						System.IO.FileAccess.Read))
				{
					// The remote path drops trailing slashes from the folder and appends the local
					// file name, e.g. folder "/upload/" and local file C:\data\a.txt give
					// "/upload/a.txt".
					this._scp.PutFile(
						fileStream,
						file.RemoteFolderPath.TrimEnd(new char[] { '/' }) + '/' +
						ZlpPathHelper.GetFileNameFromFilePath(file.LocalFilePath));
				}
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

		protected override BrowseFolderChildFoldersResult DoBrowseFolderChildFolders(
			BrowseFolderChildFoldersInformation information)
		{
			throw new NotImplementedException();
		}

		private bool ensureDirectoryCreatedDuringSendFile(string remoteFolderPath)
		{
			this._scp.CreateDirectory(remoteFolderPath);
			return true;
		}

		protected override RemoveFileResult DoRemoveFile(RemoveFileInformation information)
		{
			throw new NotImplementedException(@"File removal is not supported by the SCP protocol.");
		}

		protected override RemoveFolderResult DoRemoveFolder(RemoveFolderInformation information)
		{
			throw new NotImplementedException(@"Folder removal is not supported by the SCP protocol.");
		}

		protected override ExecuteCommandResult DoExecuteCommand(ExecuteCommandInformation information)
		{
			throw new NotImplementedException(@"Command execution is not supported by the SCP protocol.");
		}

		protected override CloseResult DoClose(CloseInformation information)
		{
			CloseResult result = new CloseResult();

			// Both checks must pass, so closing twice or closing without a successful Connect does
			// nothing.
			if (this._scp.State != ScpState.Disconnected && Interlocked.Read(ref this._isConnected) == 1)
			{
				this._scp.Disconnect();
				Interlocked.Exchange(ref this._isConnected, 0);
			}

			return result;
		}

		protected override FileExistsResult DoFileExists(FileExistsInformation information)
		{
			throw new NotImplementedException();
		}

		#endregion

		#region Class LogWriterHelper

		/// <summary>
		/// Rebex log sink that formats every entry into one Trace line; its Level starts at Debug.
		/// </summary>
		private class LogWriterHelper : ILogWriter
		{
			#region Constructors and Destructors

			public LogWriterHelper()
			{
				this.Level = LogLevel.Debug;
			}

			#endregion

			#region Properties

			public LogLevel Level { get; set; }

			#endregion

			#region Methods

			public void Write(LogLevel level, Type objectType, int objectId, string area, string message)
			{
				Trace.WriteLine(
					string.Format(
						"[SCP] [Log write] - level '{0}', object type '{1}', object ID '{2}', area '{3}', message '{4}'.",
						level, objectType, objectId, area, message));
			}

			/// <summary>
			/// string.Format prints a byte array by its type name, so the buffer shows as
			/// System.Byte[] and only offset and length say which bytes were involved.
			/// </summary>
			public void Write(
				LogLevel level,
				Type objectType,
				int objectId,
				string area,
				string message,
				byte[] buffer,
				int offset,
				int length)
			{
				Trace.WriteLine(
					string.Format(
						"[SCP] [Log write] - level '{0}', object type '{1}', object ID '{2}', area '{3}', message '{4}', buffer '{5}', offset '{6}', length '{7}'.",
						level, objectType, objectId, area, message, buffer, offset, length));
			}

			#endregion
		}

		#endregion
	}
}
