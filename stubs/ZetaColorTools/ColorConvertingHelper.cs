// Stands in for the maker's ZetaColorTools library (not served): HTML/CSS colour text to System.Drawing.Color and back.
using System;
using System.Drawing;
using System.Globalization;
using System.Text.RegularExpressions;

namespace ZetaColorTools
{
    public sealed class ColorConvertingHelper
    {
        public static ColorConvertingHelper Instance { get; } = new ColorConvertingHelper();

        private static readonly Regex functionRegex = new Regex(@"^(rgb|hsl)a?\(([^\)]*)\)$", RegexOptions.IgnoreCase);

        /// <summary>
        /// Reads "#rgb", "#rrggbb", "#aarrggbb" (also "0x…"), "rgb[a](…)", "hsl[a](…)" and colour names;
        /// anything else gives null.
        /// </summary>
        public Color? ConvertHtmlColorToColor(string htmlColor)
        {
            if (string.IsNullOrWhiteSpace(htmlColor)) return null;
            var text = htmlColor.Trim();

            if (text.StartsWith("#") || text.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
                return fromHex(text.Substring(text[0] == '#' ? 1 : 2));

            var match = functionRegex.Match(text);
            if (match.Success) return fromFunction(match.Groups[1].Value.ToLowerInvariant(), match.Groups[2].Value.Split(','));

            if (text.Equals("transparent", StringComparison.OrdinalIgnoreCase)) return Color.Transparent;
            var named = Color.FromName(text);
            return named.IsKnownColor ? named : null;
        }

        /// <summary>
        /// "#RRGGBB" for an opaque colour, "rgba(r, g, b, a)" for a translucent one, null for Color.Empty.
        /// </summary>
        public string ConvertColorToHtmlColor(Color color)
        {
            if (color.IsEmpty) return null;
            if (color.A == 255) return string.Format("#{0:X2}{1:X2}{2:X2}", color.R, color.G, color.B);
            return string.Format(CultureInfo.InvariantCulture, "rgba({0}, {1}, {2}, {3})", color.R, color.G, color.B,
                Math.Round(color.A / 255.0, 3));
        }

        private static Color? fromHex(string hex)
        {
            if (hex.Length == 3) hex = new string(new[] { hex[0], hex[0], hex[1], hex[1], hex[2], hex[2] });
            if (hex.Length != 6 && hex.Length != 8) return null;
            if (!uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var value)) return null;
            if (hex.Length == 6) value |= 0xFF000000;
            return Color.FromArgb(unchecked((int)value));
        }

        private static Color? fromFunction(string kind, string[] parts)
        {
            if (parts.Length < 3 || parts.Length > 4) return null;
            var values = new double[4];
            values[3] = 1;
            for (var i = 0; i < parts.Length; i++)
            {
                var part = parts[i].Trim();
                var percent = part.EndsWith("%");
                if (!double.TryParse(part.TrimEnd('%').Replace("deg", string.Empty), NumberStyles.Float, CultureInfo.InvariantCulture, out var v)) return null;
                if (percent) v = kind == "rgb" && i < 3 ? v * 255 / 100 : v / 100;
                values[i] = v;
            }

            int channel(double v) => (int)Math.Round(Math.Max(0, Math.Min(255, v)), MidpointRounding.AwayFromZero);
            var alpha = channel(values[3] * 255);
            if (kind == "rgb") return Color.FromArgb(alpha, channel(values[0]), channel(values[1]), channel(values[2]));

            // hsl: hue in degrees, saturation and lightness as fractions.
            var h = ((values[0] % 360) + 360) % 360 / 360;
            var s = Math.Max(0, Math.Min(1, values[1]));
            var l = Math.Max(0, Math.Min(1, values[2]));
            var q = l < 0.5 ? l * (1 + s) : l + s - l * s;
            var p = 2 * l - q;
            double hue(double t)
            {
                if (t < 0) t += 1;
                if (t > 1) t -= 1;
                if (t < 1.0 / 6) return p + (q - p) * 6 * t;
                if (t < 0.5) return q;
                if (t < 2.0 / 3) return p + (q - p) * (2.0 / 3 - t) * 6;
                return p;
            }
            return Color.FromArgb(alpha, channel(hue(h + 1.0 / 3) * 255), channel(hue(h) * 255), channel(hue(h - 1.0 / 3) * 255));
        }
    }
}
