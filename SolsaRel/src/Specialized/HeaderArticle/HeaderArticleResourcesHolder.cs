/*
 * Hands out six images for the header article selection: a frame in selected and unselected
 * states, each with a hover variant, and a plus sign with a hover variant. Each image is read from
 * HeaderArticleResources on the first get and then kept in a static field, so every later call
 * returns that same object.
 */
using System.Drawing;

namespace SolsaRel.Specialized.HeaderArticle
{
    internal static class HeaderArticleResourcesHolder
    {
        /// <summary>
        /// Stays null until the matching property is first read. After that it holds one Image
        /// instance that all callers share, so a caller that disposes it breaks every other user.
        /// </summary>
        private static Image _i1;
        private static Image _i2;
        private static Image _i3;
        private static Image _i4;
        private static Image _i5;
        private static Image _i6;

        public static Image RahmenSelektiert
        {
            get { return _i1 ?? (_i1 = HeaderArticleResources.header_article_selection_filter_rahmen_selektiert); }
        }

        public static Image RahmenSelektiertHover
        {
            get { return _i2 ?? (_i2 = HeaderArticleResources.header_article_selection_filter_rahmen_selektiert_hover); }
        }

        public static Image RahmenUnselektiert
        {
            get { return _i3 ?? (_i3 = HeaderArticleResources.header_article_selection_filter_rahmen_unselektiert); }
        }

        public static Image RahmenUnselektiertHover
        {
            get { return _i4 ?? (_i4 = HeaderArticleResources.header_article_selection_filter_rahmen_unselektiert_hover); }
        }

        public static Image PlusNormal
        {
            get { return _i5 ?? (_i5 = HeaderArticleResources.header_article_selection_plus); }
        }

        public static Image PlusHover
        {
            get { return _i6 ?? (_i6 = HeaderArticleResources.header_article_selection_plus_hover); }
        }
    }
}
