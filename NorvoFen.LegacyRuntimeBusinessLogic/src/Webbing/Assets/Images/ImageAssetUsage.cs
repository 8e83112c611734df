/*
 * Records one place where an image asset is used: a page and a page item, each by ID and name, all
 * set only by the internal constructor.
 */
namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Assets.Images {
	public class ImageAssetUsage {
		internal ImageAssetUsage(int pageID, int pageItemID, string pageName, string pageItemName) {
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
