/*
 * Outcome of a download: whether anything was fetched, and whether it was full.
 */
namespace NorvoFen.RuntimeBusinessLogic.ServerBackend.Models
{
    public sealed class DoDownloadResultModel
    {
        public bool DownloadedAnything { get; set; }

        public bool DidAFullDownload { get; set; }
    }
}
