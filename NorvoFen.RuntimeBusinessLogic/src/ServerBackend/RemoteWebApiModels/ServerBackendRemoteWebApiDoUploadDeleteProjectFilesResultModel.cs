/*
 * Result of an upload-delete call; it carries no values.
 */
namespace NorvoFen.RuntimeBusinessLogic.ServerBackend.RemoteWebApiModels
{
	public sealed class ServerBackendRemoteWebApiDoUploadDeleteProjectFilesResultModel
	{
	}
}
