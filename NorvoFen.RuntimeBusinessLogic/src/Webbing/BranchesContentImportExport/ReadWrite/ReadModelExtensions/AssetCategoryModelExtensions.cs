/*
 * Builds a WebAssetCategory for a project from an imported AssetCategoryModel. It sets the name
 * and UI name together through SetNameAndUIName, then copies the asset type.
 */
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets;
using NorvoFen.RuntimeBusinessLogic.Webbing.BranchesContentImportExport.ReadWrite.ReadModels;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.BranchesContentImportExport.ReadWrite.ReadModelExtensions;

public static class AssetCategoryModelExtensions
{
    public static WebAssetCategory ToAssetCategory(this AssetCategoryModel model, WebProject project)
    {
        var assetCategory = new WebAssetCategory(project);
        assetCategory.SetNameAndUIName(model.Name, model.UIName);
        assetCategory.Type = model.Type;
        return assetCategory;
    }
}
