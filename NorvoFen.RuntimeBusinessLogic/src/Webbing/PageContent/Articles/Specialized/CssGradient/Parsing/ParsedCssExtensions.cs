/*
 * Converts Alba colors to System.Drawing colors and writes a Color as CSS rgba() text.
 */
using System.Drawing;
using System.Globalization;
using Alba.CsCss.Gfx;
using Alba.CsCss.Style;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Specialized.CssGradient.Parsing
{
    internal static class ParsedCssExtensions
    {
        public static Color AsColor(this CssColor color)
        {
            return Color.FromArgb(color.A, color.R, color.G, color.B);
        }

        public static string ToCssRgba(this Color color)
        {
            if (color.A > 0)
            {
                // Alpha 0 to 255 is scaled to 0 to 1, so A=255 prints 1. Invariant culture keeps
                // '.' as the decimal separator.
                float alpha = color.A / 255.0f;

                return string.Format(CultureInfo.InvariantCulture, "rgba({0}, {1}, {2}, {3})", color.R, color.G, color.B, alpha);
            }
            else
            {
                // A fully transparent color gets a literal alpha of 0.
                return $"rgba({color.R}, {color.G}, {color.B}, 0)";
            }
        }
    }
}
