using System.Drawing;
using System.Globalization;
using Alba.CsCss.Gfx;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Articles.Specialized.CssGradient.Parsing
{
    internal static class ParsedCssExtensions
    {
        #region Public Methods (2) 

        /// <summary>
        /// Keeps the alpha channel as it is.
        /// </summary>
        public static Color AsColor(this CssColor color)
        {
            return Color.FromArgb(color.A, color.R, color.G, color.B);
        }

        public static string ToCssRgba(this Color color)
        {
            // An alpha of 0 is written as fully transparent rgba() with alpha 0. Otherwise alpha
            // is scaled to 0–1, e.g. 128 gives about 0.502, and is written with a dot as the
            // decimal separator.
            if (color.A <= 0)
            {
                return string.Format("rgba({0}, {1}, {2}, 0)", color.R, color.G, color.B);
            }
            else
            {
                var alpha = (float)color.A / 255;
                return string.Format(CultureInfo.InvariantCulture, "rgba({0}, {1}, {2}, {3})", color.R, color.G, color.B, alpha);
            }
        }

        #endregion Public Methods 
    }
}
