/*
 * Records the ID of one page item that uses an image asset category.
 */
namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Assets.Images
{
	public class ImageAssetCategoryUsage
	{
		internal ImageAssetCategoryUsage(int pageItemID)
		{
			PageItemID = pageItemID;
		}

		public int PageItemID { get; private set; }
	}
}
