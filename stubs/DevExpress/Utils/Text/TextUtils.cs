// Stand-in for DevExpress.Utils.Text.TextUtils: measures text with GDI+.
using System;
using System.Drawing;

namespace DevExpress.Utils.Text
{
    public static class TextUtils
    {
        /// <summary>The size the text needs on one line in the font.</summary>
        public static Size GetStringSize(Graphics g, string text, Font font)
        {
            SizeF size = g.MeasureString(text ?? string.Empty, font);
            return new Size((int)Math.Ceiling(size.Width), (int)Math.Ceiling(size.Height));
        }

        /// <summary>The size the text needs in the font, wrapped at maxWidth and cut at maxHeight.</summary>
        public static Size GetStringSize(Graphics g, string text, Font font, StringFormat format, int maxWidth, int maxHeight)
        {
            SizeF size = g.MeasureString(text ?? string.Empty, font, new SizeF(maxWidth, maxHeight), format);
            return new Size((int)Math.Ceiling(size.Width), (int)Math.Ceiling(size.Height));
        }
    }
}
