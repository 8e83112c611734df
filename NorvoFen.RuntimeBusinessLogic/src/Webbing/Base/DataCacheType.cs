namespace NorvoFen.RuntimeBusinessLogic.Webbing.Base
{
	/// <summary>
	/// The table names that a cached query of page items, pages and backpack information depends on
	/// (handed to <c>DataCacheInformation</c>).
	/// </summary>
	public static class DataCacheType
	{
		public const string PageItem = @"PageItem";
		public const string Page = @"Page";
		public const string BackpackInfo = @"BackpackInfo";
	}
}
