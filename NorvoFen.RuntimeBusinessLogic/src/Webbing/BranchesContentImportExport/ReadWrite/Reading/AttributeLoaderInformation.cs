/*
 * Options object for AttributeLoader.LoadAttribute; it declares no members.
 */
using NorvoFen.RuntimeBusinessLogic.Webbing.BranchesContentImportExport.ReadWrite.ReadModels;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.BranchesContentImportExport.ReadWrite.Reading
{
    sealed class AttributeLoaderInformation
    {
    }
}
