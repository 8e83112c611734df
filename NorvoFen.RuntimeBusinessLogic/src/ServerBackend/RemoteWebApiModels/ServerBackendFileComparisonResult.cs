/*
 * Lists of file items reported as modified and as removed.
 */
namespace NorvoFen.RuntimeBusinessLogic.ServerBackend.RemoteWebApiModels
{
	public sealed class ServerBackendFileComparisonResult
	{
		public ServerBackendFileItemModel[] ItemsModified { get; set; }

		public ServerBackendFileItemModel[] ItemsRemoved { get; set; }
	}
}
