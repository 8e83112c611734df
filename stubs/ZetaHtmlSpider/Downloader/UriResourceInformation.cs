// Stand-in for the maker's ZetaHtmlSpider (written from its callers): one URL as a page wrote it, with the address it names.
using System;

namespace ZetaHtmlSpider.Downloader
{
    public class UriResourceInformation
    {
        public UriResourceInformation(string originalUrl, Uri absoluteUri)
        {
            OriginalUrl = originalUrl;
            AbsoluteUri = absoluteUri;
        }

        /// <summary>
        /// The URL exactly as the attribute of the page holds it.
        /// </summary>
        public string OriginalUrl { get; }

        public Uri AbsoluteUri { get; }
    }
}
