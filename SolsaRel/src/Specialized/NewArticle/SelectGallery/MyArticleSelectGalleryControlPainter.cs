/*
 * Run-time control painter; it keeps the base painting unchanged.
 */
using DevExpress.XtraBars.Ribbon;

namespace SolsaRel.Specialized.NewArticle.SelectGallery {
    public class MyArticleSelectGalleryControlPainter : GalleryControlObjectPainer {
    }
}
