/*
 * Serves as the control-level painter the custom gallery control creates outside design mode. It
 * has no overrides, so all control-level painting runs in the base object painter.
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

namespace SolsaRel.Skinning.CustomGallery
{
    public class MyGalleryControlObjectPainer : GalleryControlObjectPainer
    {
        public MyGalleryControlObjectPainer()
            : base()
        {
        }
    }
}
