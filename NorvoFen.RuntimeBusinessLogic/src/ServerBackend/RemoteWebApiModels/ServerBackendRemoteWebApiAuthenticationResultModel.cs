/*
 * Authentication reply from the remote Web API: an auth token, a base URL, and a separate URL for
 * download credentials.
 */
namespace NorvoFen.RuntimeBusinessLogic.ServerBackend.RemoteWebApiModels
{
    public sealed class ServerBackendRemoteWebApiAuthenticationResultModel
    {
        public string AuthToken { get; set; }

        public string Url { get; set; }

        public string DownloadCredentialsUrl { get; set; }
    }
}
