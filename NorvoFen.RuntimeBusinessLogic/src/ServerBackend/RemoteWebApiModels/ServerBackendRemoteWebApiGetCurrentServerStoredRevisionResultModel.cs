/*
 * Result holding the revision number currently stored on the server.
 */
namespace NorvoFen.RuntimeBusinessLogic.ServerBackend.RemoteWebApiModels
{
    public sealed class ServerBackendRemoteWebApiGetCurrentServerStoredRevisionResultModel
    {
        public int Revision { get; set; }
    }
}
