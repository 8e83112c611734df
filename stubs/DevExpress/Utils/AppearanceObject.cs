// Stand-in for DevExpress.Utils.AppearanceObject: colours, font and text options with plain text drawing.
using System;
using System.Drawing;
using DevExpress.Utils.Drawing;

namespace DevExpress.Utils
{
    public class AppearanceOptions
    {
        public bool UseFont { get; set; }
        public bool UseForeColor { get; set; }
        public bool UseBackColor { get; set; }
        public bool UseBorderColor { get; set; }
        public bool UseTextOptions { get; set; }
        public bool UseImage { get; set; }
    }

    public class TextOptions
    {
        public static TextOptions DefaultOptionsMultiLine { get; } = new TextOptions { WordWrap = WordWrap.Wrap };
        public HorzAlignment HAlignment { get; set; }
        public VertAlignment VAlignment { get; set; }
        public WordWrap WordWrap { get; set; }
        public Trimming Trimming { get; set; }
    }

    public class AppearanceObject : IDisposable, ICloneable
    {
        private Font _font;
        private Color _foreColor, _backColor, _borderColor;

        public AppearanceObject() { }
        public AppearanceObject(AppearanceObject source) { if (source != null) Assign(source); }

        public event EventHandler Changed;
        public AppearanceOptions Options { get; } = new AppearanceOptions();
        public TextOptions TextOptions { get; } = new TextOptions();
        public SizeF CalcTextSize(GraphicsCache cache, StringFormat format, string text, int width)
            => cache.Graphics.MeasureString(text ?? string.Empty, GetFont(), width <= 0 ? int.MaxValue : width, format);
        public Image Image { get; set; }

        public Font Font { get => _font ?? System.Windows.Forms.Control.DefaultFont; set { _font = value; Options.UseFont = value != null; OnChanged(); } }
        public Color ForeColor { get => _foreColor; set { _foreColor = value; Options.UseForeColor = !value.IsEmpty; OnChanged(); } }
        public Color BackColor { get => _backColor; set { _backColor = value; Options.UseBackColor = !value.IsEmpty; OnChanged(); } }
        public Color BackColor2 { get; set; }
        public Color BorderColor { get => _borderColor; set { _borderColor = value; Options.UseBorderColor = !value.IsEmpty; OnChanged(); } }

        protected virtual void OnChanged() => Changed?.Invoke(this, EventArgs.Empty);

        public virtual void Assign(AppearanceObject source)
        {
            _font = source._font; _foreColor = source._foreColor; _backColor = source._backColor; _borderColor = source._borderColor;
            BackColor2 = source.BackColor2; Image = source.Image;
            Options.UseFont = source.Options.UseFont; Options.UseForeColor = source.Options.UseForeColor;
            Options.UseBackColor = source.Options.UseBackColor; Options.UseBorderColor = source.Options.UseBorderColor;
            Options.UseTextOptions = source.Options.UseTextOptions;
            TextOptions.HAlignment = source.TextOptions.HAlignment; TextOptions.VAlignment = source.TextOptions.VAlignment;
            TextOptions.WordWrap = source.TextOptions.WordWrap; TextOptions.Trimming = source.TextOptions.Trimming;
        }

        public virtual object Clone() => new AppearanceObject(this);
        public void FillRectangle(GraphicsCache cache, Rectangle bounds) => cache.FillRectangle(BackColor.IsEmpty ? SystemColors.Window : BackColor, bounds);
        public Brush GetBackBrush(GraphicsCache cache) => cache.GetSolidBrush(BackColor.IsEmpty ? SystemColors.Window : BackColor);
        public virtual void Reset() { _font = null; _foreColor = _backColor = _borderColor = Color.Empty; }
        public Font GetFont() => Font;
        public Color GetForeColor() => ForeColor.IsEmpty ? SystemColors.ControlText : ForeColor;
        public Color GetBackColor() => BackColor;
        public Brush GetForeBrush(GraphicsCache cache) => cache.GetSolidBrush(GetForeColor());

        public StringFormat GetStringFormat() => GetStringFormat(TextOptions);
        public StringFormat GetStringFormat(TextOptions options)
        {
            var f = new StringFormat();
            f.Alignment = ToAlignment(options.HAlignment, StringAlignment.Near);
            f.LineAlignment = options.VAlignment == VertAlignment.Top ? StringAlignment.Near
                : options.VAlignment == VertAlignment.Bottom ? StringAlignment.Far : StringAlignment.Center;
            if (options.WordWrap == WordWrap.NoWrap) f.FormatFlags |= StringFormatFlags.NoWrap;
            if (options.Trimming == Trimming.EllipsisCharacter) f.Trimming = StringTrimming.EllipsisCharacter;
            else if (options.Trimming == Trimming.EllipsisWord) f.Trimming = StringTrimming.EllipsisWord;
            return f;
        }

        private static StringAlignment ToAlignment(HorzAlignment a, StringAlignment def)
            => a == HorzAlignment.Center ? StringAlignment.Center : a == HorzAlignment.Far ? StringAlignment.Far : a == HorzAlignment.Near ? StringAlignment.Near : def;

        public SizeF CalcTextSize(GraphicsCache cache, string text, int width) => CalcTextSize(cache.Graphics, text, width);
        public SizeF CalcTextSize(Graphics g, string text, int width)
            => g.MeasureString(text ?? string.Empty, GetFont(), width <= 0 ? int.MaxValue : width, GetStringFormat());
        public Size CalcDefaultTextSize(Graphics g) => Size.Ceiling(g.MeasureString("Wg", GetFont()));

        public void DrawString(GraphicsCache cache, string text, Rectangle bounds)
            => cache.Graphics.DrawString(text ?? string.Empty, GetFont(), GetForeBrush(cache), bounds, GetStringFormat());
        public void DrawString(GraphicsCache cache, string text, Rectangle bounds, StringFormat format)
            => cache.Graphics.DrawString(text ?? string.Empty, GetFont(), GetForeBrush(cache), bounds, format);
        public void DrawString(GraphicsCache cache, string text, Rectangle bounds, Brush brush)
            => cache.Graphics.DrawString(text ?? string.Empty, GetFont(), brush, bounds, GetStringFormat());
        public void DrawBackground(GraphicsCache cache, Rectangle bounds)
        {
            if (!BackColor.IsEmpty) cache.Graphics.FillRectangle(cache.GetSolidBrush(BackColor), bounds);
        }

        public void Dispose() { }
    }

    public class AppearanceDefault
    {
        public AppearanceDefault() { }
        public AppearanceDefault(Color foreColor, Color backColor) { ForeColor = foreColor; BackColor = backColor; }
        public AppearanceDefault(Color foreColor, Color backColor, HorzAlignment hAlignment) : this(foreColor, backColor) { HAlignment = hAlignment; }
        public AppearanceDefault(Color foreColor, Color backColor, Font font) : this(foreColor, backColor) { Font = font; }
        public Color ForeColor { get; set; }
        public Color BackColor { get; set; }
        public Color BorderColor { get; set; }
        public Font Font { get; set; }
        public HorzAlignment HAlignment { get; set; }
        public VertAlignment VAlignment { get; set; }
    }
}
