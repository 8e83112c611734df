/*
 * Turns loosely typed script values into an RgbColor. TryParseColor accepts an existing RgbColor,
 * a System.Drawing Color, an HslColor or a string, and the other members wrap it. Strings are
 * tried in this order: a named color from RgbColor.Html4Colors, a six-digit hex code, the word
 * "transparent", and finally anything ColorTranslator.FromHtml can parse, such as three-digit
 * codes. ToHtmlColor goes the other way through this namespace's own ColorTranslator.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Scripting.Tools;

public static class ColorTools
{
    public static bool IsColor(object o)
    {
        return TryParseColor(out _, o);
    }

    public static bool TryParseColor([NotNullWhen(returnValue: true)] out RgbColor? rgbColor, object o)
    {
        if (o is null)
        {
            rgbColor = null;
            return false;
        }

        switch (o)
        {
            case RgbColor color:
                rgbColor = color;
                return true;

            case Color color:
                // The byte alpha 0–255 is scaled to 0–1, so A=128 gives about 0.502.
                rgbColor = new RgbColor(
                    color.R,
                    color.G,
                    color.B,
                    color.A / 255.0);
                return true;

            case HslColor hslColor:
                rgbColor = hslColor.ToRgbColor();
                return true;

            case string value:
                var str = value.Trim();
                if (str.Length <= 0)
                {
                    rgbColor = null;
                    return false;
                }

                if (RgbColor.Html4Colors.TryGetValue(str, out var col32))
                {
                    rgbColor = new RgbColor(col32);
                    return true;
                }

                // Strips every leading and trailing '#' and space, so "##FF8000" becomes "FF8000";
                // it is then re-prefixed with a single '#' and parsed to R=255, G=128, B=0, alpha
                // 1.
                str = str.Trim('#', ' ');

                if (str.Length == 6)
                {
                    try
                    {
                        str = "#" + str;
                        rgbColor = ColorTranslator.FromHtml(str);
                        // FromHtml returns null for non-hex digits such as "GG0000", which makes
                        // this return false.
                        return rgbColor is not null;
                    }
                    catch (Exception)
                    {
                        rgbColor = null;
                        return false;
                    }
                }

                if (str == "transparent")
                {
                    rgbColor = RgbColor.Transparent;
                    return true;
                }

                // Remaining strings, such as "abc" from "#abc", go to FromHtml, which expands
                // three digits or defers to its named-color helper.
                try
                {
                    rgbColor = ColorTranslator.FromHtml(str);
                    return rgbColor is not null;
                }
                catch (Exception)
                {
                    rgbColor = null;
                    return false;
                }

            default:
                rgbColor = null;
                return false;
        }
    }

    public static string ToHtmlColor(RgbColor rgbColor)
    {
        return rgbColor != null ? ColorTranslator.ToHtml(rgbColor) : string.Empty;
    }

    public static RgbColor? ToColor(this object o)
    {
        return TryParseColor(out var color, o) ? color : null;
    }
}
