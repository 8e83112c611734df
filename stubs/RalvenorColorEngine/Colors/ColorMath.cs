// Stands in for the maker's colour engine (not served): the hue arithmetic that HSB and HSL share.
using System;
using System.Drawing;

namespace RalvenorColorEngine.Colors
{
    internal static class ColorMath
    {
        public static double Hue(double r, double g, double b, double max, double min)
        {
            var d = max - min;
            if (d == 0) return 0;
            double h;
            if (max == r) h = (g - b) / d % 6;
            else if (max == g) h = (b - r) / d + 2;
            else h = (r - g) / d + 4;
            h *= 60;
            return h < 0 ? h + 360 : h;
        }

        /// <summary>The colour of a hue with chroma c and the lowest channel m (both 0–1).</summary>
        public static Color FromChroma(double hue, double c, double m)
        {
            var h = ((hue % 360) + 360) % 360 / 60;
            var x = c * (1 - Math.Abs(h % 2 - 1));
            double r = 0, g = 0, b = 0;
            if (h < 1) { r = c; g = x; }
            else if (h < 2) { r = x; g = c; }
            else if (h < 3) { g = c; b = x; }
            else if (h < 4) { g = x; b = c; }
            else if (h < 5) { r = x; b = c; }
            else { r = c; b = x; }
            return Color.FromArgb(channel(r + m), channel(g + m), channel(b + m));
        }

        private static int channel(double v) => (int)Math.Round(Math.Max(0, Math.Min(1, v)) * 255, MidpointRounding.AwayFromZero);
    }
}
