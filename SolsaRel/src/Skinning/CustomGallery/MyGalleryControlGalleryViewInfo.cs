/*
 * Provides the view info the custom gallery creates outside design mode. It takes the owning
 * gallery and passes it to the base without adding any layout logic, so item sizes and positions
 * are computed entirely by the base class.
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

namespace SolsaRel.Skinning.CustomGallery
{
    public class MyGalleryControlGalleryViewInfo : GalleryControlGalleryViewInfo
    {
        public MyGalleryControlGalleryViewInfo(GalleryControlGallery gallery)
            : base(gallery)
        {
        }
    }
}
