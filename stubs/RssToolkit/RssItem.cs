// Stand-in for RssToolkit's RssItem: one entry of a channel.
namespace RssToolkit.Rss
{
    public class RssItem
    {
        public string Title { get; set; }
        public string Link { get; set; }
        public string Description { get; set; }
        public string PubDate { get; set; }
        public RssGuid Guid { get; set; }
    }
}
