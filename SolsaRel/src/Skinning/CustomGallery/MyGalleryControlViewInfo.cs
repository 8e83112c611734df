/*
 * Gives the custom gallery control its view info outside design mode. It derives from the general
 * style-control view info rather than a gallery-specific one and adds nothing, passing the owner
 * control straight to the base.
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

namespace SolsaRel.Skinning.CustomGallery
{
    public class MyGalleryControlViewInfo : BaseStyleControlViewInfo
    {
        public MyGalleryControlViewInfo(BaseStyleControl owner)
            : base(owner)
        {
        }
    }
}
