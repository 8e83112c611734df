// Stands in for the maker's colour engine (not served): a colour as hue 0–360, saturation and lightness 0–100.
using System;
using System.Drawing;

namespace RalvenorColorEngine.Colors
{
    public class HslColor
    {
        public HslColor(int hue, int saturation, int light)
        {
            Hue = hue;
            Saturation = saturation;
            Light = light;
        }

        public int Hue { get; set; }
        public int Saturation { get; set; }
        public int Light { get; set; }

        public static HslColor FromColor(Color color)
        {
            double r = color.R / 255.0, g = color.G / 255.0, b = color.B / 255.0;
            double max = Math.Max(r, Math.Max(g, b)), min = Math.Min(r, Math.Min(g, b));
            var l = (max + min) / 2;
            var s = max == min ? 0 : (max - min) / (1 - Math.Abs(2 * l - 1));
            return new HslColor((int)Math.Round(ColorMath.Hue(r, g, b, max, min)), (int)Math.Round(s * 100), (int)Math.Round(l * 100));
        }

        public Color ToColor()
        {
            double s = Saturation / 100.0, l = Light / 100.0;
            var c = (1 - Math.Abs(2 * l - 1)) * s;
            return ColorMath.FromChroma(Hue, c, l - c / 2);
        }
    }
}
