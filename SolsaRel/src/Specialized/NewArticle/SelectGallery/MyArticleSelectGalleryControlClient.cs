/*
 * Client type returned by the control's CreateClient; it adds no behavior to the DevExpress base
 * client.
 */
using DevExpress.XtraBars.Ribbon;

namespace SolsaRel.Specialized.NewArticle.SelectGallery {
    public class MyArticleSelectGalleryControlClient : GalleryControlClient {
        public MyArticleSelectGalleryControlClient() {
        }
        public MyArticleSelectGalleryControlClient(GalleryControl galleryControl)
            : base(galleryControl) {
        }
    }
}
