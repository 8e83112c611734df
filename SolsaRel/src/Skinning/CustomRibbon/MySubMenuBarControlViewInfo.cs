/*
 * Submenu view info whose glyph width calculation returns the base result unchanged, so submenu
 * layout matches SubMenuBarControlViewInfo.
 */
using DevExpress.XtraBars;
using DevExpress.XtraBars.Controls;
using DevExpress.XtraBars.ViewInfo;

namespace SolsaRel.Skinning.CustomRibbon
{
    public class MySubMenuBarControlViewInfo : SubMenuBarControlViewInfo
    {
        public MySubMenuBarControlViewInfo(BarManager manager, BarDrawParameters parameters, CustomControl bar) : base(manager, parameters, bar)
        {
        }

        public override int CalcGlyphWidth(int glyphWidth)
        {
            int result = base.CalcGlyphWidth(glyphWidth);
            return result;
        }
    }
}
