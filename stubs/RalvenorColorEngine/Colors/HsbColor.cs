// Stand-in for the maker's colour engine (not served): a colour as hue (0-360), saturation and brightness (0-100).
using System;
using System.Drawing;

namespace RalvenorColorEngine.Colors
{
    public class HsbColor
    {
        public HsbColor(int hue, int saturation, int brightness)
        {
            Hue = hue;
            Saturation = saturation;
            Brightness = brightness;
        }

        public int Hue { get; set; }
        public int Saturation { get; set; }
        public int Brightness { get; set; }

        public static HsbColor FromColor(Color color)
        {
            double r = color.R / 255.0, g = color.G / 255.0, b = color.B / 255.0;
            double max = Math.Max(r, Math.Max(g, b)), min = Math.Min(r, Math.Min(g, b));
            var saturation = max == 0 ? 0 : (max - min) / max;
            return new HsbColor((int)Math.Round(HslColor.HueOf(r, g, b, max, min)), (int)Math.Round(saturation * 100), (int)Math.Round(max * 100));
        }

        public Color ToColor()
        {
            double s = Saturation / 100.0, v = Brightness / 100.0;
            var h = ((Hue % 360) + 360) % 360 / 60.0;
            var c = v * s;
            var x = c * (1 - Math.Abs(h % 2 - 1));
            return HslColor.FromChroma(h, c, x, v - c);
        }
    }
}
