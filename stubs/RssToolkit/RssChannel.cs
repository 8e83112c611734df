// Stand-in for RssToolkit's RssChannel: the feed's channel with its items.
using System.Collections.Generic;

namespace RssToolkit.Rss
{
    public class RssChannel
    {
        public string Title { get; set; }
        public string Link { get; set; }
        public string Description { get; set; }
        public string PubDate { get; set; }
        public string LastBuildDate { get; set; }
        public List<RssItem> Items { get; set; }
    }
}
