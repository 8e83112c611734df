// Stand-in for the maker's ZetaHtmlSpider (written from its callers): what WebSiteDownloader downloads, and how.
using System;

namespace ZetaHtmlSpider.Downloader
{
    public class WebSiteDownloaderOptions
    {
        public Uri DownloadUri { get; set; }

        /// <summary>
        /// The site lands in a folder named after the host below this folder.
        /// </summary>
        public string DestinationFolderPath { get; set; }

        public string UserAgent { get; set; }

        /// <summary>
        /// How many links away from the start page a download may lie.
        /// </summary>
        public int MaximumLinkDepth { get; set; }

        /// <summary>
        /// Empties the host's folder before the download.
        /// </summary>
        public bool ForceNew { get; set; }

        /// <summary>
        /// Follows only links to the start page's host.
        /// </summary>
        public bool StayOnSite { get; set; }

        public bool AllowAutoRedirect { get; set; }

        /// <summary>
        /// Follows only links of the content elements (a, img, link), not of scripts, frames and embedded objects.
        /// </summary>
        public bool IgnoreNonContentElements { get; set; }

        public object UserState { get; set; }
    }
}
