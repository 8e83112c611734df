/*
 * Holds six images for the article tab's selection-filter frame and plus button, each in its own
 * static field. Each property reads its image from TabArticleResources on first access and keeps
 * it.
 */
using System.Drawing;

namespace SolsaRel.Specialized.TabArticle {
    internal static class TabArticleResourcesHolder {
        static Image _i1;
        static Image _i2;
        static Image _i3;
        static Image _i4;
        static Image _i5;
        static Image _i6;

        /// <summary>
        /// The null-coalescing assignment caches the first non-null image, so later calls return
        /// that same instance; a null resource would be read again on every call.
        /// </summary>
        public static Image RahmenSelektiert {
            get { return _i1 ?? (_i1 = TabArticleResources.tab_article_selection_filter_rahmen_selektiert); }
        }
        public static Image RahmenSelektiertHover {
            get { return _i2 ?? (_i2 = TabArticleResources.tab_article_selection_filter_rahmen_selektiert_hover); }
        }
        public static Image RahmenUnselektiert {
            get { return _i3 ?? (_i3 = TabArticleResources.tab_article_selection_filter_rahmen_unselektiert); }
        }
        public static Image RahmenUnselektiertHover {
            get { return _i4 ?? (_i4 = TabArticleResources.tab_article_selection_filter_rahmen_unselektiert_hover); }
        }
        public static Image PlusNormal {
            get { return _i5 ?? (_i5 = TabArticleResources.tab_article_plus); }
        }
        public static Image PlusHover {
            get { return _i6 ?? (_i6 = TabArticleResources.tab_article_plus_hover); }
        }
    }
}
