// Stand-in for the maker's ZetaHtmlSpider (written from its callers): the events of WebSiteDownloader.
using System;

namespace ZetaHtmlSpider.Downloader
{
    public class ProcessingUrlEventArgs : EventArgs
    {
        public Uri Uri { get; set; }
        public object UserState { get; set; }
    }

    /// <summary>
    /// A URL that could not be downloaded; the download goes on without it.
    /// </summary>
    public class DownloadErrorOccurredEventArgs : EventArgs
    {
        public Uri Uri { get; set; }
        public Exception Exception { get; set; }
        public object UserState { get; set; }
    }

    /// <summary>
    /// A link of a downloaded page that could not be pointed at its local copy. Unless a handler clears
    /// WantDefaultExceptionBehaviour, the exception ends the download.
    /// </summary>
    public class ReplaceErrorOccurredEventArgs : EventArgs
    {
        public Uri Uri { get; set; }
        public Exception Exception { get; set; }
        public bool WantDefaultExceptionBehaviour { get; set; } = true;
        public object UserState { get; set; }
    }
}
