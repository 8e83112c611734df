// Stand-in for DevExpress.Utils.Drawing check box painting: BaseCheckObjectInfoArgs, BaseCheckObjectPainter and SkinCheckObjectPainter.
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using DevExpress.Skins;

namespace DevExpress.Utils.Drawing
{
    public class BaseCheckObjectInfoArgs : ObjectInfoArgs
    {
        public BaseCheckObjectInfoArgs() { }
        public BaseCheckObjectInfoArgs(AppearanceObject appearance) { Appearance = appearance; }
        public AppearanceObject Appearance { get; set; } = new AppearanceObject();
        public CheckState CheckState { get; set; }
        public string Caption { get; set; }
        public Rectangle GlyphRect { get; set; }
        public Rectangle CaptionRect { get; set; }
        public int TextGlyphIndent { get; set; } = 3;
    }

    public class BaseCheckObjectPainter : ObjectPainter
    {
        protected const int GlyphSize = 13;

        public override void DrawObject(ObjectInfoArgs e)
        {
            var ee = (BaseCheckObjectInfoArgs)e;
            CalcLayout(ee);
            var state = ee.CheckState == CheckState.Checked ? CheckBoxState.CheckedNormal
                : ee.CheckState == CheckState.Indeterminate ? CheckBoxState.MixedNormal : CheckBoxState.UncheckedNormal;
            CheckBoxRenderer.DrawCheckBox(e.Cache.Graphics, ee.GlyphRect.Location, state);
            if (!string.IsNullOrEmpty(ee.Caption)) ee.Appearance.DrawString(e.Cache, ee.Caption, ee.CaptionRect);
        }

        private void CalcLayout(BaseCheckObjectInfoArgs ee)
        {
            var b = ee.Bounds;
            var glyph = new Rectangle(b.X, b.Y + (b.Height - GlyphSize) / 2, GlyphSize, GlyphSize);
            ee.GlyphRect = glyph;
            ee.CaptionRect = CalcCaptionRect(ee, b, new Rectangle(glyph.Right + ee.TextGlyphIndent, b.Y, b.Right - glyph.Right - ee.TextGlyphIndent, b.Height), glyph);
        }

        protected virtual Rectangle CalcCaptionRect(BaseCheckObjectInfoArgs ee, Rectangle bounds, Rectangle caption, Rectangle glyph) => caption;

        public override Rectangle CalcObjectMinBounds(ObjectInfoArgs e)
        {
            var ee = (BaseCheckObjectInfoArgs)e;
            var text = e.Cache != null && !string.IsNullOrEmpty(ee.Caption) ? Size.Ceiling(ee.Appearance.CalcTextSize(e.Cache, ee.Caption, 0)) : Size.Empty;
            return new Rectangle(0, 0, GlyphSize + 3 + text.Width, System.Math.Max(GlyphSize, text.Height));
        }
    }

    public class SkinCheckObjectPainter : BaseCheckObjectPainter
    {
        public SkinCheckObjectPainter(ISkinProvider provider) { Provider = provider; }
        public ISkinProvider Provider { get; }
    }
}
