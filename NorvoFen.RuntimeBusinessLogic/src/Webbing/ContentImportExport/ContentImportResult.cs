/*
 * Holds the result of a content import: the imported file.
 */
namespace NorvoFen.RuntimeBusinessLogic.Webbing.ContentImportExport
{
    public class ContentImportResult
    {
        #region Eigenschaften (1)

        public ContentFile ImportedFile { get; set; }

        #endregion Eigenschaften
    }
}
