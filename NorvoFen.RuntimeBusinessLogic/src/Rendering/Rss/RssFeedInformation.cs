/*
 * Holds the values describing one RSS feed: two pages, the feed file's URL and disk path, and the
 * feed's name and URL, all set internally.
 */
using System.IO;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Rss;

public class RssFeedInformation
{
    public WebPage ScopePage { get; internal set; }

    public WebPage PageFrom { get; internal set; }

    public string RssFileUrl { get; internal set; }

    public FileInfo RssFilePath { get; internal set; }

    public string RssFeedName { get; internal set; }

    public string RssFeedUrl { get; internal set; }
}
