/*
 * Input for finishing a project upload: token, name, database version, and whether to mark the
 * project checked in.
 */
namespace NorvoFen.RuntimeBusinessLogic.ServerBackend.RemoteWebApiModels
{
    public sealed class ServerBackendRemoteWebApiFinishUploadProjectInputModel
    {
        public string ProjectToken { get; set; }
        public string ProjectName { get; set; }
        public int DatabaseVersion { get; set; }
        public bool MarkAsCheckedIn { get; set; }
    }
}
