// Stands in for the dotless LESS compiler (not served): the LESS colour and number functions.
using System;
using System.Collections.Generic;
using System.Linq;

namespace dotless.Core
{
    internal static class Functions
    {
        /// <summary>The result of a known function, or null: the call is then written out as plain CSS.</summary>
        public static Value Call(string name, List<Value> args)
        {
            if (args.Any(a => a == null)) return null;
            Value arg(int i) => i < args.Count ? args[i] : null;
            double num(int i) => arg(i)?.IsNumber == true ? arg(i).Number : throw new ArgumentException($"{name}: argument {i + 1} is no number");
            Value color(int i) => arg(i)?.IsColor == true ? arg(i) : throw new ArgumentException($"{name}: argument {i + 1} is no colour");
            double channel(int i) => arg(i).Unit == "%" ? num(i) * 2.55 : num(i);

            switch (name)
            {
                case "rgb":
                    return args.Count == 3 ? Value.Color(channel(0), channel(1), channel(2), 1) : null;
                case "rgba":
                    if (args.Count == 2) return withAlpha(color(0), arg(1).Fraction);
                    return args.Count == 4 ? Value.Color(channel(0), channel(1), channel(2), arg(3).Fraction) : null;
                case "hsl":
                case "hsla":
                    return args.Count >= 3 ? Value.FromHsl(num(0), arg(1).Fraction, arg(2).Fraction, args.Count > 3 ? arg(3).Fraction : 1) : null;
                case "lighten":
                    return hsl(color(0), (h, s, l) => (h, s, l + arg(1).Fraction));
                case "darken":
                    return hsl(color(0), (h, s, l) => (h, s, l - arg(1).Fraction));
                case "saturate":
                    return hsl(color(0), (h, s, l) => (h, s + arg(1).Fraction, l));
                case "desaturate":
                    return hsl(color(0), (h, s, l) => (h, s - arg(1).Fraction, l));
                case "greyscale":
                    return hsl(color(0), (h, s, l) => (h, 0, l));
                case "spin":
                    return hsl(color(0), (h, s, l) => (h + num(1), s, l));
                case "fade":
                    return withAlpha(color(0), arg(1).Fraction);
                case "fadein":
                    return withAlpha(color(0), color(0).A + arg(1).Fraction);
                case "fadeout":
                    return withAlpha(color(0), color(0).A - arg(1).Fraction);
                case "mix":
                    {
                        var w = args.Count > 2 ? arg(2).Fraction : 0.5;
                        Value a = color(0), b = color(1);
                        return Value.Color(a.R * w + b.R * (1 - w), a.G * w + b.G * (1 - w), a.B * w + b.B * (1 - w), a.A * w + b.A * (1 - w));
                    }
                case "contrast":
                    {
                        var c = color(0);
                        var luma = (0.2126 * c.R + 0.7152 * c.G + 0.0722 * c.B) / 255;
                        var dark = args.Count > 1 ? color(1) : Value.Color(0, 0, 0, 1);
                        var light = args.Count > 2 ? color(2) : Value.Color(255, 255, 255, 1);
                        return luma < (args.Count > 3 ? arg(3).Fraction : 0.43) ? light : dark;
                    }
                case "red": return Value.Num(color(0).R, null);
                case "green": return Value.Num(color(0).G, null);
                case "blue": return Value.Num(color(0).B, null);
                case "alpha": return Value.Num(color(0).A, null);
                case "hue": { color(0).ToHsl(out var h, out _, out _); return Value.Num(Math.Round(h), null); }
                case "saturation": { color(0).ToHsl(out _, out var s, out _); return Value.Num(Math.Round(s * 100), "%"); }
                case "lightness": { color(0).ToHsl(out _, out _, out var l); return Value.Num(Math.Round(l * 100), "%"); }
                case "percentage": return Value.Num(num(0) * 100, "%");
                case "round":
                    return Value.Num(Math.Round(num(0), args.Count > 1 ? (int)num(1) : 0, MidpointRounding.AwayFromZero), arg(0).Unit);
                case "ceil": return Value.Num(Math.Ceiling(num(0)), arg(0).Unit);
                case "floor": return Value.Num(Math.Floor(num(0)), arg(0).Unit);
                case "unit": return Value.Num(num(0), args.Count > 1 ? arg(1).ToCss() : null);
                case "e":
                    {
                        var s = arg(0).ToCss();
                        return Value.Text(s.Length >= 2 && (s[0] == '"' || s[0] == '\'') ? s.Substring(1, s.Length - 2) : s);
                    }
                default:
                    return null;
            }
        }

        private static Value withAlpha(Value c, double alpha) => Value.Color(c.R, c.G, c.B, alpha);

        private static Value hsl(Value c, Func<double, double, double, (double h, double s, double l)> change)
        {
            c.ToHsl(out var h, out var s, out var l);
            var n = change(h, s, l);
            return Value.FromHsl(n.h, n.s, n.l, c.A);
        }
    }
}
