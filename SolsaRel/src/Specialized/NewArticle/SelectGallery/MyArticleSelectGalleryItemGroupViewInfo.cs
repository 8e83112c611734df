using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraBars.Ribbon.ViewInfo;

namespace SolsaRel.Specialized.NewArticle.SelectGallery {
    /// <summary>
    /// View info of one article group of the gallery; the group painter draws its caption.
    /// </summary>
    public class MyArticleSelectGalleryItemGroupViewInfo : GalleryItemGroupViewInfo {
        public MyArticleSelectGalleryItemGroupViewInfo(BaseGalleryViewInfo galleryInfo, GalleryItemGroup group)
            : base(galleryInfo, group) {
        }
    }
}
