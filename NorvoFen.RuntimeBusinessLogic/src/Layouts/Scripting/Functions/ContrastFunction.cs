/*
 * Picks one of two colours by how light a base colour is. If the base's HSL lightness, rounded to
 * two decimals, is below a threshold, the first choice is returned; otherwise the second. The
 * defaults are white, black and 0.50 for any optional argument left out.
 */
using System;
using NorvoFen.RuntimeBusinessLogic.Layouts.Scripting.Tools;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Scripting.Functions
{
    internal class ContrastFunction : FunctionBase
    {

        public override object Calculate(params object[] arguments)
        {
            // The arguments are: base colour, colour for dark bases, colour for light bases, then
            // the threshold.
            Guard.ExpectMinArguments(1, arguments.Length, this);
            Guard.ExpectMaxArguments(4, arguments.Length, this);
            Guard.ExpectColor(arguments[0], this);

            HslColor baseHsl = HslColor.FromRgbColor(arguments[0].ToColor());

            if (arguments.Length > 1)
            {
                Guard.ExpectColor(arguments[1], this);
            }

            if (arguments.Length > 2)
            {
                Guard.ExpectColor(arguments[2], this);
            }

            if (arguments.Length > 3)
            {
                Guard.ExpectNumber(arguments[3], this);
            }

            RgbColor r1 = arguments.Length > 1 ? arguments[1].ToColor() : new RgbColor(255d, 255, 255, 1);
            RgbColor r2 = arguments.Length > 2 ? arguments[2].ToColor() : new RgbColor(0d, 0, 0, 1);
            double l = arguments.Length > 3 ? arguments[3].ToNumber().ToNumber(1) : .50d;

            // For example, lightness 0.494 rounds to 0.49, which is below 0.50, so r1 (white by
            // default) is returned. Lightness 0.496 rounds to 0.50, which is not below, so r2 is
            // returned.
            if (Math.Round(baseHsl.Lightness, 2, MidpointRounding.AwayFromZero) < l)
            {
                return r1;
            }

            return r2;
        }

    }
}
