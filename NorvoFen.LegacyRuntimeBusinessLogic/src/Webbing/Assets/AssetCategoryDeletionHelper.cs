/*
 * Deletes the image assets of a category when no usage lookup reports them in use; assets still in
 * use are kept. Asset types other than Image are ignored.
 */
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Base;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Assets
{
    public static class AssetCategoryDeletionHelper
    {
        public static void DeleteAlbumAssets(WebProject webProject, int assetCategoryID, AssetType type)
        {
            if (type == AssetType.Image)
            {
                var imageAssets = webProject.AssetManager.GetImageAssetsByCategoryID(assetCategoryID);

                foreach (var asset in imageAssets)
                {
                    // Usages are checked per asset by wrapping it in a one-item collection.
                    var usages = webProject.AssetManager.GetImageAssetsUsages(new Images.WebImageAssetCollection { asset });

                    if (usages == null || usages.Length == 0)
                        asset.Delete();
                }
            }
        }
    }
}
