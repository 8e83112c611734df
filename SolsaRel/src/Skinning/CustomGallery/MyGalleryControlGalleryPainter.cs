/*
 * Supplies the painter the custom gallery returns outside design mode. It overrides nothing and
 * has a parameterless constructor that only chains to the base, so all gallery drawing is done by
 * the base gallery painter.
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
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraBars.Ribbon.Gallery;
using DevExpress.XtraBars.Ribbon.ViewInfo;
using DevExpress.XtraBars.Ribbon.Drawing;

namespace SolsaRel.Skinning.CustomGallery
{
    public class MyGalleryControlGalleryPainter : GalleryControlGalleryPainter
    {
        public MyGalleryControlGalleryPainter()
            : base()
        {
        }
    }
}
