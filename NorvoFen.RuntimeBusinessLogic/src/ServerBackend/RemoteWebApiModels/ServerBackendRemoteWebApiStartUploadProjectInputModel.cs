/*
 * Request to start a project upload: full or partial upload, token, database version, revision,
 * remarks, server-side list building, check-in marking, project name, a force flag with its
 * message, and a primary e-mail address.
 */
namespace NorvoFen.RuntimeBusinessLogic.ServerBackend.RemoteWebApiModels
{
    public sealed class ServerBackendRemoteWebApiStartUploadProjectInputModel
    {
        public bool FullUpload { get; set; }

        public string ProjectToken { get; set; }
        public int DatabaseVersion { get; set; }
        public int Revision { get; set; }
        public string Remarks { get; set; }
        public bool BuildListOnServer { get; set; }
        public bool MarkAsCheckedIn { get; set; }
        public string ProjectName { get; set; }

        public bool Force { get; set; }
        public string ForceMessage { get; set; }

        public string PrimaryEMail { get; set; }
    }
}
