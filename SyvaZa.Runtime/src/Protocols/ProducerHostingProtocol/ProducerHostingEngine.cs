/*
 * Adapts the generic publishing engine to a hosting web-service client. Configure stores a
 * ProducerHostingConfiguration, DoOpen builds and configures the hosting client from it, and the
 * upload, download, removal, existence and command operations forward to that client until DoClose
 * drops it. Uploads are one file per client call with optional start and end events on the sink.
 * Folder uploads recurse over the local tree and resubmit each file through SendFile; downloads
 * list remote files, skip paths that would escape the target folder and mirror the remote layout
 * locally.
 */
using System;
using System.Collections.Generic;
using ZetaLongPaths;
using TordaLor.ClientRuntime;
using SyvaZa.Runtime.Main;
using SyvaZa.Runtime.Protocols.Base;

namespace SyvaZa.Runtime.Protocols.ProducerHostingProtocol
{
	#region ProducerHostingEngine
	///
	/// summary
	/// The ProducerHosting publishing (client) engine.
	/// /summary
	public class ProducerHostingEngine : BasePublishingEngine
	{
		/// <summary>
		/// Shared progress callback given to the hosting client in DoOpen; it never requests
		/// cancellation.
		/// </summary>
		private readonly ClientProgressNotify _notify;
		/// <summary>
		/// Set in DoOpen and nulled in DoClose; the operations below all call through it.
		/// </summary>
		private HostingClientEngine _hosting;

		#region ProducerHostingEngine Constructor
		/// <summary>
		/// A null sink is allowed; the start and end events check for it.
		/// </summary>
		public ProducerHostingEngine(IPublishingEventSink eventSink)
		{
			Sink = eventSink;

			_notify = new ClientProgressNotify();
		}
		#endregion

		/// <summary>
		/// Casts the stored base configuration to the hosting type, throwing InvalidCastException
		/// on a mismatch.
		/// </summary>
		protected ProducerHostingConfiguration Configuration
		{
			get
			{
				return (ProducerHostingConfiguration)(base.Configuration);
			}
			set
			{
				base.Configuration = value;
			}
		}

		#region Configure
		public void Configure(ProducerHostingConfiguration configuration)
		{
			Configuration = configuration;
		}

		/// <summary>
		/// The cast makes a wrong configuration type fail at configuration time instead of at
		/// DoOpen.
		/// </summary>
		public override void Configure(BasePublishingConfiguration configuration)
		{
			Configure((ProducerHostingConfiguration)configuration);
		}
		#endregion

		#region DoGetImplementation
		/// <summary>
		/// Returns the hosting client, or null when the engine is not open.
		/// </summary>
		protected override object DoGetImplementation()
		{
			return _hosting;
		}
		#endregion

		#region ClientProgressNotify
		/// <summary>
		/// WantCancel always answers false.
		/// </summary>
		private class ClientProgressNotify : IClientProgressNotify
		{
			#region IClientProgressNotify Members

			public bool WantCancel
			{
				get { return false; }
			}

			#endregion
		}
		#endregion

		#region DoOpen
		/// <summary>
		/// Passes API key and user e-mail/password fields from the configuration to the hosting
		/// client; Configure must come first, and new Uri throws on a null or malformed
		/// ServerWebServiceUri.
		/// </summary>
		protected override OpenResult DoOpen(OpenInformation information)
		{
			// gather results
			OpenResult result = new OpenResult();

			// initialize
			var clientConfiguration =
				new HostingClientConfiguration
				{
					ApiKey = Configuration.ApiKey,
					ProducerUserEMailAddress = Configuration.ProducerUserEMailAddress,
					ProducerUserPassword = Configuration.ProducerUserPassword,
					ServerWebServiceUri = new Uri(this.Configuration.ServerWebServiceUri),
					ProgressNotify = _notify,
					Proxy = Configuration.Proxy,
					Expect100Continue = Configuration.Expect100Continue
				};

			_hosting = new HostingClientEngine();

			_hosting.Configure(clientConfiguration);

			// return results
			return result;
		}
		#endregion

