/*
 * Adapts the generic publishing engine to a PHP file-transfer client. Configure stores a
 * PhpFileTransferConfiguration, DoOpen builds and configures the client engine from it, and the
 * transfer, listing, removal and command operations then forward to that client engine until
 * DoClose drops it. Uploads go one file per client call, each bracketed by optional start and end
 * events on the event sink. Folder uploads walk the local tree and feed each file back through
 * SendFile. Downloads list remote files, skip paths that would leave the target folder, and
 * rebuild the remote folder layout under the local folder.
 */
using System;
using System.Collections.Generic;
using NorvoFenPhpFileTransfer.ClientRuntime.Main;
using NorvoFenPhpFileTransfer.ClientRuntime.Parameters;
using SyvaZa.Runtime.Main;
using SyvaZa.Runtime.Protocols.Base;
using ZetaLongPaths;

namespace SyvaZa.Runtime.Protocols.PhpFileTransferProtocol
{
	///
	/// summary
	/// The PhpFileTransfer publishing (client) engine.
	/// /summary
	public class PhpFileTransferEngine : BasePublishingEngine
	{
		/// <summary>
		/// Shared, never-cancelling progress callback handed to the client engine in DoOpen.
		/// </summary>
		private readonly ClientProgressNotify _notify;
		/// <summary>
		/// Created in DoOpen and cleared in DoClose; every operation below dereferences it, so
		/// DoOpen must run before any of them.
		/// </summary>
		private PhpFileTransferClientEngine _clientEngine;

		/// <summary>
		/// The sink may be null; each event raised below is guarded by a null check.
		/// </summary>
		public PhpFileTransferEngine(IPublishingEventSink eventSink)
		{
			Sink = eventSink;

			_notify = new ClientProgressNotify();
		}

		/// <summary>
		/// Views the base configuration as the PHP-specific type; the cast throws
		/// InvalidCastException if the base holds some other configuration type.
		/// </summary>
		protected PhpFileTransferConfiguration Configuration
		{
			get
			{
				return (PhpFileTransferConfiguration)(base.Configuration);
			}
			set
			{
				base.Configuration = value;
			}
		}

		public void Configure(PhpFileTransferConfiguration configuration)
		{
			Configuration = configuration;
		}

		/// <summary>
		/// Casts up front, so passing another protocol's configuration fails here rather than later
		/// in DoOpen.
		/// </summary>
		public override void Configure(BasePublishingConfiguration configuration)
		{
			Configure((PhpFileTransferConfiguration)configuration);
		}

		/// <summary>
		/// Exposes the underlying client engine; this is null before DoOpen and after DoClose.
		/// </summary>
		protected override object DoGetImplementation()
		{
			return _clientEngine;
		}

		/// <summary>
		/// Reports WantCancel as false on every query, so operations given this notifier are never
		/// asked to stop early.
		/// </summary>
		private class ClientProgressNotify : IPhpFileTransferClientProgressNotify
		{
			#region IClientProgressNotify Members

			public bool WantCancel
			{
				get { return false; }
			}

			#endregion
		}

		/// <summary>
		/// Reads the stored configuration, so Configure must be called first; new Uri throws if
		/// ServerWebServiceUri is null or not a valid absolute URI. Calling it again replaces any
		/// earlier client engine.
		/// </summary>
		protected override OpenResult DoOpen(OpenInformation information)
		{
			// gather results
			OpenResult result = new OpenResult();

			// initialize
			var clientConfiguration =
				new PhpFileTransferClientConfiguration
				{
					ApiKey = Configuration.ApiKey,
					ServerPhpBaseUri = new Uri(Configuration.ServerWebServiceUri),
					ProgressNotify = _notify,
					Proxy = Configuration.Proxy,
					Expect100Continue = Configuration.Expect100Continue
				};

			_clientEngine = new PhpFileTransferClientEngine();

			_clientEngine.Configure(clientConfiguration);

			// return results
			return result;
		}

