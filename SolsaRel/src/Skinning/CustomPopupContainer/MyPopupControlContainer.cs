/*
 * A popup control container that sets the dialog normal font after base creation. It exposes its
 * bar sub-control through GetSubControl. Outside design mode, it paints through
 * MyControlSkinPainter using the ZetaPopupControlContainerGroupPanel skin element. Its
 * CreateViewInfo returns the base view info unchanged.
 */
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Accessibility;
using DevExpress.LookAndFeel;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Drawing;
using DevExpress.XtraEditors.ViewInfo;
using DevExpress.Skins;
using DevExpress.Utils.Drawing;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;

namespace SolsaRel.Skinning.CustomPopupContainer
{
    public class MyPopupControlContainer : PopupControlContainer
    {
        protected override void OnCreateControl()
        {
            base.OnCreateControl();

            this.Font = SkinHelper.DialogNormalControlFont;
        }

        /// <summary>
        /// Hides the base member of the same name and returns the protected SubControl to outside
        /// callers.
        /// </summary>
        public new DevExpress.XtraBars.Controls.PopupContainerBarControl GetSubControl()
        {
            return base.SubControl;
        }

        protected override GroupObjectInfoArgs CreateViewInfo()
        {
            var args = base.CreateViewInfo();
            return args;
        }

        protected override ObjectPainter CreatePainter()
        {
            if (DesignModeHelper.IsDesignMode)
                return base.CreatePainter();

            return new CustomPanel.PanelWithBorder.MyControlSkinPainter(this, LookAndFeel, "ZetaPopupControlContainerGroupPanel");
        }
    }
}