		#region DoSendFile
		/// <summary>
		/// One SendFiles call per listed file, each with its own timing and start and end events;
		/// the result stays empty.
		/// </summary>
		protected override SendFileResult DoSendFile(SendFileInformation information)
		{
			SendFileResult result = new SendFileResult();

			// go through all files
			foreach (var singleFileInfo in information.Files)
			{
				// Target path is the remote folder joined with the local file's name.
				string remoteFilePath =
					ZlpPathHelper.Combine(
						singleFileInfo.RemoteFolderPath,
						new ZlpFileInfo(singleFileInfo.LocalFilePath).Name);

				// notify start upload event
				if (Sink != null)
				{
					Sink.OnStartUpload(
						this,
						EventArgs.Empty);
				}

				// start upload
				DateTime startTime = DateTime.Now;

				// The hosting client takes the file array and a notifier as separate arguments;
				// the notifier here is a new always-false callback, not _notify.
				_hosting.SendFiles(
					new HostingClientFilePathInfo[] 
					{ 
						new HostingClientFilePathInfo 
						{ 
							LocalFilePath = singleFileInfo.LocalFilePath,  
							RemoteFilePath = remoteFilePath 
						} 
					},
					new ClientProgressNotifyWrapper(new TordaLor.ClientRuntime.ClientProgressNotify(() => false)));

				// end upload
				DateTime endTime = DateTime.Now;

				// notify end upload event
				if (Sink != null)
				{
					// The size is taken from the local file after upload, and the duration from
					// two wall-clock readings around the call.
					var localFileInfo = new ZlpFileInfo(singleFileInfo.LocalFilePath);
					var args =
						new PublishingEventSinkEndUploadArgs
						{
							LocalFilePath = localFileInfo,
							RemoteFolder = singleFileInfo.RemoteFolderPath,
							RemoteFilePath = remoteFilePath,
							FileSize = (int)localFileInfo.Length,
							TransferDuration = endTime - startTime
						};
					Sink.OnEndUpload(this, args);
				}
			}

			return result;
		}
		#endregion

		#region DoSendFolder
		/// <summary>
		/// Starts the recursion with the folder as both base and current path.
		/// </summary>
		protected override SendFolderResult DoSendFolder(SendFolderInformation information)
		{
			// gather results
			SendFolderResult result = new SendFolderResult();

			foreach (var singleFolderInfo in information.Folders)
			{
				doSendOneFolder(
					singleFolderInfo.LocalFolderPath,
					singleFolderInfo.LocalFolderPath,
					singleFolderInfo.RemoteFolderPath);
			}

			// return results
			return result;
		}

		/// <summary>
		/// baseLocalFolderPath and baseRemoteFolderPath stay fixed through the recursion; only
		/// localFolderPath changes as subfolders are entered.
		/// </summary>
		private void doSendOneFolder(string baseLocalFolderPath, string localFolderPath, string baseRemoteFolderPath)
		{
			// get local files
			var localFileInfos = ZlpIOHelper.GetFiles(localFolderPath, "*.*");
			foreach (var fi in localFileInfos)
			{
				// Relative part of the current folder, e.g. base "C:\out" and current
				// "C:\out\css\x" give "\css\x", which CombineVirtual attaches to the remote base.
				string localPartialPath = localFolderPath.Substring(baseLocalFolderPath.Length);
				string remoteFolderPath = ZlpPathHelper.CombineVirtual(baseRemoteFolderPath, localPartialPath);

				var sendFileInfo = new SendFileInformation();
				sendFileInfo.Files.Add(
						new SingleSendFileInformation
						{
							LocalFilePath = fi.FullName,
							RemoteFolderPath = remoteFolderPath
						});
				// Each file becomes its own SendFile request through the inherited entry point.
				SendFile(sendFileInfo);
			}

			// get local folders
			var localFolderInfos = ZlpIOHelper.GetDirectories(localFolderPath, "*");
			// Recursion into subfolders happens after all files of this folder are queued.
			foreach (var di in localFolderInfos)
			{
				doSendOneFolder(baseLocalFolderPath, di.FullName, baseRemoteFolderPath);
			}
		}
		#endregion

		#region DoDownloadFolder
		/// <summary>
		/// The hosting client is asked for a recursive listing with pattern "*.*"; every entry that
		/// passes the path check is downloaded.
		/// </summary>
		protected override DownloadFolderResult DoDownloadFolder(DownloadFolderInformation information)
		{
			DownloadFolderResult result = new DownloadFolderResult();

			foreach (var singleFolderInfo in information.Folders)
			{
				// get remote files
				var remoteFileInfos =
					_hosting.GetRemoteFiles(
						singleFolderInfo.RemoteFolderPath,
						"*.*",
						true);

				// iterate remote files
				foreach (var remoteFileInfo in remoteFileInfos)
				{
					// Server paths use '/', so they are converted and leading '\' trimmed to get a
					// local relative path, e.g. "/img/logo.png" becomes "img\logo.png".
					string relativeLocalFilePath = remoteFileInfo.RelativeFilePathToRoot.Replace('/', '\\').TrimStart('\\');
					// Entries with a drive colon or a ".." segment are dropped without error.
					if (!isRelativePathInsideFolder(relativeLocalFilePath))
					{
						continue;
					}

					// Keeps the full path from the remote root beneath the local folder.
					string localFilePath =
						ZlpPathHelper.Combine(
							singleFolderInfo.LocalFolderPath,
							relativeLocalFilePath);

					// DownloadFile is given a target folder, so that folder is created first when
					// it does not exist.
					string localFolderName = ZlpPathHelper.GetDirectoryPathNameFromFilePath(localFilePath);

					// check if exists target folder
					if (!ZlpIOHelper.DirectoryExists(localFolderName))
					{
						ZlpIOHelper.CreateDirectory(localFolderName);
					}

					// download
					_hosting.DownloadFile(remoteFileInfo.RelativeFilePathToRoot, localFolderName);
				}
			}

			return result;
		}
		#endregion