		/// <summary>
		/// Sends each listed file in its own SendFiles call, so events and timing are per file; the
		/// returned result carries no data.
		/// </summary>
		protected override SendFileResult DoSendFile(SendFileInformation information)
		{
			SendFileResult result = new SendFileResult();

			// go through all files
			foreach (var singleFileInfo in information.Files)
			{
				// The remote name is the local file name placed in the requested remote folder,
				// e.g. local "C:\site\a.txt" with remote folder "www" gives a path ending in
				// "a.txt" under "www".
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

				// Passes a fresh notifier whose callback always returns false rather than the
				// shared _notify.
				_clientEngine.SendFiles(
					new PhpFileTransferSendFilesInformation
					{
						Files =
							new PhpFileTransferClientFilePathInfo[]
							{
								new PhpFileTransferClientFilePathInfo
								{
									LocalFilePath = singleFileInfo.LocalFilePath,
									RemoteFilePath = remoteFilePath
								}
							},
						ProgressNotify =
							new PhpFileTransferClientProgressNotifyWrapper(
								new PhpFileTransferClientProgressNotify(() => false))
					});

				// end upload
				DateTime endTime = DateTime.Now;

				// notify end upload event
				if (Sink != null)
				{
					var localFileInfo = new ZlpFileInfo(singleFileInfo.LocalFilePath);
					// The file size is read from disk after the upload, and the duration is the
					// wall-clock difference between the two DateTime.Now readings.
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

		/// <summary>
		/// Each folder entry starts the recursion with the same path as both base and current
		/// folder, so files directly inside it get an empty relative part.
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
		/// Recursive walk: baseLocalFolderPath stays fixed while localFolderPath descends, so the
		/// relative part grows with depth and is mapped onto the same remote base.
		/// </summary>
		private void doSendOneFolder(string baseLocalFolderPath, string localFolderPath, string baseRemoteFolderPath)
		{
			// get local files
			var localFileInfos = ZlpIOHelper.GetFiles(localFolderPath, "*.*");
			foreach (var fi in localFileInfos)
			{
				// Strips the base prefix, e.g. base "C:\site" and current "C:\site\img" give
				// "\img"; at the top level this is empty.
				string localPartialPath = localFolderPath.Substring(baseLocalFolderPath.Length);
				string remoteFolderPath = ZlpPathHelper.CombineVirtual(baseRemoteFolderPath, localPartialPath);

				var sendFileInfo = new SendFileInformation();
				sendFileInfo.Files.Add(
						new SingleSendFileInformation
						{
							LocalFilePath = fi.FullName,
							RemoteFolderPath = remoteFolderPath
						});
				// Goes through the inherited SendFile entry point, one file per call, so each file
				// takes the same route as an outside SendFile request.
				SendFile(sendFileInfo);
			}

			// get local folders
			var localFolderInfos = ZlpIOHelper.GetDirectories(localFolderPath, "*");
			// Subfolders are handled after the files of the current folder, depth first.
			foreach (var di in localFolderInfos)
			{
				doSendOneFolder(baseLocalFolderPath, di.FullName, baseRemoteFolderPath);
			}
		}

		/// <summary>
		/// Lists each remote folder recursively with pattern "*" and downloads every listed file
		/// whose path passes the relative-path check.
		/// </summary>
		protected override DownloadFolderResult DoDownloadFolder(DownloadFolderInformation information)
		{
			DownloadFolderResult result = new DownloadFolderResult();

			foreach (var singleFolderInfo in information.Folders)
			{
				// get remote files
				var remotFilesResult =
					_clientEngine.GetRemoteFiles(
						new PhpFileTransferRemoteFilesInformation
						{
							RelativeFolderPath = singleFolderInfo.RemoteFolderPath,
							Recursive = true,
							SearchPattern = "*"
						});

				// iterate remote files
				foreach (var remoteFileInfo in remotFilesResult.RemoteFileInfos)
				{
					// Converts the server's '/' separators to '\' and trims leading '\' so the
					// later Combine treats the path as relative, e.g. "/docs/a.txt" becomes
					// "docs\a.txt".
					string relativeLocalFilePath = remoteFileInfo.RelativeFilePathToRoot.Replace('/', '\\').TrimStart('\\');
					// Entries containing a drive colon or a ".." segment are skipped silently
					// instead of being written outside the local folder.
					if (!isRelativePathInsideFolder(relativeLocalFilePath))
					{
						continue;
					}

					// The whole path relative to the remote root is kept, so "docs\a.txt" lands in
					// "<local folder>\docs\a.txt", not directly in the local folder.
					string localFilePath =
						ZlpPathHelper.Combine(
							singleFolderInfo.LocalFolderPath,
							relativeLocalFilePath);

					// The client downloads into a folder, so the containing folder is created
					// first when it is missing.
					string localFolderName = ZlpPathHelper.GetDirectoryPathNameFromFilePath(localFilePath);

					// check if exists target folder
					if (!ZlpIOHelper.DirectoryExists(localFolderName))
					{
						ZlpIOHelper.CreateDirectory(localFolderName);
					}

					// download
					_clientEngine.DownloadFile(
						new PhpFileTransferDownloadFileInformation
						{
							RelativeRemoteFilePath = remoteFileInfo.RelativeFilePathToRoot,
							LocalFolderPath = localFolderName
						});
				}
			}

			return result;
		}

		/// <summary>
		/// Resolves each requested remote file by listing its parent folder non-recursively with
		/// the file name as the search pattern, then downloads every match.
		/// </summary>
		protected override DownloadFileResult DoDownloadFile(DownloadFileInformation information)
		{
			DownloadFileResult result = new DownloadFileResult();

			foreach (var singleFileInfo in information.Files)
			{
				// parse remote file path
				string remoteFilePath = singleFileInfo.RemoteFilePath.Replace('/', '\\');

				// For "/docs/a.txt" the file name "a.txt" becomes the search pattern.
				string fileName =
					ZlpPathHelper.GetFileNameFromFilePath(remoteFilePath);

				// The folder part is turned back to '/' separators for the server request.
				string folderName =
					ZlpPathHelper.GetDirectoryPathNameFromFilePath(remoteFilePath).Replace('\\', '/');

				// get remote files
				var remotFilesResult =
					_clientEngine.GetRemoteFiles(
						new PhpFileTransferRemoteFilesInformation
						{
							RelativeFolderPath = folderName,
							SearchPattern = fileName,
							Recursive = false
						});

				// iterate remote files
				foreach (var remoteFileInfo in remotFilesResult.RemoteFileInfos)
				{
					// Same normalisation and relative-path check as in DoDownloadFolder, so the
					// local copy also keeps its path from the remote root.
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
					_clientEngine.DownloadFile(
						new PhpFileTransferDownloadFileInformation
						{
							RelativeRemoteFilePath = remoteFileInfo.RelativeFilePathToRoot,
							LocalFolderPath = localFolderName
						});
				}
			}

			return result;
		}

		/// <summary>
		/// Returns false when the path contains ':' or any segment that is "..", ignoring
		/// surrounding spaces; "a\b.txt" passes, "..\b.txt" and "C:\b.txt" do not.
		/// </summary>
		private static bool isRelativePathInsideFolder(string relativeFilePath)
		{
			if (relativeFilePath.IndexOf(':') >= 0)
			{
				return false;
			}

			// Splits on both separators so ".." is caught whichever style the path uses.
			foreach (var segment in relativeFilePath.Split('\\', '/'))
			{
				if (segment.Trim() == "..")
				{
					return false;
				}
			}

			return true;
		}

		protected override BrowseFolderChildFoldersResult DoBrowseFolderChildFolders(
			BrowseFolderChildFoldersInformation information)
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// All paths go to the client in a single RemoveFiles call as an array copy of the input
		/// sequence.
		/// </summary>
		protected override RemoveFileResult DoRemoveFile(RemoveFileInformation information)
		{
			RemoveFileResult result = new RemoveFileResult();

			// remove the files
			_clientEngine.RemoveFiles(
				new PhpFileTransferRemoveFilesInformation
				{
					RemoteFilePaths = new List<string>(information.RemoteFilePaths).ToArray()
				});

			return result;
		}

		/// <summary>
		/// Only the Exists flag of the client's answer is carried into the result.
		/// </summary>
		protected override FileExistsResult DoFileExists(FileExistsInformation information)
		{
			return
				new FileExistsResult
				{
					Exists =
						_clientEngine.FileExists(
							new PhpFileTransferFileExistsInformation
							{
								RelativeRemoteFilePath = information.RemoteFilePath
							}).Exists
				};
		}


		/// <summary>
		/// All folders go in one call, and OnlyIfEmpty is passed through unchanged to the client.
		/// </summary>
		protected override RemoveFolderResult DoRemoveFolder(RemoveFolderInformation information)
		{
			RemoveFolderResult result = new RemoveFolderResult();

			// remove the folders
			_clientEngine.RemoveFolders(
				new PhpFileTransferRemoveFoldersInformation
				{
					RemoteFolderPaths = new List<string>(information.RemoteFolderPaths).ToArray(),
					OnlyIfEmpty = information.OnlyIfEmpty
				});

			return result;
		}

		/// <summary>
		/// Commands run one by one in input order; the returned result carries no output.
		/// </summary>
		protected override ExecuteCommandResult DoExecuteCommand(ExecuteCommandInformation information)
		{
			ExecuteCommandResult result = new ExecuteCommandResult();

			// execute the commands
			foreach (string commandName in information.Commands)
			{
				_clientEngine.ExecuteCommand(
					new PhpFileTransferCommandInformation
					{
						CommandName = commandName
					});
			}

			return result;
		}

		/// <summary>
		/// Releases the client engine; DoOpen has to run again before further operations.
		/// </summary>
		protected override CloseResult DoClose(CloseInformation information)
		{
			// gather results
			CloseResult result = new CloseResult();

			_clientEngine = null;

			return result;
		}
	}
}
