/*
 * Holds what a content import needs: the source file path and the object used to cancel it.
 */
using Ralvenor.VoyagerLibrary.Common.IO;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.ContentImportExport
{
    public sealed class ContentImportInformation
    {
        #region Eigenschaften (2)

        public Cancelable Cancelable { get; set; }
        public string SourceFilePath	{ get; set; }

        #endregion Eigenschaften
    }
}
