/*
 * Result of verified download credentials: the project's token and name.
 */
namespace NorvoFen.RuntimeBusinessLogic.ServerBackend.RemoteWebApiModels
{
    public sealed class ServerBackendRemoteWebApiVerifyDownloadCredentialsResultModel
    {
        public string ProjectToken { get; set; }
        public string ProjectName { get; set; }
    }
}
