/*
 * Collects what an asset import produced: the new image assets, file assets and categories, plus
 * how the categories pair with their models.
 */
using System.Collections.Generic;

using NorvoFen.RuntimeBusinessLogic.Webbing.Assets;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Files;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images;

using Newtonsoft.Json;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Recycler.Controllers.Deserializing;

public sealed class ImportAssetsResult
{
    public List<WebImageAsset> ImportedImageAssets { get; } = [];
    public List<WebFileAsset> ImportedFileAssets { get; } = [];
    public List<WebAssetCategory> ImportedAssetCategories { get; } = [];
    /// <summary>
    /// Each pair links a created category with the model it came from, so imported IDs can be
    /// mapped.
    /// </summary>
    public List<System.Tuple<WebAssetCategory, Webbing.BranchesContentImportExport.ReadWrite.ReadModels.AssetCategoryModel>> AssetCategoryIDsMap { get; } = [];
}
