// NorvoFen.HtmlImporter.MainConsole.Shared (a product assembly that is not in the repository; only 006 uses it): one
// item of an imported site's menu. Written from its callers (Webbing/Projects/Import).
namespace NorvoFen.HtmlImporter.MainConsole.Shared
{
	public sealed class ImportedMenuModel
	{
		public string UniqueImportID { get; set; }

		public string LinkName { get; set; }

		public string AbsoluteUrl { get; set; }

		public string[] ChildItemUniqueImportIDs { get; set; }
	}
}
