/*
 * Holds one imported asset category: its name, UI name, asset type and object ID.
 */
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.BranchesContentImportExport.ReadWrite.ReadModels;

public sealed class AssetCategoryModel
{
    public string Name { get; set; }

    public AssetType Type { get; set; }

    public string UIName { get; set; }

    public string ObjectID { get; set; }
}
