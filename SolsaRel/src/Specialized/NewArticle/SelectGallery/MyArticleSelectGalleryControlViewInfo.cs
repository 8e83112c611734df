/*
 * View info created by the control outside design mode; it passes its owner to the base.
 */
using DevExpress.XtraBars.Ribbon;

namespace SolsaRel.Specialized.NewArticle.SelectGallery {
    public class MyArticleSelectGalleryControlViewInfo : GalleryControlViewInfo {
        public MyArticleSelectGalleryControlViewInfo(DevExpress.XtraEditors.BaseStyleControl owner) : base(owner) {
        }
    }
}
