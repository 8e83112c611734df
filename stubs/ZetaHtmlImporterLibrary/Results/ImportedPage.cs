// Stand-in for the maker's ZetaHtmlImporterLibrary (written from its callers): one HTML file of the imported folder.
using System.Collections.Generic;

namespace ZetaHtmlImporterLibrary.Results
{
    public class ImportedPage : ImportedResourceBase
    {
        public ImportedPage(string filePath) : base(filePath)
        {
        }

        public string Title { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// A page that only forwards to another (a meta refresh).
        /// </summary>
        public bool IsDummy { get; set; }

        public List<ImportedArticle> Articles { get; } = new List<ImportedArticle>();

        /// <summary>
        /// The images and files that the page uses, its head's stylesheets included.
        /// </summary>
        public List<ImportedResource> Resources { get; } = new List<ImportedResource>();

        public bool HasArticles => Articles.Count > 0;

        public bool HasResources => Resources.Count > 0;

        public bool IsEmpty => !HasArticles && !HasResources;

        /// <summary>
        /// Free for the caller.
        /// </summary>
        public object Tag { get; set; }
    }
}
