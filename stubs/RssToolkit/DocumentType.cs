// Stand-in for RssToolkit's DocumentType: the feed format that RssDocument.ToXml writes (RSS only).
namespace RssToolkit.Rss
{
    public enum DocumentType
    {
        Rss
    }
}
