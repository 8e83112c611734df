// Stand-in for DevExpress.XtraEditors.Drawing button painting: EditorButtonObjectInfoArgs, EditorButtonPainter and SkinEditorButtonPainter (plain button look).
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using DevExpress.Skins;
using DevExpress.Utils;
using DevExpress.Utils.Drawing;
using DevExpress.Utils.Paint;
using DevExpress.XtraEditors.Controls;

namespace DevExpress.XtraEditors.Drawing
{
    public class EditorButtonObjectInfoArgs : ObjectInfoArgs
    {
        public EditorButtonObjectInfoArgs(EditorButton button, AppearanceObject backStyle) { Button = button; BackAppearance = backStyle ?? new AppearanceObject(); }
        public EditorButtonObjectInfoArgs(GraphicsCache cache, EditorButton button, AppearanceObject backStyle) : this(button, backStyle) { Cache = cache; }

        public EditorButton Button { get; set; }
        public XPaint Paint => XPaint.Graphics;
        public AppearanceObject Appearance => BackAppearance;
        public bool Focused { get; set; }
        public bool DrawFocusRectangle { get; set; }
        public bool Transparent { get; set; }
        public string Caption => Button?.Caption;
        public Image Image => Button?.Image;
        public Rectangle ImageBounds { get; set; }
        public bool IsImageExists => Image != null;
        internal bool DrawDropDownArrow { get; set; }
        public Size ImageSize => Image?.Size ?? Size.Empty;
        public DefaultBoolean AllowGlyphSkinning { get; set; } = DefaultBoolean.Default;
        public bool GetAllowGlyphSkinning() => AllowGlyphSkinning == DefaultBoolean.True;
    }

    public class EditorButtonPainter : ObjectPainter
    {
        public EditorButtonPainter() { }

        public override void DrawObject(ObjectInfoArgs e)
        {
            var ee = (EditorButtonObjectInfoArgs)e;
            DrawButton(ee);
            var content = GetObjectClientRectangle(e);
            DrawContent(ee, content);
            if (ee.Focused && ee.DrawFocusRectangle) DrawFocusRect(ee, Rectangle.Inflate(content, -2, -2));
        }

        protected virtual void DrawButton(EditorButtonObjectInfoArgs e)
        {
            var state = (e.State & ObjectState.Disabled) != 0 ? PushButtonState.Disabled
                : (e.State & ObjectState.Pressed) != 0 ? PushButtonState.Pressed
                : (e.State & ObjectState.Hot) != 0 ? PushButtonState.Hot : PushButtonState.Normal;
            if (e.Bounds.Width > 0 && e.Bounds.Height > 0) ButtonRenderer.DrawButton(e.Cache.Graphics, e.Bounds, state);
        }

        protected virtual void DrawContent(EditorButtonObjectInfoArgs e, Rectangle content)
        {
            if (e.DrawDropDownArrow)
            {
                var size = CalcDropDownArrowSize(e);
                DrawDropDownArrow(e, new Rectangle(content.Right - size.Width - 2, content.Y + (content.Height - size.Height) / 2, size.Width, size.Height));
                content = new Rectangle(content.X, content.Y, content.Width - size.Width - 4, content.Height);
            }
            if (e.Button != null && e.Button.Kind != ButtonPredefines.Glyph) { DrawKindImage(e, content); return; }
            if (e.Image != null)
            {
                var img = new Rectangle(content.X + 2, content.Y + (content.Height - e.Image.Height) / 2, e.Image.Width, e.Image.Height);
                e.ImageBounds = img;
                DrawKindImage(e, img);
                content = new Rectangle(img.Right + 2, content.Y, content.Right - img.Right - 2, content.Height);
            }
            var caption = e.Caption;
            if (!string.IsNullOrEmpty(caption))
            {
                var format = e.Appearance.GetStringFormat();
                if (e.Appearance.TextOptions.HAlignment == HorzAlignment.Default) format.Alignment = StringAlignment.Center;
                e.Cache.DrawString(caption, e.Appearance.GetFont(), e.Cache.GetSolidBrush(GetForeColor(e)), content, format);
            }
        }

        protected virtual Color GetForeColor(EditorButtonObjectInfoArgs e)
            => (e.State & ObjectState.Disabled) != 0 && !e.Appearance.Options.UseForeColor ? SystemColors.GrayText : e.Appearance.GetForeColor();

