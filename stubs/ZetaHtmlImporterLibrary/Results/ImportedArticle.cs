// Stand-in for the maker's ZetaHtmlImporterLibrary (written from its callers): one block of content of an imported page
// (an article element, else the body without the menu), with what its links name.
using System.Collections.Generic;

namespace ZetaHtmlImporterLibrary.Results
{
    public class ImportedArticle
    {
        public string Heading { get; set; }

        public string HtmlContent { get; set; }

        public List<ImportedResource> LinkedRessources { get; } = new List<ImportedResource>();

        /// <summary>
        /// The linked files that are no images.
        /// </summary>
        public List<ImportedResource> LinkedOthers { get; } = new List<ImportedResource>();

        public List<ImportedPage> LinkedPages { get; } = new List<ImportedPage>();

        public int PersitedObjectID { get; set; }
    }
}
