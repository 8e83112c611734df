/*
 * Carries the paragraph loader settings that ContainerLoader passes on to each paragraph it loads.
 */
namespace NorvoFen.RuntimeBusinessLogic.Webbing.BranchesContentImportExport.ReadWrite.Reading
{
    sealed class ContainerLoaderInformation
    {
        public ParagraphLoaderInformation ParagraphLoaderInformation { get; set; }
    }
}
