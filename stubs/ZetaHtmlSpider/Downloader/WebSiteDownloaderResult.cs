// Stand-in for the maker's ZetaHtmlSpider (written from its callers): where a download landed.
namespace ZetaHtmlSpider.Downloader
{
    public class WebSiteDownloaderResult
    {
        /// <summary>
        /// The folder of the start page's host: its pages and files, links pointing at the local copies.
        /// </summary>
        public string BaseFolderPath { get; set; }
    }
}
