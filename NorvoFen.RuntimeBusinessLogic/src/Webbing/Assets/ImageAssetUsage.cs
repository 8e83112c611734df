/*
 * Read-only record of one place where an image asset is used: the page and the page item, each by
 * ID and name. Only this assembly can create instances.
 */
namespace NorvoFen.RuntimeBusinessLogic.Webbing.Assets
{
	public class ImageAssetUsage
	{
		internal ImageAssetUsage(int pageID, int pageItemID, string pageName, string pageItemName)
		{
			PageID = pageID;
			PageItemID = pageItemID;
			PageName = pageName;
			PageItemName = pageItemName;
		}

		public int PageID
		{
			get;
			private set;
		}

		public int PageItemID
		{
			get;
			private set;
		}

		public string PageName
		{
			get;
			private set;
		}

		public string PageItemName
		{
			get;
			private set;
		}
	}
}
