namespace NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images.Usages
{
    /// <summary>
    /// One page item that references an image category, and the page it stands on.
    /// </summary>
    public sealed class ImageAssetCategoryUsage
    {
        internal ImageAssetCategoryUsage(int pageItemID, int pageID)
        {
            PageItemID = pageItemID;
            PageID = pageID;
        }

        public int PageItemID { get; }

        public int PageID { get; }
    }
}
