/*
 * Immutable record of one place where an image asset is used: a page and an item on that page,
 * each by ID and name.
 */
namespace NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images
{
	public class ImageAssetUsage
	{
		/// <summary>
		/// Only this assembly can create usages; the values cannot change afterwards.
		/// </summary>
		internal ImageAssetUsage(int pageID, int pageItemID, string pageName, string pageItemName)
		{
			PageID = pageID;
			PageItemID = pageItemID;
			PageName = pageName;
			PageItemName = pageItemName;
		}

		public int PageID { get; private set; }
		public int PageItemID { get; private set; }
		public string PageName { get; private set; }
		public string PageItemName { get; private set; }
	}
}