        protected virtual void DrawKindImage(EditorButtonObjectInfoArgs e, Rectangle rect)
        {
            if (e.Button != null && e.Button.Kind == ButtonPredefines.Glyph)
            {
                if (e.Image != null) e.Cache.Graphics.DrawImage(e.Image, rect);
                return;
            }
            var g = e.Cache.Graphics;
            var c = new Point(rect.X + rect.Width / 2, rect.Y + rect.Height / 2);
            var brush = e.Cache.GetSolidBrush(GetForeColor(e));
            switch (e.Button?.Kind)
            {
                case ButtonPredefines.Ellipsis:
                    for (var i = -1; i <= 1; i++) g.FillRectangle(brush, c.X + i * 4 - 1, c.Y, 2, 2);
                    break;
                case ButtonPredefines.Close:
                case ButtonPredefines.Delete:
                case ButtonPredefines.Clear:
                    var pen = e.Cache.GetPen(GetForeColor(e));
                    g.DrawLine(pen, c.X - 3, c.Y - 3, c.X + 3, c.Y + 3);
                    g.DrawLine(pen, c.X - 3, c.Y + 3, c.X + 3, c.Y - 3);
                    break;
                default:
                    g.FillPolygon(brush, new[] { new Point(c.X - 4, c.Y - 2), new Point(c.X + 4, c.Y - 2), new Point(c.X, c.Y + 2) });
                    break;
            }
        }

        protected virtual Size CalcDropDownArrowSize(EditorButtonObjectInfoArgs e)
        {
            var glyph = GetDropDownArrowGlyph();
            var b = glyph?.GetImageBounds(0) ?? Rectangle.Empty;
            return b.IsEmpty ? new Size(8, 4) : b.Size;
        }

        protected virtual SkinImage GetDropDownArrowGlyph()
        {
            var glyph = CommonSkins.GetSkin(DropDownSkinProvider)[CommonSkins.SkinDropDownButton2].Glyph;
            return glyph.Image == null ? null : glyph;
        }

        protected virtual int CalcDropDownArrowGlyphIndex(ObjectState state) => 0;

        protected virtual void DrawDropDownArrow(EditorButtonObjectInfoArgs ee, Rectangle dropDownArrowRect)
        {
            var c = new Point(dropDownArrowRect.X + dropDownArrowRect.Width / 2, dropDownArrowRect.Y + dropDownArrowRect.Height / 2);
            ee.Cache.Graphics.FillPolygon(ee.Cache.GetSolidBrush(GetForeColor(ee)),
                new[] { new Point(c.X - 4, c.Y - 2), new Point(c.X + 4, c.Y - 2), new Point(c.X, c.Y + 2) });
        }

        protected virtual ISkinProvider DropDownSkinProvider => LookAndFeel.UserLookAndFeel.Default;

        protected virtual void DrawFocusRect(EditorButtonObjectInfoArgs e, Rectangle rect)
            => e.Paint.DrawFocusRectangle(e.Cache.Graphics, rect, e.Appearance.GetForeColor(), Color.Empty);

        public override Rectangle GetObjectClientRectangle(ObjectInfoArgs e) => Rectangle.Inflate(e.Bounds, -3, -3);
        public override Rectangle CalcBoundsByClientRectangle(ObjectInfoArgs e, Rectangle client) => Rectangle.Inflate(client, 3, 3);

        public override Rectangle CalcObjectMinBounds(ObjectInfoArgs e)
        {
            var ee = (EditorButtonObjectInfoArgs)e;
            var size = new Size(16, 16);
            if (!string.IsNullOrEmpty(ee.Caption) && e.Cache != null)
            {
                var t = Size.Ceiling(ee.Appearance.CalcTextSize(e.Cache, ee.Caption, 0));
                size = new Size(t.Width + 4, System.Math.Max(size.Height, t.Height));
            }
            if (ee.Image != null) size = new Size(size.Width + ee.Image.Width + 4, System.Math.Max(size.Height, ee.Image.Height));
            return CalcBoundsByClientRectangle(e, new Rectangle(Point.Empty, size));
        }
    }

    /// <summary>A button painter that takes its element from the skin; with an empty element it draws the plain button.</summary>
    public class SkinEditorButtonPainter : EditorButtonPainter
    {
        protected ObjectPainter fButtonPainter;

        public SkinEditorButtonPainter(ISkinProvider provider)
        {
            Provider = provider;
            fButtonPainter = CreatePainter();
        }

        public ISkinProvider Provider { get; }

        protected virtual ObjectPainter CreatePainter() => SkinElementPainter.Default;
        protected override ISkinProvider DropDownSkinProvider => Provider ?? base.DropDownSkinProvider;
        protected virtual int CalcImageIndexCore(ObjectState state)
            => (state & ObjectState.Disabled) != 0 ? 4 : (state & ObjectState.Pressed) != 0 ? 2 : (state & ObjectState.Hot) != 0 ? 1 : 0;

        protected virtual SkinElement GetSkinElement(EditorButtonObjectInfoArgs e, ButtonPredefines kind)
            => EditorsSkins.GetSkin(Provider)[kind == ButtonPredefines.Glyph ? "Button" : "EditorButton"];

        protected override void DrawButton(EditorButtonObjectInfoArgs e)
        {
            var element = GetSkinElement(e, e.Button?.Kind ?? ButtonPredefines.Glyph);
            if (element?.Image.Image == null || fButtonPainter == null) { base.DrawButton(e); return; }
            var info = new SkinElementInfo(element, e.Bounds) { Cache = e.Cache, State = e.State, ImageIndex = CalcImageIndexCore(e.State) };
            fButtonPainter.DrawObject(info);
        }
    }
}
