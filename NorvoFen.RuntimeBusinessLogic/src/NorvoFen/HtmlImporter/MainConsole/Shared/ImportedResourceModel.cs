// NorvoFen.HtmlImporter.MainConsole.Shared (a product assembly that is not in the repository; only 006 uses it): an
// image or file that imported pages use. Written from its callers (Webbing/Projects/Import).
namespace NorvoFen.HtmlImporter.MainConsole.Shared
{
	public sealed class ImportedResourceModel
	{
		public string UniqueImportID { get; set; }

		/// <summary>
		/// "image" or "file".
		/// </summary>
		public string Type { get; set; }

		/// <summary>
		/// The full path of the resource's file.
		/// </summary>
		public string FilePath { get; set; }

		public string FileName { get; set; }

		/// <summary>
		/// Every URL under which the resource was referenced, longest first.
		/// </summary>
		public string[] AllVirtualUrlsSorted { get; set; }

		/// <summary>
		/// The ID of the asset that the import made of it.
		/// </summary>
		public int PersitedObjectID { get; set; }
	}
}
