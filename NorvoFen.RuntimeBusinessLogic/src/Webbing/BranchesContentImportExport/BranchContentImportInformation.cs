/*
 * Settings object with two independent properties, a source file path and a Cancelable; neither is
 * checked or given a default here, so both may be null.
 */
using Ralvenor.VoyagerLibrary.Common.IO;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.BranchesContentImportExport
{
    public sealed class BranchContentImportInformation
    {
        // ======================================================================

        public Cancelable Cancelable { get; set; }


        public string SourceFilePath { get; set; }

        // ======================================================================
    }
}