		#region DoDownloadFile
		/// <summary>
		/// Splits each requested remote path into folder and file name, lists that folder
		/// non-recursively with the name as pattern, and downloads each match.
		/// </summary>
		protected override DownloadFileResult DoDownloadFile(DownloadFileInformation information)
		{
			DownloadFileResult result = new DownloadFileResult();

			foreach (var singleFileInfo in information.Files)
			{
				// parse remote file path
				string remoteFilePath = singleFileInfo.RemoteFilePath.Replace('/', '\\');

				string fileName =
					ZlpPathHelper.GetFileNameFromFilePath(remoteFilePath);

				// Back to '/' separators for the server, e.g. "/img/logo.png" gives the img folder
				// and the pattern "logo.png".
				string folderName =
					ZlpPathHelper.GetDirectoryPathNameFromFilePath(remoteFilePath).Replace('\\', '/');

				// get remote files
				var remoteFileInfos =
					_hosting.GetRemoteFiles(
						folderName,
						fileName,
						false);

				// iterate remote files
				foreach (var remoteFileInfo in remoteFileInfos)
				{
					// Same normalisation and path check as the folder download.
					string relativeLocalFilePath = remoteFileInfo.RelativeFilePathToRoot.Replace('/', '\\').TrimStart('\\');
					if (!isRelativePathInsideFolder(relativeLocalFilePath))
					{
						continue;
					}

					string localFilePath =
						ZlpPathHelper.Combine(
							singleFileInfo.LocalFolderPath,
							relativeLocalFilePath);

					string localFolderName = ZlpPathHelper.GetDirectoryPathNameFromFilePath(localFilePath);

					// check if exists target folder
					if (!ZlpIOHelper.DirectoryExists(localFolderName))
					{
						ZlpIOHelper.CreateDirectory(localFolderName);
					}

					// download
					_hosting.DownloadFile(remoteFileInfo.RelativeFilePathToRoot, localFolderName);
				}
			}

			return result;
		}
		#endregion

		/// <summary>
		/// Accepts a path only when it has no ':' and no segment equal to ".." after trimming
		/// spaces.
		/// </summary>
		private static bool isRelativePathInsideFolder(string relativeFilePath)
		{
			if (relativeFilePath.IndexOf(':') >= 0)
			{
				return false;
			}

			foreach (var segment in relativeFilePath.Split('\\', '/'))
			{
				if (segment.Trim() == "..")
				{
					return false;
				}
			}

			return true;
		}

		#region DoBrowseFolderChildFolders
		protected override BrowseFolderChildFoldersResult DoBrowseFolderChildFolders(
			BrowseFolderChildFoldersInformation information)
		{
			throw new NotImplementedException();
		}
		#endregion

		#region DoRemoveFile
		/// <summary>
		/// Copies the input sequence to an array and removes all files in one call.
		/// </summary>
		protected override RemoveFileResult DoRemoveFile(RemoveFileInformation information)
		{
			RemoveFileResult result = new RemoveFileResult();

			// remove the files
			_hosting.RemoveFiles(
				new List<string>(information.RemoteFilePaths).ToArray());

			return result;
		}
		#endregion

		#region DoFileExists
		/// <summary>
		/// Returns the client's boolean answer directly as Exists.
		/// </summary>
		protected override FileExistsResult DoFileExists(FileExistsInformation information)
		{
			return
				new FileExistsResult
				{
					Exists =
						_hosting.FileExists(information.RemoteFilePath)
				};
		}
		#endregion

		#region DoRemoveFolder
		/// <summary>
		/// One call for all folders; OnlyIfEmpty is forwarded as given.
		/// </summary>
		protected override RemoveFolderResult DoRemoveFolder(RemoveFolderInformation information)
		{
			RemoveFolderResult result = new RemoveFolderResult();

			// remove the folders
			_hosting.RemoveFolders(
				new List<string>(information.RemoteFolderPaths).ToArray(),
				information.OnlyIfEmpty);

			return result;
		}
		#endregion

		#region DoExecuteCommand
		/// <summary>
		/// Each command is sent separately in input order; nothing is collected into the result.
		/// </summary>
		protected override ExecuteCommandResult DoExecuteCommand(ExecuteCommandInformation information)
		{
			ExecuteCommandResult result = new ExecuteCommandResult();

			// execute the commands
			foreach (string commandName in information.Commands)
			{
				_hosting.ExecuteCommand(
					new HostingCommandInformation
					{
						CommandName = commandName
					});
			}

			return result;
		}
		#endregion

		#region DoClose
		/// <summary>
		/// Drops the hosting client, so DoOpen must run again before any further operation.
		/// </summary>
		protected override CloseResult DoClose(CloseInformation information)
		{
			// gather results
			CloseResult result = new CloseResult();

			_hosting = null;

			// return results
			return result;
		}
		#endregion
	}
	#endregion
}
