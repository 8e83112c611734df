/*
 * The gallery object the article select control uses at run time. It is fixed to vertical
 * orientation and picks custom painter and view-info types outside design mode. It also draws each
 * item's image itself, tinted with the caption text color of the item's current state. The item
 * painter stores that state in ItemState just before the image is drawn, and the image handler
 * reads it back to choose the color.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils.Drawing;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraBars.Ribbon.Drawing;
using DevExpress.XtraBars.Ribbon.Gallery;
using DevExpress.XtraBars.Ribbon.ViewInfo;

namespace SolsaRel.Specialized.NewArticle.SelectGallery {
    public class MyArticleSelectGalleryControlGallery : GalleryControlGallery {
        public MyArticleSelectGalleryControlGallery(GalleryControl galleryControl) : base(galleryControl) {
            Orientation = Orientation.Vertical;
            CustomDrawItemImage += gallery_CustomDrawItemImage;
        }

        /// <summary>
        /// Picks the appearance for ItemState, builds color attributes from its ForeColor, draws
        /// the whole image scaled into the image content bounds, and sets Handled so the default
        /// image drawing is skipped.
        /// </summary>
        private void gallery_CustomDrawItemImage(object sender, GalleryItemCustomDrawEventArgs e) {
            var info = (GalleryItemViewInfo)e.ItemInfo;
            var appearance = MyArticleSelectGalleryControlGalleryItemPainter.GetAppearance(info.PaintAppearance.ItemCaptionAppearance, ItemState);
            var imageAttributes = ImageColorizer.GetColoredAttributes(appearance.ForeColor);

            e.Cache.Graphics.DrawImage(e.Item.Image, info.ImageContentBounds, 0, 0, e.Item.Image.Width, e.Item.Image.Height, GraphicsUnit.Pixel, imageAttributes);

            e.Handled = true;
        }

        [EditorBrowsable(EditorBrowsableState.Never), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public new Orientation Orientation {
            get { return Orientation.Vertical; }
            set { base.Orientation = Orientation.Vertical; }
        }

        internal ObjectState ItemState { get; set; }

        protected override DevExpress.XtraBars.Ribbon.Drawing.GalleryControlPainter CreatePainter() {
            return DesignModeHelper.IsDesignMode
                ? base.CreatePainter()
                : new MyArticleSelectGalleryControlGalleryPainter();
        }

        protected override BaseGalleryViewInfo CreateViewInfo() {
            return DesignModeHelper.IsDesignMode
                ? base.CreateViewInfo()
                : new MyArticleSelectGalleryControlGalleryViewInfo(this);
        }
    }
}
