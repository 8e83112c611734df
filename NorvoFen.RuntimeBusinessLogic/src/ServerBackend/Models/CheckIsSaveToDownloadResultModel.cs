/*
 * Result of a check whether a download is needed.
 */
namespace NorvoFen.RuntimeBusinessLogic.ServerBackend.Models
{
    public sealed class CheckIsSaveToDownloadResultModel
    {
        public bool NeedDownload { get; set; }
    }
}
