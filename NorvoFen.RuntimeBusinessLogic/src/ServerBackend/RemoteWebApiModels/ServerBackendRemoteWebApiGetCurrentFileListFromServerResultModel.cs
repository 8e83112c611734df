/*
 * Result holding the server's current file list as file item models.
 */
namespace NorvoFen.RuntimeBusinessLogic.ServerBackend.RemoteWebApiModels
{
	public sealed class ServerBackendRemoteWebApiGetCurrentFileListFromServerResultModel
	{
		public ServerBackendFileItemModel[] FileList
		{
			get; set;
		}
	}
}
