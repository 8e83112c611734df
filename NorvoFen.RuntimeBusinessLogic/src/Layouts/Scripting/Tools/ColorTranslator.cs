/*
 * Parses HTML color strings into RgbColor and formats RgbColor back. FromHtml drops one leading
 * '#'. It handles three-digit and six-digit hex itself and returns null on bad digits. Every other
 * string except "transparent" goes to ZetaColorTools' ColorConvertingHelper.
 */
using System;
using System.Globalization;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Scripting.Tools;

internal static class ColorTranslator
{
    public static RgbColor? FromHtml(string htmlColor)
    {
        if (string.IsNullOrEmpty(htmlColor))
        {
            return null;
        }

        if (htmlColor[0] == '#')
        {
            htmlColor = htmlColor.Substring(1);
        }

        switch (htmlColor.Length)
        {
            case 3:
                // Each shorthand digit is doubled, so "f80" becomes "ff", "88", "00", i.e. R=255,
                // G=136, B=0, alpha 1.
                var rDigit = char.ToString(htmlColor[0]);
                var gDigit = char.ToString(htmlColor[1]);
                var bDigit = char.ToString(htmlColor[2]);
                var rHex = rDigit + rDigit;
                var gHex = gDigit + gDigit;
                var bHex = bDigit + bDigit;
                return !isHex(rHex) || !isHex(gHex) || !isHex(bHex)
                    ? null
                    : new RgbColor(Convert.ToInt32(rHex, 16), Convert.ToInt32(gHex, 16), Convert.ToInt32(bHex, 16), 1d);
            case 6:
                var cc1 = htmlColor.Substring(0, 2);
                var cc2 = htmlColor.Substring(2, 2);
                var cc3 = htmlColor.Substring(4, 2);
                return !isHex(cc1) || !isHex(cc2) || !isHex(cc3)
                    ? null
                    : new RgbColor(Convert.ToInt32(cc1, 16), Convert.ToInt32(cc2, 16), Convert.ToInt32(cc3, 16), 1d);
            default:
                if (htmlColor == "transparent")
                {
                    return RgbColor.Transparent;
                }

                System.Drawing.Color? color =
                    ZetaColorTools.ColorConvertingHelper.Instance.ConvertHtmlColorToColor(htmlColor);

                return !color.HasValue ? null : new RgbColor(color.Value.R, color.Value.G, color.Value.B, color.Value.A / (double)byte.MaxValue);
        }
    }

    /// <summary>
    /// Accepts exactly two characters, each 0–9, a–f or A–F; this check keeps Convert.ToInt32 from
    /// throwing on bad digits.
    /// </summary>
    private static bool isHex(string cc)
    {
        return !string.IsNullOrEmpty(cc) && cc.Length == 2 && isHex(cc[0]) && isHex(cc[1]);
    }

    private static bool isHex(char c)
    {
        return c is >= '0' and <= '9' or >= 'a' and <= 'f' or >= 'A' and <= 'F';
    }

    public static string ToHtml(RgbColor c)
    {
        if (c == RgbColor.Transparent)
        {
            return "transparent";
        }

        // Opaque colors become lowercase "#rrggbb" with each channel rounded half away from zero,
        // so R=127.5 gives 128, written "80".
        if (c.Alpha >= 1d)
        {
            return $"#{(int)Math.Round(c.R, MidpointRounding.AwayFromZero):x2}{(int)Math.Round(c.G, MidpointRounding.AwayFromZero):x2}{(int)Math.Round(c.B, MidpointRounding.AwayFromZero):x2}";
        }

        // Zero or negative alpha maps to "transparent". Otherwise the result is rgba() with
        // integer channels and alpha rounded to two places under the invariant culture. For
        // example, R=10.4, G=20.5, B=30 and alpha 0.456 give "rgba(10, 21, 30, 0.46)".
        return c.Alpha <= 0d
            ? "transparent"
            : string.Format(CultureInfo.InvariantCulture, "rgba({0}, {1}, {2}, {3})", (int)Math.Round(c.R, MidpointRounding.AwayFromZero), (int)Math.Round(c.G, MidpointRounding.AwayFromZero), (int)Math.Round(c.B, MidpointRounding.AwayFromZero), Math.Round(c.Alpha, 2, MidpointRounding.AwayFromZero));
    }
}
