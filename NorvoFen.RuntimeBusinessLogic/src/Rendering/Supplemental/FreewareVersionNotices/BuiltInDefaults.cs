/*
 * Supplies fallback creator-link data for when no fetcher returns any: weighted anchor texts, one
 * link destination and an HTML anchor template. Get builds it on the first call and returns that
 * same instance afterwards. FreewareVersionNoticeController expands it with Repeat before picking
 * entries at random.
 */
using System.Collections.Generic;
using System.Linq;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Supplemental.FreewareVersionNotices
{
    internal static class BuiltInDefaults
    {
        #region Fields

        /// <summary>
        /// Null until the first Get call, then the built notice. Every later call returns this same
        /// object, so a change a caller makes to it is seen by all later callers.
        /// </summary>
        private static FetchedVersionNotice _cache = null;

        #endregion // Fields

        #region Methods

        public static FetchedVersionNotice Get()
        {
            // Every call after the first returns here, so the lists below are built only once.
            if (_cache != null)
                return _cache;

            // For link destinations, Count is how many entries LinkDestinationExtensions.Repeat
            // makes from one, so it sets that entry's share of the random pick. Anchor texts pass
            // their Count to their own Repeat.
            var anchors = new List<AnchorText>();
            var links = new List<LinkDestination>();

            // Entries set only Text and Count and leave Url and NoFollow unset. doGetCreatorText
            // therefore takes the URL from a link destination and leaves the rel attribute out.
            anchors.Add(new AnchorText() { Text = @"Website erstellt mit Pagewright", Count = 17 });
            anchors.Add(new AnchorText() { Text = @"Webseite erstellt mit Pagewright", Count = 8 });
            anchors.Add(new AnchorText() { Text = @"Website erstellt mit www.pagewright.example", Count = 10 });
            anchors.Add(new AnchorText() { Text = @"Webseite erstellt mit www.pagewright.example", Count = 5 });
            anchors.Add(new AnchorText() { Text = @"Website erstellt mit Pagewright CMS", Count = 7 });
            anchors.Add(new AnchorText() { Text = @"Webseite erstellt mit Pagewright CMS", Count = 3 });
            anchors.Add(new AnchorText() { Text = @"Website erstellt mit www.Pagewright.example", Count = 6 });
            anchors.Add(new AnchorText() { Text = @"Webseite erstellt mit www.Pagewright.example", Count = 3 });
            anchors.Add(new AnchorText() { Text = @"Website erstellt mit Pagewright.example", Count = 3 });
            anchors.Add(new AnchorText() { Text = @"Webseite erstellt mit Pagewright.example", Count = 2 });
            anchors.Add(new AnchorText() { Text = @"Website erstellt mit pagewright.example", Count = 3 });
            anchors.Add(new AnchorText() { Text = @"Webseite erstellt mit pagewright.example", Count = 1 });
            anchors.Add(new AnchorText() { Text = @"Erstellt mit dem Homepage-Baukasten Pagewright", Count = 1 });
            anchors.Add(new AnchorText() { Text = @"Webseite erstellt mit Desktop CMS Pagewright", Count = 1 });
            anchors.Add(new AnchorText() { Text = @"Website erstellt mit Pagewright", Count = 1 });
            anchors.Add(new AnchorText() { Text = @"Webseite erstellt mit Pagewright", Count = 1 });
            anchors.Add(new AnchorText() { Text = @"Website erstellt mit Pagewright CMS-Baukasten", Count = 1 });
            anchors.Add(new AnchorText() { Text = @"Webseite erstellt mit Pagewright CMS-Baukasten", Count = 1 });
            anchors.Add(new AnchorText() { Text = @"Website erstellt mit Pagewright Desktop CMS", Count = 1 });
            anchors.Add(new AnchorText() { Text = @"Webseite erstellt mit Pagewright Desktop CMS", Count = 1 });
            anchors.Add(new AnchorText() { Text = @"Erstellt mit dem Website-Baukasten Pagewright", Count = 7 });
            anchors.Add(new AnchorText() { Text = @"Website erstellt mit Pagewright", Count = 7 });
            anchors.Add(new AnchorText() { Text = @"Homepage erstellt mit Desktop CMS Pagewright", Count = 2 });
            anchors.Add(new AnchorText() { Text = @"Website erstellt mit Pagewright CMS", Count = 2 });
            anchors.Add(new AnchorText() { Text = @"Webseite erstellt mit Pagewright CMS", Count = 1 });
            anchors.Add(new AnchorText() { Text = @"Website erstellt mit Pagewright cms", Count = 1 });
            anchors.Add(new AnchorText() { Text = @"Webseite erstellt mit Pagewright cms", Count = 1 });
            anchors.Add(new AnchorText() { Text = @"Website erstellt mit Desktop-CMS Pagewright", Count = 1 });
            anchors.Add(new AnchorText() { Text = @"Webseite erstellt mit Desktop-CMS Pagewright", Count = 1 });
            anchors.Add(new AnchorText() { Text = @"Website erstellt mit www.pagewright.example/", Count = 1 });
            anchors.Add(new AnchorText() { Text = @"Webseite erstellt mit www.pagewright.example/", Count = 1 });
            // With Count 100 this single destination becomes 100 entries after Repeat, so every
            // pick lands on it.
            links.Add(new LinkDestination() { Url = @"https://www.pagewright.example/de/index.html", Count = 100 });

            // {url}, {nofollow} and {text} are the exact tokens doGetCreatorText replaces. The
            // space before the closing bracket is stripped there when {nofollow} becomes empty.
            _cache = new FetchedVersionNotice()
            {
                AnchorTemplate = @"<a href=""{url}"" target=""_blank"" class=""zp"" {nofollow}>{text}</a>",
                AnchorTexts = anchors.ToArray(),
                LinkDestinations = links.ToArray()
            };

            return _cache;
        }

        #endregion // Methods
    }
}
