/*
 * Input carrying project, client and instance tokens for a same-client check.
 */
namespace NorvoFen.RuntimeBusinessLogic.ServerBackend.RemoteWebApiModels
{
    public sealed class ServerBackendRemoteWebApiIsSameClientInputModel
    {
        public string ProjectToken { get; set; }
        public string ClientToken { get; set; }
        public string InstanceToken { get; set; }
    }
}
