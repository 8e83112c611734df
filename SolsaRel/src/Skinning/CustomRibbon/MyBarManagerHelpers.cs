/*
 * Sets fixed layout constants on every view info the base bar manager helpers create. It gives a
 * form border indent of 1 and fixed submenu glyph, caption, right-indent and arrow-width values.
 * Two of these values are negative.
 */
using System.Windows.Forms;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Utils;
using DevExpress.XtraBars.ViewInfo;

namespace SolsaRel.Skinning.CustomRibbon
{
    public class MyBarManagerHelpers : BarManagerHelpers
    {
        public MyBarManagerHelpers(BarManager manager) : base(manager)
        {
        }

        public override CustomViewInfo CreateControlViewInfo(Control control)
        {
            CustomViewInfo res = base.CreateControlViewInfo(control);
            res.DrawParameters.Constants.BarControlFormBorderIndent = 1;
            res.DrawParameters.Constants.SubMenuGlyphHorzIndent = 4;
            // The negative values are stored exactly as given; this code does not clamp them.
            res.DrawParameters.Constants.SubMenuGlyphCaptionIndent = -4;
            res.DrawParameters.Constants.SubMenuHorzRightIndent = 10;
            res.DrawParameters.Constants.SubMenuArrowWidth = -9;
            return res;
        }
    }
}
