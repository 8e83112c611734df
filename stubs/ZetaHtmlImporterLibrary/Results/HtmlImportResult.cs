// Stand-in for the maker's ZetaHtmlImporterLibrary (written from its callers): everything Htmlmporter read from a folder.
using System.Collections.Generic;
using ZetaHtmlImporterLibrary.Parser;

namespace ZetaHtmlImporterLibrary.Results
{
    public class HtmlImportResult
    {
        /// <summary>
        /// The menu of the start page; without items when it has none.
        /// </summary>
        public Menu Menu { get; set; } = new Menu();

        public List<ImportedPage> AllPages { get; } = new List<ImportedPage>();

        public List<ImportedArticle> AllArticles { get; } = new List<ImportedArticle>();

        public List<ImportedResource> AllResources { get; } = new List<ImportedResource>();

        /// <summary>
        /// The pages in the source folder itself (not in a subfolder), the start page first.
        /// </summary>
        public List<ImportedPage> RootPages { get; } = new List<ImportedPage>();
    }
}
