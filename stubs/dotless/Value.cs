// Stands in for the dotless LESS compiler (not served): a number with its unit, a colour, or text, and the
// arithmetic of LESS operations on them.
using System;
using System.Globalization;

namespace dotless.Core
{
    internal sealed class Value
    {
        private Value()
        {
        }

        public bool IsNumber { get; private set; }
        public bool IsColor { get; private set; }
        public double Number { get; private set; }
        public string Unit { get; private set; } = string.Empty;
        public double R { get; private set; }
        public double G { get; private set; }
        public double B { get; private set; }
        public double A { get; private set; } = 1;
        public string Raw { get; private set; }

        /// <summary>Came from a variable (an operand that makes "/" a division outside parentheses).</summary>
        public bool FromVariable { get; set; }

        public static Value Num(double number, string unit) => new Value { IsNumber = true, Number = number, Unit = unit ?? string.Empty };

        public static Value Color(double r, double g, double b, double a) =>
            new Value { IsColor = true, R = clamp(r, 255), G = clamp(g, 255), B = clamp(b, 255), A = clamp(a, 1) };

        public static Value Text(string text) => new Value { Raw = text };

        public static Value FromHex(string hex)
        {
            hex = hex.TrimStart('#');
            if (hex.Length == 3) hex = new string(new[] { hex[0], hex[0], hex[1], hex[1], hex[2], hex[2] });
            var a = 1.0;
            if (hex.Length == 8)
            {
                a = int.Parse(hex.Substring(0, 2), NumberStyles.HexNumber) / 255.0;
                hex = hex.Substring(2);
            }

            return Color(int.Parse(hex.Substring(0, 2), NumberStyles.HexNumber), int.Parse(hex.Substring(2, 2), NumberStyles.HexNumber),
                int.Parse(hex.Substring(4, 2), NumberStyles.HexNumber), a);
        }

        /// <summary>A percentage or a plain number above 1 as a fraction: 10% and 10 give 0.1, 0.5 stays.</summary>
        public double Fraction => Unit == "%" || Number > 1 ? Number / 100 : Number;

        public string ToCss()
        {
            if (IsNumber) return format(Number) + Unit;
            if (!IsColor) return Raw;
            if (A < 1) return $"rgba({round(R)}, {round(G)}, {round(B)}, {format(A)})";
            return "#" + round(R).ToString("x2") + round(G).ToString("x2") + round(B).ToString("x2");
        }

        public override string ToString() => ToCss();

        public static Value Operate(Value a, char op, Value b)
        {
            if (a.IsNumber && b.IsNumber)
                return Num(calc(a.Number, op, b.Number), a.Unit.Length > 0 ? a.Unit : b.Unit);
            if (a.IsColor && b.IsColor)
                return Color(calc(a.R, op, b.R), calc(a.G, op, b.G), calc(a.B, op, b.B), a.A);
            if (a.IsColor && b.IsNumber)
                return Color(calc(a.R, op, b.Number), calc(a.G, op, b.Number), calc(a.B, op, b.Number), a.A);
            if (a.IsNumber && b.IsColor)
                return Color(calc(a.Number, op, b.R), calc(a.Number, op, b.G), calc(a.Number, op, b.B), b.A);
            return Text(a.ToCss() + " " + op + " " + b.ToCss());
        }

        private static double calc(double a, char op, double b)
        {
            switch (op)
            {
                case '+': return a + b;
                case '-': return a - b;
                case '*': return a * b;
                case '/':
                    if (b == 0) throw new InvalidOperationException("division by zero");
                    return a / b;
                default: throw new InvalidOperationException($"unknown operator {op}");
            }
        }

        #region HSL

        public void ToHsl(out double h, out double s, out double l)
        {
            double r = R / 255, g = G / 255, b = B / 255;
            double max = Math.Max(r, Math.Max(g, b)), min = Math.Min(r, Math.Min(g, b));
            l = (max + min) / 2;
            h = s = 0;
            if (max == min) return;
            var d = max - min;
            s = l > 0.5 ? d / (2 - max - min) : d / (max + min);
            if (max == r) h = (g - b) / d + (g < b ? 6 : 0);
            else if (max == g) h = (b - r) / d + 2;
            else h = (r - g) / d + 4;
            h *= 60;
        }

        public static Value FromHsl(double h, double s, double l, double a)
        {
            h = ((h % 360) + 360) % 360 / 360;
            s = clamp(s, 1);
            l = clamp(l, 1);
            var q = l < 0.5 ? l * (1 + s) : l + s - l * s;
            var p = 2 * l - q;
            return Color(hue(p, q, h + 1.0 / 3) * 255, hue(p, q, h) * 255, hue(p, q, h - 1.0 / 3) * 255, a);
        }

        private static double hue(double p, double q, double t)
        {
            if (t < 0) t += 1;
            if (t > 1) t -= 1;
            if (t < 1.0 / 6) return p + (q - p) * 6 * t;
            if (t < 0.5) return q;
            if (t < 2.0 / 3) return p + (q - p) * (2.0 / 3 - t) * 6;
            return p;
        }

        #endregion

        private static double clamp(double v, double max) => v < 0 ? 0 : v > max ? max : v;

        private static int round(double v) => (int)Math.Round(Math.Round(v, 6), MidpointRounding.AwayFromZero);

        internal static string format(double v) => Math.Round(v, 8).ToString("0.########", CultureInfo.InvariantCulture);
    }
}
