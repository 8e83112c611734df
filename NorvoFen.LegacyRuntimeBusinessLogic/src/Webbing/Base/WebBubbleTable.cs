// The project's own names of the legacy project database's tables, as the page item queries name them.
namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Base
{
	public static class WebBubbleTable
	{
		public const string TABLE_NAME_Page = @"Page";
		public const string TABLE_NAME_PageItem = @"PageItem";
		public const string TABLE_NAME_Backpack_Info = @"BackpackInfo";
	}
}
