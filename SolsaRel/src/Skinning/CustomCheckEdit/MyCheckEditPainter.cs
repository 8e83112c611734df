/*
 * Skin check painter that moves the caption up by one pixel. It takes the base caption rectangle
 * and adds CaptionAddY to its Y.
 */
using System.Drawing;
using DevExpress.Skins;
using DevExpress.Utils.Drawing;
using DevExpress.Utils.Paint;

namespace SolsaRel.Skinning.CustomCheckEdit
{
    public class MyCheckEditPainter : SkinCheckObjectPainter
    {
        public const int CaptionAddY = -1;

        public MyCheckEditPainter(ISkinProvider provider) : base(provider)
        {
        }

        protected override Rectangle CalcCaptionRect(BaseCheckObjectInfoArgs ee, Rectangle bounds, Rectangle caption, Rectangle glyph)
        {
            var result = base.CalcCaptionRect(ee, bounds, caption, glyph);
            // For example, a base caption at Y 5 ends at Y 4; the other coordinates and the size
            // are unchanged.
            result.Y += CaptionAddY;
            return result;
        }
    }
}
