// Stand-in for the maker's ZetaHtmlImporterLibrary (written from its callers): one entry of a site's menu, with its
// sub-entries.
using System.Collections.Generic;
using ZetaHtmlSpider.Downloader;

namespace ZetaHtmlImporterLibrary.Parser
{
    public class MenuItem
    {
        public MenuItemInfo Info { get; } = new MenuItemInfo();
        public List<MenuItem> ChildItems { get; } = new List<MenuItem>();
    }

    public class MenuItemInfo
    {
        /// <summary>
        /// The text of the menu's link.
        /// </summary>
        public string LinkName { get; set; }

        public UriResourceInformation Url { get; set; }
    }
}
