/*
 * Deletes the image assets of one category that have no usages, checking each asset separately.
 * Any other asset type leaves the category untouched.
 */
namespace NorvoFen.RuntimeBusinessLogic.Webbing.Assets;

using System.Collections.Generic;
using MoreLinq;
using Ralvenor.VoyagerLibrary.Common.IO;
using System.Data.Common;
using Ralvenor.VoyagerLibrary.Data.Base;
using NorvoFen.Data.Abstract;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images.Usages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.ProjectStorage;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using ZetaShortPaths;

public static class AssetCategoryDeletionHelper
{
    public static void DeleteAlbumAssets(
        WebProject webProject,
        int assetCategoryID,
        AssetType type,
        Cancelable cancelable)
    {
        if (type == AssetType.Image)
        {
            IEnumerable<WebImageAsset> assets = webProject.AssetManager.GetImageAssetsByCategoryID(
                assetCategoryID);

            // Each asset gets its own usage lookup, so an asset still in use is kept while its
            // unused siblings are deleted.
            foreach (WebImageAsset asset in assets)
            {
                // The empty lambda discards progress reports from the lookup.
                ImageAssetUsage[] usages = ImageAssetUsageDeterminationController.GetUsages(
                    new[] { asset },
                    cancelable,
                    _ => { },
                    false);

                // A null result counts the same as an empty one, so the asset is treated as
                // unused.
                if (usages == null || usages.Length <= 0)
                {
                    asset.Delete();
                }
            }
        }
    }
}
