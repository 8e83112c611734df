using System.Threading;
using System.Threading.Tasks;
using SyvaZa.Runtime.Main;
using SyvaZa.Runtime.Protocols.Base;

namespace NorvoFen.RuntimeBusinessLogic.Publishing
{
	/// <summary>
	/// The awaitable form of the publishing engine's calls that the publishing and backup code
	/// uses: each runs the engine's call on the thread pool; a cancellation is seen before the call starts.
	/// </summary>
	public static class PublishingEngineAsyncExtensions
	{
		public static Task<OpenResult> OpenAsync(this BasePublishingEngine engine, OpenInformation information, CancellationToken cancellationToken = default) =>
			Task.Run(() => engine.Open(information), cancellationToken);

		public static Task<CloseResult> CloseAsync(this BasePublishingEngine engine, CloseInformation information, CancellationToken cancellationToken = default) =>
			Task.Run(() => engine.Close(information), cancellationToken);

		public static Task<SendFileResult> SendFileAsync(this BasePublishingEngine engine, SendFileInformation information, CancellationToken cancellationToken = default) =>
			Task.Run(() => engine.SendFile(information), cancellationToken);

		public static Task<SendFolderResult> SendFolderAsync(this BasePublishingEngine engine, SendFolderInformation information, CancellationToken cancellationToken = default) =>
			Task.Run(() => engine.SendFolder(information), cancellationToken);

		public static Task<DownloadFileResult> DownloadFileAsync(this BasePublishingEngine engine, DownloadFileInformation information, CancellationToken cancellationToken = default) =>
			Task.Run(() => engine.DownloadFile(information), cancellationToken);

		public static Task<DownloadFolderResult> DownloadFolderAsync(this BasePublishingEngine engine, DownloadFolderInformation information, CancellationToken cancellationToken = default) =>
			Task.Run(() => engine.DownloadFolder(information), cancellationToken);

		public static Task<FileExistsResult> FileExistsAsync(this BasePublishingEngine engine, FileExistsInformation information, CancellationToken cancellationToken = default) =>
			Task.Run(() => engine.FileExists(information), cancellationToken);

		public static Task<RemoveFileResult> RemoveFileAsync(this BasePublishingEngine engine, RemoveFileInformation information, CancellationToken cancellationToken = default) =>
			Task.Run(() => engine.RemoveFile(information), cancellationToken);

		public static Task<RemoveFolderResult> RemoveFolderAsync(this BasePublishingEngine engine, RemoveFolderInformation information, CancellationToken cancellationToken = default) =>
			Task.Run(() => engine.RemoveFolder(information), cancellationToken);

		public static Task<BrowseFolderChildFoldersResult> BrowseFolderChildFoldersAsync(this BasePublishingEngine engine, BrowseFolderChildFoldersInformation information, CancellationToken cancellationToken = default) =>
			Task.Run(() => engine.BrowseFolderChildFolders(information), cancellationToken);

		/// <summary>
		/// Sends the server command "SITE CHMOD mode path" (FTP, and the PHP file transfer script, know it).
		/// </summary>
		public static Task<ExecuteCommandResult> ChmodAsync(this BasePublishingEngine engine, ChmodInformation information, CancellationToken cancellationToken = default)
		{
			var command = new ExecuteCommandInformation();
			command.Commands.Add($"SITE CHMOD {information.Mode} {information.RemotePath}");
			return Task.Run(() => engine.ExecuteCommand(command), cancellationToken);
		}

		public static Task DisposeAsync(this BasePublishingEngine engine)
		{
			engine.Dispose();
			return Task.CompletedTask;
		}
	}
}
