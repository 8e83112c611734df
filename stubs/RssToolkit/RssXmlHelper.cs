// Stand-in for RssToolkit's RssXmlHelper: the RFC 822 dates that RSS 2.0 uses.
using System;
using System.Globalization;

namespace RssToolkit.Rss
{
    public static class RssXmlHelper
    {
        public static string ToRfc822(DateTime date)
        {
            return date.ToUniversalTime().ToString(@"ddd, dd MMM yyyy HH:mm:ss", CultureInfo.InvariantCulture) + @" GMT";
        }
    }
}
