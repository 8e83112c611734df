/*
 * Answer to a download start: the modified files to fetch, the removed files, the project token,
 * and base URLs for downloading and deleting files.
 */
namespace NorvoFen.RuntimeBusinessLogic.ServerBackend.RemoteWebApiModels
{
    public sealed class ServerBackendRemoteWebApiStartDownloadProjectResultModel
    {
        public ServerBackendFileItemModel[] ModifiedItems { get; set; }
        public ServerBackendFileItemModel[] RemovedItems { get; set; }
        public string ProjectToken { get; set; }
        public string BaseDownloadUrl { get; set; }
        public string BaseDeleteUrl { get; set; }
    }
}
