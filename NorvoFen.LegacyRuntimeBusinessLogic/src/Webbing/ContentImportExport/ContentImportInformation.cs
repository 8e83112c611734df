/*
 * Carries what an import needs: the path of the source content file and the Cancelable to check.
 */
using Ralvenor.VoyagerLibrary.Common.IO;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.ContentImportExport
{
    public sealed class ContentImportInformation
    {
        #region Public properties

        public string SourceFilePath { get; set; }
        public Cancelable Cancelable { get; set; }

        #endregion // Public properties
    }
}
