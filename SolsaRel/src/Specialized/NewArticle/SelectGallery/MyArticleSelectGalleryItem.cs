/*
 * Item type that AddArticles adds; it adds nothing to GalleryItem.
 */
using DevExpress.XtraBars.Ribbon;

namespace SolsaRel.Specialized.NewArticle.SelectGallery {
    public class MyArticleSelectGalleryItem : GalleryItem {
    }
}
