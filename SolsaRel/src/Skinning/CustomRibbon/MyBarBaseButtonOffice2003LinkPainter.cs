/*
 * Two bar-link painters whose shortcut text uses skin colors, one color for highlighted links and
 * another for the rest. Both override DrawLinkShortcut with the same body. It draws nothing when
 * the shortcut part is not shown, or when the caption rectangle reaches past the left edge of the
 * shortcut rectangle, so the caption is never overdrawn. Otherwise it draws the shortcut text with
 * the base class's shortcut string format.
 */
using System.Drawing;
using DevExpress.Utils.Drawing;
using DevExpress.XtraBars.Painters;
using DevExpress.XtraBars.Styles;
using DevExpress.XtraBars.ViewInfo;

namespace SolsaRel.Skinning.CustomRibbon
{
    public class MyBarBaseButtonOffice2003LinkPainter : BarBaseButtonOffice2003LinkPainter
    {
        public MyBarBaseButtonOffice2003LinkPainter(BarManagerPaintStyle paintStyle) : 
            base(paintStyle)
        {

        }

        protected override void DrawLinkShortcut(BarLinkPaintArgs e, BarLinkState state)
        {
            if (!e.LinkInfo.IsDrawPart(BarLinkParts.Shortcut))
                return;
            var clientRect = e.LinkInfo.Rects[BarLinkParts.Caption];
            // An overlap check: if the caption's right edge is past the shortcut's left edge, the
            // shortcut is skipped.
            if (clientRect.Right > e.LinkInfo.Rects[BarLinkParts.Shortcut].Left)
                return;
            Brush shortcutBrush = SkinHelper.GetUntranslatedBrush(state == BarLinkState.Highlighted ? SkinHelper.MainFormRibbonSubMenuHoverShortcutColor : SkinHelper.MainFormRibbonSubMenuNormalShortcutColor);
            PaintHelper.DrawString(e.Cache, e.LinkInfo.ShortCutDisplayText, e.LinkInfo.Font, shortcutBrush, e.LinkInfo.Rects[BarLinkParts.Shortcut], this.DrawParameters.ShortCutStringFormat);
        }
    }

    /// <summary>
    /// Applies the same shortcut coloring to button links built on BarButtonOffice2003LinkPainter.
    /// </summary>
    public class MyBarButtonLinkPainter : BarButtonOffice2003LinkPainter
    {
        public MyBarButtonLinkPainter(BarManagerPaintStyle paintStyle) : 
            base(paintStyle)
        {
        }

        protected override void DrawLinkShortcut(BarLinkPaintArgs e, BarLinkState state)
        {
            if (!e.LinkInfo.IsDrawPart(BarLinkParts.Shortcut))
                return;
            var clientRect = e.LinkInfo.Rects[BarLinkParts.Caption];
            if (clientRect.Right > e.LinkInfo.Rects[BarLinkParts.Shortcut].Left)
                return;
            Brush shortcutBrush = SkinHelper.GetUntranslatedBrush(state == BarLinkState.Highlighted ? SkinHelper.MainFormRibbonSubMenuHoverShortcutColor : SkinHelper.MainFormRibbonSubMenuNormalShortcutColor);
            PaintHelper.DrawString(e.Cache, e.LinkInfo.ShortCutDisplayText, e.LinkInfo.Font, shortcutBrush, e.LinkInfo.Rects[BarLinkParts.Shortcut], this.DrawParameters.ShortCutStringFormat);
        }
    }
}
