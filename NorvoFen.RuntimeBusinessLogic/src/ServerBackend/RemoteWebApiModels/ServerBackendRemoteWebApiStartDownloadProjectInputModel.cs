/*
 * Request to start a project download: the local file list, the project token, the revision, and a
 * force flag with its message.
 */
namespace NorvoFen.RuntimeBusinessLogic.ServerBackend.RemoteWebApiModels
{
    public sealed class ServerBackendRemoteWebApiStartDownloadProjectInputModel
    {
        public ServerBackendFileItemModel[] FileList { get; set; }
        public string ProjectToken { get; set; }
        public int Revision { get; set; }
        public bool Force { get; set; }
        public string ForceMessage { get; set; }
    }
}
