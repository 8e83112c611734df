/*
 * Recognizes and converts the color forms that scripts pass around. TryParseColor is the one
 * parser: it accepts RgbColor as is, converts System.Drawing.Color and HslColor, and parses
 * strings as named colors, hex codes or "transparent". IsColor and ToColor wrap it, and the
 * ToHtmlColor overloads format through ColorTranslator.
 */
using System;
using System.Drawing;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts.Scripting.Tools
{
    public static class ColorTools
    {
        public static bool IsColor(object o)
        {
            RgbColor color;
            return TryParseColor(out color, o);
        }

        public static bool TryParseColor(out RgbColor rgbColor, object o)
        {
            if (o == null)
            {
                rgbColor = null;
                return false;
            }

            RgbColor result1 = o as RgbColor;
            if (result1 != null)
            {
                rgbColor = result1;
                return true;
            }

            if (o is Color)
            {
                var systemColor = (Color) o;
                // System.Drawing alpha runs 0–255 and is scaled to the 0–1 alpha used by RgbColor,
                // so 128 becomes about 0.502.
                rgbColor =  new RgbColor(systemColor.R, systemColor.G, systemColor.B, systemColor.A / 255.0);
                return true;
            }

            HslColor result2 = o as HslColor;
            if (result2 != null)
            {
                rgbColor = result2.ToRgbColor();
                return true;
            }

            string s = o as string;
            if (s != null)
            {
                s = s.Trim();
                if (s.Length <= 0)
                {
                    rgbColor = null;
                    return false;
                }

                // look up a named color
                uint mUint;
                // Named colors are looked up on the trimmed text before any hex parsing.
                if (RgbColor.Html4Colors.TryGetValue(s, out mUint))
                {
                    rgbColor = new RgbColor(mUint);
                    return true;
                }

                // else reduce # or ' and whitespaces
                s = s.Trim(new[] {'#', ' '});

                // The preceding Trim removes '#' and spaces from both ends, so " #FF8800 " becomes
                // "FF8800". Six characters get one '#' put back and go to
                // ColorTranslator.FromHtml, which returns null for non-hex text, making the result
                // false.
                if (s.Length == 6)
                {
                    try
                    {
                        // we exspect an #-character as first char so we add one, know it is removed in the preceding call                        
                        s = '#' + s;
                        rgbColor = ColorTranslator.FromHtml(s);
                        return rgbColor != null;
                    }
                    catch
                    {
                        rgbColor = null;
                        return false;
                    }
                }

                if (s == "transparent")
                {
                    rgbColor = RgbColor.Transparent;
                    return true;
                }

                // else
                try
                {
                    // Remaining strings, such as three-digit codes like "f80", go to FromHtml
                    // unchanged; it yields null for unsupported lengths.
                    rgbColor = ColorTranslator.FromHtml(s);
                    return rgbColor != null;
                }
                catch
                {
                    rgbColor = null;
                    return false;
                }
            }

            rgbColor = null;
            return false;
        }

        public static string ToHtmlColor(HslColor color)
        {
            RgbColor color1 = color.ToRgbColor();
            return ToHtmlColor(color1);
        }

        public static string ToHtmlColor(RgbColor rgbColor)
        {
            // A null color gives an empty string and never reaches ColorTranslator.ToHtml.
            return rgbColor == null ? string.Empty : ColorTranslator.ToHtml(rgbColor);
        }

        /// <summary>
        /// Extension method on any object that returns null when TryParseColor fails; the functions
        /// here call Guard.ExpectColor before using it.
        /// </summary>
        public static RgbColor ToColor(this object o)
        {
            RgbColor color;
            if (!TryParseColor(out color, o))
            {
                return null;
            }
            return color;
        }
    }
}
