/*
 * Defines a gallery control that sets its font from a shared dialog font on creation. Outside
 * design mode, three factory overrides swap in custom gallery, view info and painter classes. In
 * design mode each factory returns the base object, so the designer shows the stock control.
 */
using System.Windows.Forms;
using System.Drawing;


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

namespace SolsaRel.Skinning.CustomGallery
{
    public class MyGalleryControl : GalleryControl
    {
        /// <summary>
        /// The font is applied after base creation, so it replaces any appearance font assigned
        /// earlier.
        /// </summary>
        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            this.Appearance.Font = SkinHelper.DialogNormalControlFont;
        }

        /// <summary>
        /// The gallery is built from this control, which is why its constructor can require
        /// MyGalleryControl.
        /// </summary>
        protected override GalleryControlGallery CreateGallery()
        {
            if (DesignModeHelper.IsDesignMode)
            {
                return base.CreateGallery();
            }
            else
            {
                return new MyGalleryControlGallery(this);
            }
        }

        protected override BaseStyleControlViewInfo CreateViewInfo()
        {
            if (DesignModeHelper.IsDesignMode)
            {
                return base.CreateViewInfo();
            }
            else
            {
                return new MyGalleryControlViewInfo(this);
            }
        }

        protected override BaseControlPainter CreatePainter()
        {
            if (DesignModeHelper.IsDesignMode)
            {
                return base.CreatePainter();
            }
            else
            {
                return new MyGalleryControlObjectPainer();
            }
        }
    }
}
