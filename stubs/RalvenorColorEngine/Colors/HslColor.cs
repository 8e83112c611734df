// Stand-in for the maker's colour engine (not served): a colour as hue (0-360), saturation and lightness (0-100).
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
            var light = (max + min) / 2;
            var saturation = max == min ? 0 : (max - min) / (1 - Math.Abs(2 * light - 1));
            return new HslColor((int)Math.Round(HueOf(r, g, b, max, min)), (int)Math.Round(saturation * 100), (int)Math.Round(light * 100));
        }

        public Color ToColor()
        {
            double s = Saturation / 100.0, l = Light / 100.0;
            var h = ((Hue % 360) + 360) % 360 / 60.0;
            var c = (1 - Math.Abs(2 * l - 1)) * s;
            var x = c * (1 - Math.Abs(h % 2 - 1));
            return FromChroma(h, c, x, l - c / 2);
        }

        internal static double HueOf(double r, double g, double b, double max, double min)
        {
            var delta = max - min;
            if (delta == 0)
                return 0;
            double hue;
            if (max == r)
                hue = 60 * (((g - b) / delta) % 6);
            else if (max == g)
                hue = 60 * ((b - r) / delta + 2);
            else
                hue = 60 * ((r - g) / delta + 4);
            return hue < 0 ? hue + 360 : hue;
        }

        internal static Color FromChroma(double h, double c, double x, double m)
        {
            double r, g, b;
            if (h < 1) { r = c; g = x; b = 0; }
            else if (h < 2) { r = x; g = c; b = 0; }
            else if (h < 3) { r = 0; g = c; b = x; }
            else if (h < 4) { r = 0; g = x; b = c; }
            else if (h < 5) { r = x; g = 0; b = c; }
            else { r = c; g = 0; b = x; }
            return Color.FromArgb(toByte(r + m), toByte(g + m), toByte(b + m));
        }

        private static int toByte(double value)
        {
            return Math.Max(0, Math.Min(255, (int)Math.Round(value * 255)));
        }
    }
}
