/*
 * View info for popup container forms that fixes the border at one pixel on each side instead of
 * the size the base class would compute. The Painter override returns the base painter unchanged.
 */
using System.Drawing;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Forms;
using DevExpress.XtraBars.Painters;
using DevExpress.XtraBars.ViewInfo;

namespace SolsaRel.Skinning.CustomBar
{
    public class MyNormalPopupContainerFormViewInfo : PopupContainerFormViewInfo
    {
        public MyNormalPopupContainerFormViewInfo(BarManager manager, BarDrawParameters parameters, ControlForm controlForm) : base(manager, parameters, controlForm)
        {
        }

        public override CustomPainter Painter
        {
            get
            {
                return base.Painter;
            }
        }

        protected override Size CalcBorderSize()
        {
            return new Size(1, 1);
        }
    }
}
