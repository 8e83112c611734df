/*
 * Holds the gallery inside the custom gallery control and picks its painter and view info by
 * design-mode state. Outside design mode, both factories return the project's gallery classes; in
 * design mode they fall back to the base.
 */
using System.Windows.Forms;


using DevExpress.Data.Filtering;

using DevExpress.Data.Access;

using Padding = System.Windows.Forms.Padding;

using ObjectState = DevExpress.Utils.Drawing.ObjectState;

using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Popup;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.ViewInfo;
using DevExpress.XtraEditors.Drawing;
using DevExpress.Utils.Drawing;
using DevExpress.Skins;
using System.Drawing.Imaging;
using DevExpress.XtraBars.Ribbon.ViewInfo;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraBars.Ribbon.Gallery;
using DevExpress.XtraBars.Ribbon.Drawing;

namespace SolsaRel.Skinning.CustomGallery
{
    public class MyGalleryControlGallery : GalleryControlGallery
    {
        public MyGalleryControlGallery(MyGalleryControl galleryControl)
            : base(galleryControl)
        {
        }

        /// <summary>
        /// Returns a fresh painter built with no arguments, holding no link to this gallery.
        /// </summary>
        protected override GalleryControlPainter CreatePainter()
        {
            if (DesignModeHelper.IsDesignMode)
            {
                return base.CreatePainter();
            }
            else
            {
                return new MyGalleryControlGalleryPainter();
            }
        }

        /// <summary>
        /// The view info receives this gallery, since its constructor accepts any
        /// GalleryControlGallery.
        /// </summary>
        protected override BaseGalleryViewInfo CreateViewInfo()
        {
            if (DesignModeHelper.IsDesignMode)
            {
                return base.CreateViewInfo();
            }
            else
            {
                return new MyGalleryControlGalleryViewInfo(this);
            }
        }
    }
}
