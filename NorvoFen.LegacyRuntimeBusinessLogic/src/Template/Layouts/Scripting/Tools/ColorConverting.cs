/*
 * Converts colors between RGB, with channels on 0–255, and HSL, with hue, saturation and lightness
 * on 0–1, passing alpha through unchanged. RgbToHsl takes the extreme channels from
 * GetMinimumValue and GetMaximumValue, and HslToRgb computes each channel with hue2RGB.
 */
using System;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts.Scripting.Tools
{
    internal static class ColorConverting
    {
        public static HslColor RgbToHsl(RgbColor rgb)
        {
            double r = rgb.R/255.00;
            double g = rgb.G/255.00;
            double b = rgb.B/255.00;

            double h;
            double l;
            double s;

            double min = GetMinimumValue(r, g, b);
            double max = GetMaximumValue(r, g, b);

            double delta = max - min;
            h = 0;
            s = 0;
            l = (max + min)/2.0;

            // A spread within 0.001 counts as gray and leaves hue and saturation at 0; for
            // whole-number channels the smallest real spread, 1/255 ≈ 0.0039, still counts as
            // colored.
            if (Math.Abs(delta - 0.0) > 0.001)
            {
                // it's not gray
                if (l < 0.5)
                {
                    s = delta/(max + min);
                }
                else
                {
                    s = delta/(2.0 - max - min);
                }

                double dr = (((max - r)/6.0) + (delta/2.0))/delta;
                double dg = (((max - g)/6.0) + (delta/2.0))/delta;
                double db = (((max - b)/6.0) + (delta/2.0))/delta;

                // On ties at the maximum, red wins over green and green over blue. Example: (255,
                // 0, 0) gives max 1, min 0, l 0.5, s 1 and dg = db ≈ 0.667, so h = db − dg = 0.
                if (Math.Abs(r - max) < 0.001)
                {
                    h = db - dg;
                }
                else if (Math.Abs(g - max) < 0.001)
                {
                    h = (1.0/3.0) + dr - db;
                }
                else if (Math.Abs(b - max) < 0.001)
                {
                    h = (2.0/3.0) + dg - dr;
                }

                // Each d-value lies between 0.5 and 2/3, so the raw hue is off by less than one
                // turn and a single wrap brings it into 0–1.
                if (h < 0.0)
                {
                    h += 1.0;
                }
                if (h > 1.0)
                {
                    h -= 1.0;
                }
            }

            return new HslColor(h, s, l, rgb.Alpha);
        }

        public static RgbColor HslToRgb(HslColor hsl)
        {
            double h = hsl.Hue;
            double s = hsl.Saturation;
            double l = hsl.Lightness;

            double r;
            double g;
            double b;

            // gray
            if (Math.Abs(s - 0.0) < Double.Epsilon)
            {
                // Exactly zero saturation is gray: all channels equal the lightness times 255,
                // rounded half away from zero, so l 0.5 gives 128.
                double value = Math.Round( l*255.0, MidpointRounding.AwayFromZero);

                return new RgbColor(value, value, value, hsl.Alpha);
            }


            double v2;
            if (l < 0.5)
            {
               v2  = (l*(1.0 + s));
            }
            else
            {
               v2 = (l + s) - (s * l);
            }

            double v1 = (2.0*l) - v2;

            // red
            r = 255.0 * hue2RGB(v1, v2, h + (1.0/3.0));
            // Green reads the curve at h, red a third of a turn ahead and blue a third behind.
            // Example: h 0, s 1, l 0.5 gives v2 1, v1 0 and (255, 0, 0); unlike the gray branch,
            // these channels are not rounded.
            g = 255.0 * hue2RGB(v1, v2, h);
            b = 255.0 * hue2RGB(v1, v2, h - (1.0/3.0));

            return new RgbColor(r, g, b, hsl.Alpha);
        }

        /// <summary>
        /// Piecewise-linear curve over one turn: it rises from v1 to v2 in the first sixth, holds
        /// v2 up to one half, falls back to v1 by two thirds, then holds v1. One step up or down
        /// keeps vH in 0–1 only for inputs from −1 to 2.
        /// </summary>
        private static double hue2RGB(double v1, double v2, double vH)
        {
            if (vH < 0)
            {
                vH++;
            }
            if (vH > 1)
            {
                vH--;
            }
            if ((6*vH) < 1)
            {
                return (v1 + (((v2 - v1)*6)*vH));
            }
            if ((2*vH) < 1)
            {
                return (v2);
            }
            if ((3*vH) < 2)
            {
                return (v1 + (
                                ( (v2 - v1) * ( (2.0/3.0) - vH) )
                                * 6));
            }
            return (v1);
        }

        internal static double GetMaximumValue(params double[] values)
        {
            double max = values[0];
            if (values.Length >= 2)
            {
                for (int i = 1; i < values.Length; i++)
                {
                    double val = values[i];
                    max = Math.Max(max, val);
                }
            }
            return max;
        }

        internal static double GetMinimumValue(params double[] values)
        {
            double min = values[0];
            if (values.Length >= 2)
            {
                for (int i = 1; i < values.Length; i++)
                {
                    double val = values[i];
                    min = Math.Min(min, val);
                }
            }
            return min;
        }
    }
}
