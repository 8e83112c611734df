/*
 * Picks the color to set against a given color from that color's HSL lightness. The first argument
 * is converted to HSL. Optional second, third and fourth arguments give the color for dark input
 * (default white), the color for light input (default black) and a threshold (default 0.50).
 */
using System;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts.Scripting.Tools;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts.Scripting.Functions
{
    internal class ContrastFunction : FunctionBase
    {
        /// <summary>
        /// Calculates the specified expression.
        /// </summary>
        /// <param name="arguments"></param>
        /// <returns></returns>
        public override object Calculate(params object[] arguments)
        {
            Guard.ExpectMinArguments(1, arguments.Length, this);
            Guard.ExpectMaxArguments(4, arguments.Length, this);

            Guard.ExpectColor(arguments[0], this);

            RgbColor darkColor = ColorTools.ToColor(arguments[0]);
            HslColor hslColor = HslColor.FromRgbColor(darkColor);

            // Every optional argument is checked before any is converted.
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

            RgbColor lightColor = arguments.Length > 1 ? ColorTools.ToColor(arguments[1]) : new RgbColor(255, 255, 255);
            RgbColor darkerColor = arguments.Length > 2 ? ColorTools.ToColor(arguments[2]) : new RgbColor(0, 0, 0);
            double threshold = 0.50;
            if (arguments.Length > 3) // threshold argument
            {
                threshold = NumberTools.ToNumber(arguments[3]).ToNumber();
            }

            // Lightness is rounded to two places, half away from zero, and compared strictly:
            // lightness 0.2 against the default 0.50 gives lightColor, and lightness equal to the
            // threshold gives darkerColor.
            if (Math.Round(hslColor.Lightness, 2, MidpointRounding.AwayFromZero) < threshold)
            {
                return lightColor;
            }

            return darkerColor;
        }
    }
}
