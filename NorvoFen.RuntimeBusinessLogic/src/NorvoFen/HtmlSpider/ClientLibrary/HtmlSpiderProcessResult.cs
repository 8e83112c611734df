// NorvoFen.HtmlSpider.ClientLibrary (a product assembly that is not in the repository; only 006 uses it): where a
// website download put the site.
namespace NorvoFen.HtmlSpider.ClientLibrary
{
	public sealed class HtmlSpiderProcessResult
	{
		/// <summary>
		/// The folder that holds the downloaded pages (the site's root).
		/// </summary>
		public string BaseFolderPath { get; set; }
	}
}
