/*
 * Read-only record of where an image asset is used: the page and page item it appears on, each by
 * ID and name. It is filled once by the internal constructor, so only this assembly can create
 * one.
 */
namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.Assets
{
	public class ImageAssetUsage
	{
		#region Fields (4)

		private readonly int _pageID;
		private readonly int _pageItemID;
		private readonly string _pageName;
		private readonly string _pageItemName;

		#endregion Fields


		#region Constructors (1)

		internal ImageAssetUsage(int pageID, int pageItemID, string pageName, string pageItemName)
		{
			this._pageID = pageID;
			this._pageItemID = pageItemID;
			this._pageName = pageName;
			this._pageItemName = pageItemName;
		}

		#endregion Constructors

		#region Properties (4)

		public int PageID
		{
			get { return this._pageID; }
		}

		public int PageItemID
		{
			get { return this._pageItemID; }
		}

		public string PageName
		{
			get { return this._pageName; }
		}

		public string PageItemName
		{
			get { return this._pageItemName; }
		}

		#endregion Properties
	}
}
