/*
 * Parses HTML hex color codes and "transparent" into RgbColor, and formats RgbColor back as hex,
 * rgba() or "transparent". FromHtml rejects bad input by returning null rather than throwing,
 * using isHex to check every digit before Convert.ToInt32.
 */
using System;
using System.Globalization;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts.Scripting.Tools
{
    /// <summary>
    /// Converts between HTML color notations and RGB colors.
    /// </summary>
    internal class ColorTranslator
    {
        public static RgbColor FromHtml(string htmlColor)
        {
            RgbColor color = null;
            if (string.IsNullOrEmpty(htmlColor))
            {
                return null;
            }
            // Only one leading '#' is removed.
            if (htmlColor[0] == '#')
            {
                htmlColor = htmlColor.Substring(1);
            }
            // Six digits are read as three hex pairs, so "#FF8800" gives 255, 136, 0.
            if (htmlColor.Length == 6)
            {
                string cc1 = htmlColor.Substring(0, 2);
                string cc2 = htmlColor.Substring(2, 2);
                string cc3 = htmlColor.Substring(4, 2);
                if (!isHex(cc1) || !isHex(cc2) || !isHex(cc3))
                {
                    return null;
                }
                color = new RgbColor(
                    Convert.ToInt32(cc1, 16),
                    Convert.ToInt32(cc2, 16),
                    Convert.ToInt32(cc3, 16));
            }
            else if (htmlColor.Length == 3)
            {
                // Three digits are each doubled, so "f80" reads as "ff8800" and gives 255, 136, 0.
                string c1 = Char.ToString(htmlColor[0]);
                string c2 = Char.ToString(htmlColor[1]);
                string c3 = Char.ToString(htmlColor[2]);
                string cc1 = c1 + c1;
                string cc2 = c2 + c2;
                string cc3 = c3 + c3;
                if (!isHex(cc1) || !isHex(cc2) || !isHex(cc3))
                {
                    return null;
                }
                color = new RgbColor(
                    Convert.ToInt32(cc1, 16),
                    Convert.ToInt32(cc2, 16),
                    Convert.ToInt32(cc3, 16));
            }
            else if (htmlColor == "transparent")
            {
                return RgbColor.Transparent;
            }
            // Any other length leaves color null.
            return color;
        }

        private static bool isHex(string cc)
        {
            // Only a pair of ASCII hex digits, upper or lower case, passes.
            if (string.IsNullOrEmpty(cc) || cc.Length != 2)
            {
                return false;
            }
            return isHex(cc[0]) && isHex(cc[1]);
        }

        private static bool isHex(char c)
        {
            return 
                ((c >= '0') && (c <= '9')) ||
                ((c >= 'a') && (c <= 'f')) ||
                ((c >= 'A') && (c <= 'F'));
        }

        public static string ToHtml(RgbColor c)
        {
            // A match with RgbColor.Transparent by == takes precedence over the alpha checks.
            if (c == RgbColor.Transparent)
            {
                return "transparent";
            }
            // Opaque colors become lowercase "#rrggbb" with channels rounded half away from zero,
            // so (255, 136, 0) gives "#ff8800".
            if (c.Alpha >= 1)
            {
                return
                    String.Format("#{0:x2}{1:x2}{2:x2}",
                    (int) Math.Round(c.R, MidpointRounding.AwayFromZero),
                    (int) Math.Round(c.G, MidpointRounding.AwayFromZero),
                    (int) Math.Round(c.B, MidpointRounding.AwayFromZero));
            }
            // Partial alpha gives rgba() with alpha rounded to two places and formatted with the
            // invariant culture, so the decimal separator is '.': alpha 0.456 gives "rgba(255,
            // 136, 0, 0.46)".
            if (c.Alpha > 0)
            {
                return String.Format(CultureInfo.InvariantCulture, "rgba({0}, {1}, {2}, {3})",
                    (int)Math.Round(c.R, MidpointRounding.AwayFromZero),
                    (int)Math.Round(c.G, MidpointRounding.AwayFromZero),
                    (int)Math.Round(c.B, MidpointRounding.AwayFromZero),
                    Math.Round(c.Alpha, 2, MidpointRounding.AwayFromZero));
            }
            // Alpha of zero or below formats as "transparent".
            return "transparent";
        }
    }
}
