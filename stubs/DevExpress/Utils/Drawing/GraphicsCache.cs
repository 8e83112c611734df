// Stand-in for DevExpress.Utils.Drawing.GraphicsCache: a Graphics with cached brushes and pens.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.Utils.Drawing
{
    public class GraphicsCache : IDisposable
    {
        private readonly Dictionary<Color, SolidBrush> _brushes = new Dictionary<Color, SolidBrush>();
        private readonly Dictionary<Color, Pen> _pens = new Dictionary<Color, Pen>();

        public GraphicsCache(Graphics graphics) { Graphics = graphics; }
        public GraphicsCache(PaintEventArgs e) : this(e.Graphics) { PaintArgs = e; }

        public Graphics Graphics { get; set; }
        public PaintEventArgs PaintArgs { get; }
        public Paint.XPaint Paint => DevExpress.Utils.Paint.XPaint.Graphics;

        public Brush GetSolidBrush(Color color)
        {
            if (!_brushes.TryGetValue(color, out var b)) _brushes[color] = b = new SolidBrush(color);
            return b;
        }

        public Pen GetPen(Color color)
        {
            if (!_pens.TryGetValue(color, out var p)) _pens[color] = p = new Pen(color);
            return p;
        }

        public void FillRectangle(Brush brush, Rectangle rect) => Graphics.FillRectangle(brush, rect);
        public void FillRectangle(Color color, Rectangle rect) => Graphics.FillRectangle(GetSolidBrush(color), rect);
        public void DrawRectangle(Pen pen, Rectangle rect) => Graphics.DrawRectangle(pen, rect);
        public void DrawImage(Image image, Rectangle rect) { if (image != null) Graphics.DrawImage(image, rect); }
        public void DrawString(string text, Font font, Brush brush, Rectangle rect, StringFormat format)
            => Graphics.DrawString(text ?? string.Empty, font, brush, rect, format);
        public void DrawString(string text, Font font, Brush brush, RectangleF rect, StringFormat format)
            => Graphics.DrawString(text ?? string.Empty, font, brush, rect, format);
        public SizeF CalcTextSize(string text, Font font, StringFormat format, int maxWidth)
            => Graphics.MeasureString(text ?? string.Empty, font, maxWidth <= 0 ? int.MaxValue : maxWidth, format);

        public SizeF CalcTextSize(string text, Font font, StringFormat format, int maxWidth, int maxHeight, out bool isCropped)
        {
            var full = CalcTextSize(text, font, format, maxWidth);
            isCropped = full.Height > maxHeight;
            return isCropped ? new SizeF(full.Width, maxHeight) : full;
        }

        public void Dispose()
        {
            foreach (var b in _brushes.Values) b.Dispose();
            foreach (var p in _pens.Values) p.Dispose();
            _brushes.Clear(); _pens.Clear();
        }
    }
}
