/*
 * Result of an import, holding the content file that was imported.
 */
namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.ContentImportExport
{
    public class ContentImportResult
    {
        public ContentFile ImportedFile { get; set; }
    }
}
