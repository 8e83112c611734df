/*
 * Result of finishing an upload, holding only the revision number.
 */
namespace NorvoFen.RuntimeBusinessLogic.ServerBackend.RemoteWebApiModels
{
    public sealed class ServerBackendRemoteWebApiFinishUploadProjectResultModel
    {
        public int Revision { get; set; }
    }
}
