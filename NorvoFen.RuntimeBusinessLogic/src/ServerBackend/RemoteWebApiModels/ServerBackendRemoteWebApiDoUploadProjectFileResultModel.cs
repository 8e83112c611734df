/*
 * Result type for a single project file upload, carrying no fields.
 */
namespace NorvoFen.RuntimeBusinessLogic.ServerBackend.RemoteWebApiModels
{
    public sealed class ServerBackendRemoteWebApiDoUploadProjectFileResultModel
    {
    }
}
