/*
 * Search query plus paging, defaulting to page 1 and 30 per page.
 */
namespace NorvoFen.BackendRuntime.WebApiAccessor
{
	public sealed class StockImagesSearchInformation
	{
		public string Query { get; set; }

		public int Page { get; set; } = 1;

		public int PerPage { get; set; } = 30;
	}
}
