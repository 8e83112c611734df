/*
 * Publishes to plain file-system targets, such as local folders or shares, through long-path-aware
 * ZetaLongPaths helpers. When the FileConfiguration asks for impersonation, DoOpen connects the
 * shared NetworkConnection with the configured remote name and credentials, and DoClose and
 * DoDispose restore it. Uploads copy file by file and raise events on the optional sink. Folder
 * sends and downloads hand off to FileHelper.CopyFolderTree with hidden and system entries
 * filtered out. A list of folders known to exist saves repeated existence checks during uploads
 * and is emptied after every removal.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ZetaLongPaths;
using SyvaZa.Runtime.Helper;
using SyvaZa.Runtime.Main;
using SyvaZa.Runtime.Protocols.Base;

// ReSharper disable SuggestBaseTypeForParameter
namespace SyvaZa.Runtime.Protocols.FileProtocol
{
	public class FileEngine : BasePublishingEngine
	{
		public FileEngine(IPublishingEventSink eventSink)
		{
			Sink = eventSink;
			_ensuredExistingPaths = new List<string>();
		}

        /// <summary>
        /// Use and Restore run under a lock on this object, so concurrent open, close and dispose
        /// calls on one engine do not interleave.
        /// </summary>
        readonly NetworkConnection _imp = new NetworkConnection();

		/// <summary>
		/// Folder paths already seen or created by this engine. Matches use exact, case-sensitive
		/// string equality, so two spellings of one folder are cached separately.
		/// </summary>
		readonly List<string> _ensuredExistingPaths;

		new FileConfiguration Configuration
		{
			get { return (FileConfiguration)base.Configuration; }
			set { base.Configuration = value; }
		}

		public void Configure(FileConfiguration configuration)
		{
			Configuration = configuration;
		}

		/// <summary>
		/// The cast happens before storing, so passing another configuration type fails here with
		/// InvalidCastException.
		/// </summary>
		public override void Configure(BasePublishingConfiguration configuration)
		{
			Configure((FileConfiguration)configuration);
		}

		protected override object DoGetImplementation()
		{
			return null;
		}

		protected override OpenResult DoOpen(OpenInformation information)
		{
			OpenResult result = new OpenResult();

            // Without impersonation, opening does nothing and paths are reached under the current
            // identity.
            if (Configuration.UseImpersonation)
            {
                lock (_imp)
                {
                    _imp.Use(Configuration.RemoteName, Configuration.UserName, Configuration.Password);
                }
            }

		    return result;
		}

		#region Actions

		protected override SendFileResult DoSendFile(SendFileInformation information)
		{
			SendFileResult result = new SendFileResult();
			foreach (SingleSendFileInformation file in information.Files)
			{
				// we need to convert the use of '/' with the file scheme path separator '\'
                string remoteFolderPath = file.RemoteFolderPath.Replace('/', Path.DirectorySeparatorChar);
				// Example: on Windows "uploads/img" becomes "uploads\img", and that converted
				// string is the form the existence cache stores.
				if (!ensureDirectoryCreatedDuringSendFile(remoteFolderPath)) break;
				// The remote name is the local file name, so C:\src\a.txt sent to uploads\img
				// lands at uploads\img\a.txt.
				string remoteFilePath = ZlpPathHelper.Combine(remoteFolderPath, ZlpPathHelper.GetFileNameFromFilePath(file.LocalFilePath));
				// Sink is optional, so every event is raised only when it is set. Progress events
				// carry no data.
				if (Sink != null) Sink.OnStartUpload(this, EventArgs.Empty);
				DateTime transferStarted = DateTime.Now;
				// FileShare.None on both streams makes the copy fail with IOException if another
				// handle has either file open. FileMode.Create overwrites an existing remote file.
				using (FileStream sourceStream = new FileStream(file.LocalFilePath, FileMode.Open, FileAccess.Read, FileShare.None))
				{
					using (FileStream destinationStream = new FileStream(remoteFilePath, FileMode.Create, FileAccess.Write, FileShare.None))
					{
						const int bufferSize = 16384;
						byte[] buffer = new byte[bufferSize];
						int bytesRead;
						// Copies in 16 KB chunks with one progress event per chunk, so a
						// 40,000-byte file gives three events (16384, 16384, 7232).
						while ((bytesRead = sourceStream.Read(buffer, 0, bufferSize)) > 0)
						{
							destinationStream.Write(buffer,0,bytesRead);
							if (Sink != null) Sink.OnUploadProgress(this, EventArgs.Empty);
						}
					}
				}
				DateTime transferEnded = DateTime.Now;
				if (Sink != null)
				{
					ZlpFileInfo localFile = new ZlpFileInfo(file.LocalFilePath);
					PublishingEventSinkEndUploadArgs transferCompleted = new PublishingEventSinkEndUploadArgs
					{
						LocalFilePath = localFile,
						RemoteFolder = remoteFolderPath,
						RemoteFilePath = remoteFilePath,
						FileSize = (int) localFile.Length,
						TransferDuration = transferEnded - transferStarted
					};
					Sink.OnEndUpload(this, transferCompleted);
				}
				if (Sink != null) Sink.OnBatchUploadProgress(this, EventArgs.Empty);
			}
			return result;
		}

		protected override SendFolderResult DoSendFolder(SendFolderInformation information)
		{
			SendFolderResult result = new SendFolderResult();
			foreach (SingleSendFolderInformation folder in information.Folders)
			{
				// A folder whose remote target does not already exist is skipped. Otherwise the
				// local tree is copied into it, overwriting same-named files.
				if (!ZlpIOHelper.DirectoryExists(folder.RemoteFolderPath)) continue;
				FileHelper.CopyFolderTree(new ZlpDirectoryInfo(folder.LocalFolderPath), new ZlpDirectoryInfo(folder.RemoteFolderPath),
					(arg1, arg2) => !FileHelper.IsSystemOrHiddenFile(new ZlpFileInfo(arg1)),
					(arg1, arg2) => !FileHelper.IsSystemOrHiddenFolder(new ZlpDirectoryInfo(arg1)));
			}
			return result;
		}

		protected override DownloadFolderResult DoDownloadFolder(DownloadFolderInformation information)
		{
			DownloadFolderResult result = new DownloadFolderResult();
			foreach (SingleDownloadFolderInformation folder in information.Folders)
			{
				// Mirrors sending: the remote tree is copied into the local folder, and a missing
				// remote folder is skipped without error.
				if (!ZlpIOHelper.DirectoryExists(folder.RemoteFolderPath)) continue;
				FileHelper.CopyFolderTree(new ZlpDirectoryInfo(folder.RemoteFolderPath), new ZlpDirectoryInfo(folder.LocalFolderPath),
					(arg1, arg2) => !FileHelper.IsSystemOrHiddenFile(new ZlpFileInfo(arg1)),
					(arg1, arg2) => !FileHelper.IsSystemOrHiddenFolder(new ZlpDirectoryInfo(arg1)));
			}
			return result;
		}

		protected override DownloadFileResult DoDownloadFile(DownloadFileInformation information)
		{
			DownloadFileResult result = new DownloadFileResult();
			foreach (SingleDownloadFileInformation file in information.Files)
			{
				// Missing remote files are skipped. Existing ones overwrite a local file of the
				// same name.
				if (!ZlpIOHelper.FileExists(file.RemoteFilePath)) continue;
				string localFilePath = ZlpPathHelper.Combine(file.LocalFolderPath,
					ZlpPathHelper.GetFileNameFromFilePath(file.RemoteFilePath));
				ZlpIOHelper.CopyFile(file.RemoteFilePath, localFilePath, true);
			}
			return result;
		}

		protected override BrowseFolderChildFoldersResult DoBrowseFolderChildFolders(BrowseFolderChildFoldersInformation information)
		{
			BrowseFolderChildFoldersResult result = new BrowseFolderChildFoldersResult();

			// Only direct subfolders are listed. HasChildFolders adds one more directory listing
			// per child to look one level deeper.
			ZlpDirectoryInfo[] subfolders = ZlpIOHelper.GetDirectories(information.RemoteFolderPath);
			foreach (ZlpDirectoryInfo subfolder in subfolders)
			{
				SingleBrowseFolderChildFoldersResult fileToFolderClientList = new SingleBrowseFolderChildFoldersResult();
				fileToFolderClientList.FolderName = subfolder.Name;
				fileToFolderClientList.FolderPath = subfolder.FullName;
				fileToFolderClientList.HasChildFolders = hasChildFolders(subfolder);
				result.Folders.Add(fileToFolderClientList);
			}

			return result;
		}

		static bool hasChildFolders(ZlpDirectoryInfo directory)
		{
			return directory.GetDirectories().Length > 0;
		}

		/// <summary>
		/// Returns true once the folder exists or has been created; the cache is cleared after each
		/// removal by this engine, but a folder deleted by another process is still treated as
		/// present.
		/// </summary>
		bool ensureDirectoryCreatedDuringSendFile(string remoteFolderPath)
		{
			// We optimize by remembering paths that we've checked already or which we've created locally to avoid repeated and expensive calls to "Directory.Exists()"
			if (_ensuredExistingPaths.Contains(remoteFolderPath)) return true;
			// Both a folder found on disk and a newly created folder end up cached.
			bool exists = ZlpIOHelper.DirectoryExists(remoteFolderPath);
			if (exists)
			{
				_ensuredExistingPaths.Add(remoteFolderPath);
				return true;
			}
			return doCreateDirectory(remoteFolderPath);
		}

		/// <summary>
		/// Returns true unconditionally, so this method never reports failure through its result.
		/// </summary>
		bool doCreateDirectory(string remoteFolderPath)
		{
			ZlpIOHelper.CreateDirectory(remoteFolderPath);
			_ensuredExistingPaths.Add(remoteFolderPath);
			return true;
		}

		protected override RemoveFileResult DoRemoveFile(RemoveFileInformation information)
		{
			RemoveFileResult result = new RemoveFileResult();
			foreach (string filePath in information.RemoteFilePaths)
			{
				ZlpFileInfo file = new ZlpFileInfo(filePath);
				if (!file.Exists) continue;
				file.Delete();
				ZlpDirectoryInfo parentFolder = file.Directory;
				// Only the immediate parent is removed when it becomes empty, and never the
				// configured ServerFolder. Example: deleting the last file of root\a\b removes b
				// but leaves a, even if a is now empty.
				if (parentFolder.IsEmpty && !isRoot(parentFolder)) parentFolder.SafeDelete();
			}
			// Removal may have deleted cached folders, so the whole cache is dropped and later
			// uploads check the disk again.
			_ensuredExistingPaths.Clear();
			return result;
		}

		bool isRoot(ZlpDirectoryInfo folder)
		{
			FileConfiguration configuration = Configuration;
			// With no ServerFolder configured, no folder counts as root, so any emptied parent may
			// be deleted. The comparison ignores case.
			if (string.IsNullOrEmpty(configuration.ServerFolder)) return false;
			return folder.EqualsNoCase(configuration.ServerFolder);
		}

		protected override FileExistsResult DoFileExists(FileExistsInformation information)
		{
			string filePath = information.RemoteFilePath;
			return new FileExistsResult {Exists = ZlpIOHelper.FileExists(filePath)};
		}

		protected override RemoveFolderResult DoRemoveFolder(RemoveFolderInformation information)
		{
			RemoveFolderResult result = new RemoveFolderResult();
			foreach (string folderPath in information.RemoteFolderPaths)
			{
				// With OnlyIfEmpty false, every listed folder is deleted recursively. With it
				// true, a folder is deleted only if it holds no files and no subfolders.
				bool shouldDelete = !information.OnlyIfEmpty ||
					(ZlpIOHelper.GetFiles(folderPath).Length == 0 && ZlpIOHelper.GetDirectories(folderPath).Length == 0);
				if (shouldDelete) ZlpIOHelper.DeleteDirectory(folderPath, true);
			}
			_ensuredExistingPaths.Clear();
			return result;
		}

		protected override ExecuteCommandResult DoExecuteCommand(ExecuteCommandInformation information)
		{
			throw new NotImplementedException("Command execution is not supported by the file protocol.");
		}

		#endregion

		#region Close / dispose

		protected override CloseResult DoClose(CloseInformation information)
		{
			CloseResult result = new CloseResult();

            // Configuration is null if the engine closes without ever being configured, hence the
            // check before restoring.
            if (Configuration != null && Configuration.UseImpersonation)
            {
                lock (_imp)
                {
                    _imp.Restore();
                }
            }

            return result;
		}

		protected override void DoDispose()
		{
			// Restores impersonation after base disposal, whether or not DoClose ran.
			base.DoDispose();

            if (Configuration != null && Configuration.UseImpersonation)
            {
                lock (_imp)
                {
                    _imp.Restore();
                }
            }
		}

		#endregion
	}
}
