/*
 * Builds a credit link for a web project by drawing one anchor text and one destination URL at
 * random from two weighted pools. The result is stored in the project's dynamic settings, so later
 * calls return the same link. The single shared instance fills both pools on first use. Each entry
 * is repeated a number of times, so its chance of being drawn is its repeat count divided by the
 * pool size. GetCreatorText is the entry point and calls the generator only when no non-blank text
 * is stored yet.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Supplemental
{
    sealed class FreewareVersionNoticeControllerNew
    {
        bool _initialized;
        /// <summary>
        /// Lazy creates the instance on first access to Instance. With the default Lazy mode, only
        /// one instance is built even under concurrent first access, and the private constructor
        /// keeps other code from making more.
        /// </summary>
        private static readonly Lazy<FreewareVersionNoticeControllerNew> MyInstance = new Lazy<FreewareVersionNoticeControllerNew>(() => new FreewareVersionNoticeControllerNew());
        public static FreewareVersionNoticeControllerNew Instance { get { return MyInstance.Value; } }
        /// <summary>
        /// Key under which the generated HTML anchor is kept in the project's dynamic settings;
        /// changing it makes existing projects generate a new link.
        /// </summary>
        public const string CreatorTextSettingKey = "zp_creator_link";

        /// <summary>
        /// Weighted pools in which an entry repeated n times has n chances of being picked. Both
        /// are filled by initialize and only read afterwards.
        /// </summary>
        readonly List<LinkDestination> _linkDestinations = new List<LinkDestination>();
        readonly List<AnchorText> _anchorTexts = new List<AnchorText>();
        readonly Random _random = new Random();

        private FreewareVersionNoticeControllerNew() { }

        public string GetCreatorText(WebProject webProject)
        {
            // A stored non-blank value wins, so a project keeps the same link across calls; an
            // empty or whitespace-only value counts as missing and is replaced.
            string texts = webProject.SettingsDynamic[CreatorTextSettingKey] as string;
            if (!string.IsNullOrWhiteSpace(texts))
                return texts;

            string nt = doGetCreatorText();

            // Flush and then Persist run after the write, so the new value is saved with the
            // project and the next call takes the early return above.
            webProject.SettingsDynamic[CreatorTextSettingKey] = nt;
            webProject.SettingsDynamic.Flush();
            webProject.SettingsDynamic.Persist();
            return nt;
        }

        string doGetCreatorText()
        {
            initialize();

            // Next's upper bound is exclusive, so indices run from 0 to Count - 1; the two draws
            // are independent of each other.
            int anchorTextIndex = _random.Next(0, _anchorTexts.Count);
            int urlIndex = _random.Next(0, _linkDestinations.Count);

            AnchorText anchorText = _anchorTexts[anchorTextIndex];
            LinkDestination linkDestination = _linkDestinations[urlIndex];

            return string.Format("<a href=\"{0}\" class=\"zp\"{1}>{2}</a>",
                linkDestination.Url,
                anchorText.NoFollow ? " rel=\"nofollow\"" : string.Empty,
                anchorText.Text);
        }

        void initialize()
        {
            // The flag is set before filling, so the pools are filled only on the first call and
            // every later call returns at once.
            if (_initialized)
                return;
            _initialized = true;
            // The anchor pool totals 101 entries. The same text can appear on more than one line,
            // and its weights add up: 17 here plus 7 further down gives 24 of 101. Only the last
            // eight lines set NoFollow, 9 entries in all.
            _anchorTexts.AddRange(new AnchorText { Text = "Website erstellt mit NorvoFen" }.Repeat(17));
            _anchorTexts.AddRange(new AnchorText { Text = "Webseite erstellt mit NorvoFen" }.Repeat(8));
            _anchorTexts.AddRange(new AnchorText { Text = "Website erstellt mit www.site-builder.example" }.Repeat(10));
            _anchorTexts.AddRange(new AnchorText { Text = "Webseite erstellt mit www.site-builder.example" }.Repeat(5));
            _anchorTexts.AddRange(new AnchorText { Text = "Website erstellt mit NorvoFen CMS" }.Repeat(7));
            _anchorTexts.AddRange(new AnchorText { Text = "Webseite erstellt mit NorvoFen CMS" }.Repeat(3));
            _anchorTexts.AddRange(new AnchorText { Text = "Website erstellt mit www.Site-Builder.example" }.Repeat(6));
            _anchorTexts.AddRange(new AnchorText { Text = "Webseite erstellt mit www.Site-Builder.example" }.Repeat(3));
            _anchorTexts.AddRange(new AnchorText { Text = "Website erstellt mit Site-Builder.example" }.Repeat(3));
            _anchorTexts.AddRange(new AnchorText { Text = "Webseite erstellt mit Site-Builder.example" }.Repeat(2));
            _anchorTexts.AddRange(new AnchorText { Text = "Website erstellt mit site-builder.example" }.Repeat(3));
            _anchorTexts.AddRange(new AnchorText { Text = "Webseite erstellt mit site-builder.example" }.Repeat(1));
            _anchorTexts.AddRange(new AnchorText { Text = "Website erstellt mit Desktop CMS NorvoFen" }.Repeat(1));
            _anchorTexts.AddRange(new AnchorText { Text = "Webseite erstellt mit Desktop CMS NorvoFen" }.Repeat(1));
            _anchorTexts.AddRange(new AnchorText { Text = "Website erstellt mit norvofen" }.Repeat(1));
            _anchorTexts.AddRange(new AnchorText { Text = "Webseite erstellt mit norvofen" }.Repeat(1));
            _anchorTexts.AddRange(new AnchorText { Text = "Website erstellt mit NorvoFen CMS-Baukasten" }.Repeat(1));
            _anchorTexts.AddRange(new AnchorText { Text = "Webseite erstellt mit NorvoFen CMS-Baukasten" }.Repeat(1));
            _anchorTexts.AddRange(new AnchorText { Text = "Website erstellt mit NorvoFen Desktop CMS" }.Repeat(1));
            _anchorTexts.AddRange(new AnchorText { Text = "Webseite erstellt mit NorvoFen Desktop CMS" }.Repeat(1));
            _anchorTexts.AddRange(new AnchorText { Text = "Website erstellt mit Desktop CMS NorvoFen" }.Repeat(7));
            _anchorTexts.AddRange(new AnchorText { Text = "Website erstellt mit NorvoFen" }.Repeat(7));
            _anchorTexts.AddRange(new AnchorText { Text = "Homepage erstellt mit Desktop CMS NorvoFen" }.Repeat(2));
            _anchorTexts.AddRange(new AnchorText { Text = "Website erstellt mit NorvoFen CMS", NoFollow = true }.Repeat(2));
            _anchorTexts.AddRange(new AnchorText { Text = "Webseite erstellt mit NorvoFen CMS", NoFollow = true }.Repeat(1));
            _anchorTexts.AddRange(new AnchorText { Text = "Website erstellt mit NorvoFen cms", NoFollow = true }.Repeat(1));
            _anchorTexts.AddRange(new AnchorText { Text = "Webseite erstellt mit NorvoFen cms", NoFollow = true }.Repeat(1));
            _anchorTexts.AddRange(new AnchorText { Text = "Website erstellt mit Desktop-CMS NorvoFen", NoFollow = true }.Repeat(1));
            _anchorTexts.AddRange(new AnchorText { Text = "Webseite erstellt mit Desktop-CMS NorvoFen", NoFollow = true }.Repeat(1));
            _anchorTexts.AddRange(new AnchorText { Text = "Website erstellt mit www.site-builder.example/", NoFollow = true }.Repeat(1));
            _anchorTexts.AddRange(new AnchorText { Text = "Webseite erstellt mit www.site-builder.example/", NoFollow = true }.Repeat(1));
            // The destination pool totals 100 entries, so the weights read directly as
            // percentages: the first URL is drawn 70 times in 100 on average, the last once.
            _linkDestinations.AddRange(new LinkDestination {Url = "http://www.site-builder.example"}.Repeat(70));
            _linkDestinations.AddRange(new LinkDestination { Url = "http://www.site-builder.example/de/index.html" }.Repeat(20));
            _linkDestinations.AddRange(new LinkDestination { Url = "http://www.site-builder.example/de/website-erstellen.html" }.Repeat(7));
            _linkDestinations.AddRange(new LinkDestination { Url = "http://www.site-builder.example/de/homepage-baukasten.html" }.Repeat(2));
            _linkDestinations.AddRange(new LinkDestination { Url = "http://www.site-builder.example/de/homepage-software.html" }.Repeat(1));
        }

        sealed class LinkDestination
        {
            public string Url { get; set; }

            LinkDestination Clone()
            {
                return new LinkDestination { Url = Url };
            }

            /// <summary>
            /// Returns this instance followed by count - 1 clones; for example, Repeat(3) gives the
            /// original plus two copies. A count of 1, 0 or less returns just the original, so
            /// every call adds at least one entry.
            /// </summary>
            public IEnumerable<LinkDestination> Repeat(int count)
            {
                var ret = new List<LinkDestination> { this };
                for (int i = 1; i < count; i++)
                    ret.Add(Clone());
                return ret;
            }

        }

        sealed class AnchorText
        {
            public string Text { get; set; }
            public bool NoFollow { get; set; }

            AnchorText Clone()
            {
                return new AnchorText { Text = Text, NoFollow = NoFollow };
            }

            /// <summary>
            /// Same scheme as LinkDestination.Repeat. Clones copy both Text and NoFollow, so a
            /// repeated entry keeps its nofollow setting.
            /// </summary>
            public IEnumerable<AnchorText> Repeat(int count)
            {
                var ret = new List<AnchorText> { this };
                for (int i = 1; i < count; i++)
                    ret.Add(Clone());
                return ret;
            }
        }
    }
}
