/*
 * Holds what an import produced: the project file or folder, whether it was download-only, and the
 * download folder.
 */
using ZetaLongPaths;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects.Import
{
    public class WebProjectImportResult
    {
        public ZlpFileOrDirectoryInfo ProjectFileOrFolderPath { get; set; }
        public bool DownloadOnlyNoImport { get; set; }
        public string DownloadedToFolderPath { get; set; }
    }
}
