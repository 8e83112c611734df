/*
 * Options object for ImageAssetCategoryLoader; it declares no members.
 */
namespace NorvoFen.RuntimeBusinessLogic.Webbing.BranchesContentImportExport.ReadWrite.Reading
{
    public sealed class ImageAssetCategoryLoaderInformation
    {
    }
}
