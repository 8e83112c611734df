/*
 * Lower-case key strings that name printing settings, such as URLs, output PDF path, media type,
 * header title, footer page numbers, the four page margins and log folder, gathered in one place.
 */
namespace MainConsole.Shared
{
	public static class ExchangeFileEntries
	{
		public const string Url = "url";
		public const string Pdf = "pdf";
		public const string Media = "media";
		public const string HeaderTitle = "headertitle";
		public const string FooterPageNumbers = "footerpagenumbers";
		public const string PageMarginLeft = "pagemarginleft";
		public const string PageMarginRight = "pagemarginright";
		public const string PageMarginTop = "pagemargintop";
		public const string PageMarginBottom = "pagemarginbottom";
		public const string ShellExecuteResult = "shellexecute";
		public const string LogFolderLocation = "logfolderlocation";
	}
}
