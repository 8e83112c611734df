/*
 * Group type that AddArticles creates for each category; both constructors only forward to the
 * base group.
 */
using DevExpress.XtraBars.Ribbon;

namespace SolsaRel.Specialized.NewArticle.SelectGallery {
    internal class MyArticleSelectGalleryItemGroup : GalleryItemGroup {
        public MyArticleSelectGalleryItemGroup() {
        }
        public MyArticleSelectGalleryItemGroup(GalleryItemGroup sourceGroup)
            : base(sourceGroup)
        {}
    }
}
