/*
 * Returns an import's outcome: the project file or folder, the download-only flag with its
 * download folder, and the detected source CMS type.
 */
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Projects.Import
{
    public class WebProjectImportResult
    {
        public ZspFileOrDirectoryInfo ProjectFileOrFolderPath { get; set; }
        public bool DownloadOnlyNoImport { get; set; }
        public string DownloadedToFolderPath { get; set; }
        public string SourceCmsType { get; set; }
    }
}
