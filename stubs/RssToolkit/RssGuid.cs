// Stand-in for RssToolkit's RssGuid: an item's unique id.
namespace RssToolkit.Rss
{
    public class RssGuid
    {
        public string Text { get; set; }
    }
}
