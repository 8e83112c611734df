/*
 * Deletes image assets of a web project that are used no more than a given number of times. It
 * looks up each object ID in the asset manager, skips IDs that match no asset, and deletes an
 * asset when its usage count is within the limit.
 */
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Base;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Upgrading.Web.Core.FromV12
{
    public static class ImageDeleter
    {
        /// <summary>
        /// A null or empty ID array does nothing.
        /// </summary>
        public static void DeleteImagesIfOnlyCertainReferences(WebProject webProject, string[] imageObjectIDs, int deleteIfLessOrEqualTo)
        {
            if (imageObjectIDs != null && imageObjectIDs.Length > 0)
            {
                foreach (var imageObjectID in imageObjectIDs)
                {
                    doDeleteImagesIfOnlyCertainReferences(webProject, imageObjectID, deleteIfLessOrEqualTo);
                }
            }
        }

        private static void doDeleteImagesIfOnlyCertainReferences(WebProject webProject, string imageObjectID, int deleteIfLessOrEqualTo)
        {
            var imageAsset = webProject.AssetManager.GetImageAssetByObjectID(imageObjectID);
            if (imageAsset != null)
            {
                var count = webProject.AssetManager.CountImageAssetUsage(imageAsset, false, false);
                // With deleteIfLessOrEqualTo = 1, an image used once or not at all is deleted,
                // while one used twice is kept.
                if (count <= deleteIfLessOrEqualTo)
                {
                    imageAsset.Delete();
                }
            }
        }
    }
}
