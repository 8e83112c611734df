/*
 * Deletes image assets, looked up by object ID, whose usage count in the project is at or below a
 * given limit.
 */
using ZetaLongPaths;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;

namespace NorvoFen.RuntimeBusinessLogic.Upgrading.Web.Core.FromV12
{
	using WebProject = NorvoFen.RuntimeBusinessLogic.Webbing.Projects.WebProject;
	#region ImageDeleter
	public static class ImageDeleter
	{
		#region DeleteImagesIfOnlyCertainReferences
		/// <summary>
		/// Does nothing if the array is null or empty. Each ID is handled on its own.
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
		#endregion

		#region Private methods
		#region doDeleteImagesIfOnlyCertainReferences
		private static void doDeleteImagesIfOnlyCertainReferences(WebProject webProject, string imageObjectID, int deleteIfLessOrEqualTo)
		{
			// IDs that match no image asset are skipped.
			WebImageAsset webImageAsset = webProject.AssetManager.GetImageAssetByObjectID(imageObjectID);
			if (webImageAsset != null)
			{
				int references = webProject.AssetManager.CountImageAssetUsage(webImageAsset, false, false);

				// With a limit of 1, an asset used once is deleted and one used twice is kept. A
				// limit of 0 deletes only unused assets.
				if (references <= deleteIfLessOrEqualTo)
				{
					WebObjectBaseExtensions.Delete(webImageAsset);
				}
			}
		}
		#endregion
		#endregion
	}
	#endregion
}
