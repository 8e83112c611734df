/*
 * Holds the results computed for one RSS feed, as filled in by RssGeneratorBase.GetFeedInfo;
 * internal setters leave it read-only outside this assembly.
 */
using ZetaLongPaths;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Rss
{
    public class RssFeedInformation
    {
        public WebPage ScopePage { get; internal set; }
        public WebPage PageFrom { get; internal set; }
        public string RssFileUrl { get; internal set; }
        public ZlpFileInfo RssFilePath { get; internal set; }
        public string RssFeedName { get; internal set; }
        public string RssFeedUrl { get; internal set; }
    }
}
