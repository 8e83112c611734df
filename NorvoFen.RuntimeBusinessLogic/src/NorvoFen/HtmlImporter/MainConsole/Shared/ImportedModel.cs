// NorvoFen.HtmlImporter.MainConsole.Shared (a product assembly that is not in the repository; only 006 uses it): the
// result of an HTML import, handed over as JSON. Written from its callers (Webbing/Projects/Import).
namespace NorvoFen.HtmlImporter.MainConsole.Shared
{
	public sealed class ImportedModel
	{
		public string SourceCmsType { get; set; }

		public ImportedPageModel[] AllPages { get; set; }

		public ImportedArticleModel[] AllArticles { get; set; }

		public ImportedMenuModel[] AllMenuItems { get; set; }

		public ImportedResourceModel[] AllResources { get; set; }

		public string[] RootPageUniqueImportIDs { get; set; }

		public string[] RootMenuItemUniqueImportIDs { get; set; }
	}
}
