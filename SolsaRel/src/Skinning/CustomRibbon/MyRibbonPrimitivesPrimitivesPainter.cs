/*
 * Overrides how the ribbon and bar painter draws link glyphs, menu check marks and submenu
 * separators, using the paint style's current skin. Link images and check-mark glyphs are tinted
 * through ImageColorizer: links in an active state use the owner appearance's fore color, and idle
 * links use SkinHelper.IconNormalColor. Check marks without their own image are drawn from the
 * skin's popup-menu check element and routed back through the painter's DrawLinkImage. Separators
 * are drawn only for CustomSubMenuBarControlViewInfo sources, at a fixed height.
 */
using System.Drawing;
using System.Drawing.Imaging;
using DevExpress.Skins;
using DevExpress.Utils.Drawing;
using DevExpress.XtraBars.Painters;
using DevExpress.XtraBars.ViewInfo;
using DevExpress.Utils;
using DevExpress.XtraBars.Styles;
using DevExpress.XtraEditors.ViewInfo;
using DevExpress.XtraEditors.Drawing;
using System.Windows.Forms;

namespace SolsaRel.Skinning.CustomRibbon
{
    public class MyRibbonPrimitivesPrimitivesPainter : SkinPrimitivesPainter
    {
        public MyRibbonPrimitivesPrimitivesPainter(BarManagerPaintStyle paintStyle) : base(paintStyle) { }

        /// <summary>
        /// Read from PaintStyle on every access, so skin lookups always use the skin that is active
        /// when painting happens.
        /// </summary>
        private Skin Skin
        {
            get
            {
                return PaintStyle.Skin;
            }
        }

        /// <summary>
        /// Both DefaultBoolean.True and DefaultBoolean.Default take the tinting path; only an
        /// explicit False keeps the caller's ImageAttributes.
        /// </summary>
        public override void DrawLinkImage(BarLinkPaintArgs e, Rectangle r, ImageAttributes attr, Image image, BarLinkState state)
        {
            if (e.LinkInfo.Link.Item.AllowGlyphSkinning == DefaultBoolean.False)
            {
                base.DrawLinkImage(e, r, attr, image, state);
                return;
            }
            // The incoming attr is discarded here and replaced by a colorizer for the
            // state-dependent color.
            attr = ImageColorizer.GetColoredAttributes(intelligentGetGlyphColorForLinkImage(state, e.LinkInfo.OwnerAppearance.ForeColor));
            base.DrawLinkImage(e, r, attr, image, state);
        }

        /// <summary>
        /// Any one active flag selects the owner's fore color. For example, Highlighted|Checked
        /// gives fallbackToColor, while a plain idle link gets IconNormalColor.
        /// </summary>
        private static Color intelligentGetGlyphColorForLinkImage(BarLinkState state, Color fallbackToColor)
        {
            if (state.HasFlag(BarLinkState.Highlighted)
                || state.HasFlag(BarLinkState.Selected)
                || state.HasFlag(BarLinkState.Pressed)
                || state.HasFlag(BarLinkState.Checked))
            {
                return fallbackToColor;
            }
            else
            {
                return SkinHelper.IconNormalColor;
            }
        }

        /// <summary>
        /// Draws the skin's check mark when the link has no glyph of its own to show. Otherwise the
        /// link's normal glyph is drawn instead.
        /// </summary>
        public override void DrawLinkCheckInMenu(BarLinkPaintArgs e, BarLinkState state, Brush backBrush, BarLinkPainter painter)
        {
            // Grows the glyph rectangle by 1 pixel on each side, so a 16x16 glyph rect becomes
            // 18x18 at one pixel up and left.
            Rectangle itemRect = Rectangle.Inflate(e.LinkInfo.GlyphRect, 1, 1);
            SkinElementInfo info = new SkinElementInfo(Skin[BarSkins.SkinPopupMenuCheck], itemRect);
            // True when the glyph part is not being drawn or the link has no image. In that case
            // there is nothing else to mark the checked state.
            bool flag = !e.LinkInfo.IsDrawPart(BarLinkParts.Glyph) || !IsExistsLinkImage(e.LinkInfo);
            info.ImageIndex = (flag ? 0 : 1);
            if (flag)
            {
                ImageAttributes attr = ImageColorizer.GetColoredAttributes(intelligentGetGlyphColor(state, e.LinkInfo.OwnerAppearance.ForeColor));
                itemRect = e.LinkInfo.GlyphRect;
                // The check image keeps its own skin size, placed at the glyph rect's origin and
                // shifted by ImageOffset on both axes.
                Size i = info.Element.Glyph.GetImageBounds(0).Size;
                itemRect = new Rectangle(itemRect.Location, i);
                itemRect.Offset(DrawParameters.Constants.ImageOffset, DrawParameters.Constants.ImageOffset);
                painter.PPainter.DrawLinkImage(e, itemRect, attr, info.Element.Glyph.GetImages().Images[0], state);
                return;
            }
            painter.DrawLinkNormalGlyph(e, false);
        }

        /// <summary>
        /// Differs from intelligentGetGlyphColorForLinkImage only in ignoring Pressed, so a pressed
        /// but otherwise idle check mark keeps IconNormalColor.
        /// </summary>
        private static Color intelligentGetGlyphColor(BarLinkState state, Color fallbackToColor)
        {
            if (state.HasFlag(BarLinkState.Highlighted) || state.HasFlag(BarLinkState.Selected) || state.HasFlag(BarLinkState.Checked))
            {
                return fallbackToColor;
            }
            else
            {
                return SkinHelper.IconNormalColor;
            }
        }

        public override void DrawSubmenuSeparator(GraphicsInfoArgs e, Rectangle rect, BarLinkViewInfo li, object sourceInfo)
        {
            CustomSubMenuBarControlViewInfo viewInfo = sourceInfo as CustomSubMenuBarControlViewInfo;
            // Other view-info types get no separator at all, because the base implementation is
            // not called.
            if (viewInfo == null)
            {
                return;
            }
            Rectangle bounds = rect;
            // Keeps rect's position and width but forces the skin-constant height.
            bounds.Height = DrawParameters.Constants.SubMenuSepartorHeight;
            SkinElementInfo el = new SkinElementInfo(Skin[BarSkins.SkinPopupMenuSeparator], bounds);
            ObjectPainter.DrawObject(e.Cache, SkinElementPainter.Default, el);
        }
    }
}
