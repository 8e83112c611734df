// NorvoFen.HtmlImporter.MainConsole.Shared (a product assembly that is not in the repository; only 006 uses it): one
// imported HTML page. Written from its callers (Webbing/Projects/Import).
using Newtonsoft.Json;

namespace NorvoFen.HtmlImporter.MainConsole.Shared
{
	public sealed class ImportedPageModel
	{
		public string UniqueImportID { get; set; }

		public string AbsoluteUrl { get; set; }

		/// <summary>
		/// Every URL under which the page was linked, longest first.
		/// </summary>
		public string[] AllVirtualUrlsSorted { get; set; }

		/// <summary>
		/// The full path of the page's file.
		/// </summary>
		public string FilePath { get; set; }

		public string FileName { get; set; }

		public string Title { get; set; }

		public string Description { get; set; }

		/// <summary>
		/// A page that only a menu names, with no file of its own.
		/// </summary>
		public bool IsDummy { get; set; }

		public string[] ArticleUniqueImportIDs { get; set; }

		public string[] ResourceUniqueImportIDs { get; set; }

		public bool HasArticles => ArticleUniqueImportIDs is { Length: > 0 };

		public bool HasResources => ResourceUniqueImportIDs is { Length: > 0 };

		public bool IsEmpty => !HasArticles && !HasResources;

		/// <summary>
		/// The ID of the page that the import made of it.
		/// </summary>
		public int PersitedObjectID { get; set; }

		/// <summary>
		/// Free for the caller while it persists the model; not serialized.
		/// </summary>
		[JsonIgnore]
		public object Tag { get; set; }
	}
}
