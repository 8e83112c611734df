/*
 * Reports the file an export produced; only this assembly can set it.
 */
using ZetaLongPaths;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.ContentImportExport
{
    public class ContentExportResult
    {
        public ContentFile ExportedFile { get; internal set; }
    }
}
