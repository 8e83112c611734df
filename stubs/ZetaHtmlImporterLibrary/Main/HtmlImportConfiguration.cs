// Stand-in for the maker's ZetaHtmlImporterLibrary (written from its callers): what Htmlmporter reads.
namespace ZetaHtmlImporterLibrary.Main
{
    public class HtmlImportConfiguration
    {
        /// <summary>
        /// The folder whose .html/.htm files (subfolders included) are imported.
        /// </summary>
        public string SourceFolderPath { get; set; }
    }
}
