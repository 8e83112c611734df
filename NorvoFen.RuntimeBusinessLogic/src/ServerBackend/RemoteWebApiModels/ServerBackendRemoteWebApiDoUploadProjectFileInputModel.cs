/*
 * Describes one project file upload: the local file, the project token, the file's path relative
 * to the project, and whether the payload is compressed.
 */
using ZetaLongPaths;

namespace NorvoFen.RuntimeBusinessLogic.ServerBackend.RemoteWebApiModels
{
    public sealed class ServerBackendRemoteWebApiDoUploadProjectFileInputModel
    {
        public ZlpFileInfo FileToUpload { get; set; }
        public string ProjectToken { get; set; }
        public string RelativePath { get; set; }

        public bool IsCompressed { get; set; }
    }
}
