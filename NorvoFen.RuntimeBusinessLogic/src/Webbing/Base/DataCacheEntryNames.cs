namespace NorvoFen.RuntimeBusinessLogic.Webbing.Base
{
	/// <summary>
	/// The table names that cached queries depend on (handed to <c>DataCacheInformation</c>).
	/// </summary>
	public static class DataCacheEntryNames
	{
		public const string Page = @"Page";
		public const string Asset = @"Asset";
		public const string AssetCategory = @"AssetCategory";
		public const string PageItem = @"PageItem";
		public const string WorkflowHistoryItem = @"WorkflowHistoryItem";
		public const string WorkflowStackItem = @"WorkflowStackItem";
	}
}
