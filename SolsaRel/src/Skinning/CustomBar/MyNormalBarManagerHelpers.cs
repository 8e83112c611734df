/*
 * Picks the view info for each control in a bar manager. A PopupContainerForm gets
 * MyNormalPopupContainerFormViewInfo, which has a one-pixel border. Every other control keeps the
 * view info built by MyBarManagerHelpers.
 */
using System.Windows.Forms;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Forms;
using DevExpress.XtraBars.ViewInfo;
using SolsaRel.Skinning.CustomRibbon;

namespace SolsaRel.Skinning.CustomBar
{
    public class MyNormalBarManagerHelpers : MyBarManagerHelpers
    {
        public MyNormalBarManagerHelpers(BarManager barManager) : base(barManager)
        {
        }

        public override CustomViewInfo CreateControlViewInfo(Control control)
        {
            CustomViewInfo vi = base.CreateControlViewInfo(control);
            if (control is PopupContainerForm)
            {
                // The base result is dropped here, and the new view info uses the paint style's
                // draw parameters.
                return new MyNormalPopupContainerFormViewInfo(Manager, PaintStyle.DrawParameters, (ControlForm)control);
            }
            return vi;
        }
    }
}
