/*
 * Outcome of a download credentials pre-check: a success flag and a message.
 */
namespace NorvoFen.RuntimeBusinessLogic.ServerBackend.RemoteWebApiModels
{
    public sealed class ServerBackendRemoteWebApiPreVerifyDownloadCredentialsResultModel
    {
        public bool Success { get; set; }
        public string Message { get; set; }
    }
}
