/*
 * Request to verify download credentials by password and download token, with a force flag and its
 * message.
 */
namespace NorvoFen.RuntimeBusinessLogic.ServerBackend.RemoteWebApiModels
{
    public sealed class ServerBackendRemoteWebApiVerifyDownloadCredentialsInputModel
    {
        public string Password { get; set; }
        public string DownloadToken { get; set; }
        public bool Force { get; set; }
        public string ForceMessage { get; set; }
    }
}
