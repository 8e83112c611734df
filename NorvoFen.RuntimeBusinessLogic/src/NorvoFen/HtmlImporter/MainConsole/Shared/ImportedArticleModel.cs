// NorvoFen.HtmlImporter.MainConsole.Shared (a product assembly that is not in the repository; only 006 uses it): one
// block of content of an imported page. Written from its callers (Webbing/Projects/Import).
namespace NorvoFen.HtmlImporter.MainConsole.Shared
{
	public sealed class ImportedArticleModel
	{
		public string UniqueImportID { get; set; }

		public string Heading { get; set; }

		public string HtmlContent { get; set; }

		public string[] LinkedResourceUniqueImportIDs { get; set; }

		public string[] LinkedOtherUniqueImportIDs { get; set; }

		public string[] LinkedPageUniqueImportIDs { get; set; }

		/// <summary>
		/// The ID of the article that the import made of it.
		/// </summary>
		public int PersitedObjectID { get; set; }
	}
}
