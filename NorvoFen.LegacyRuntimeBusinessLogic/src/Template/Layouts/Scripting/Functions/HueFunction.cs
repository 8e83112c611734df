/*
 * Reads or shifts the hue of a color. With one color argument it returns that color's hue in
 * degrees; with a color and a number it returns a new HSL color whose Hue is raised by the number.
 */
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts.Scripting.Tools;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts.Scripting.Functions
{
    internal class HueFunction : HslColorFunctionBase
    {
        /// <summary>
        /// Calculates the specified expression.
        /// </summary>
        /// <param name="arguments"></param>
        /// <returns></returns>
        public override object Calculate(params object[] arguments)
        {
            HslColor hslValue;

            if (arguments.Length == 1)
            {
                Guard.ExpectColor(arguments[0], this);

                hslValue = HslColor.FromRgbColor(ColorTools.ToColor(arguments[0]));
                return hslValue.GetHueInDegrees();
            }
            // Any count other than 1 or 2 fails here.
            Guard.ExpectNumArguments(2, arguments.Length, this);

            Guard.ExpectColor(arguments[0], this);
            Guard.ExpectNumber(arguments[1], this,
                               UnitType.Percentage, UnitType.Pixel, UnitType.Deg,
                               UnitType.None);

            hslValue = HslColor.FromRgbColor(ColorTools.ToColor(arguments[0]));
            // The shift is read with UnitType.Deg as its unit, and its plain value is added to
            // Hue.
            Number number = NumberTools.ToNumber(arguments[1], UnitType.Deg);
            double value = number.ToNumber();
            hslValue.Hue += value;

            return hslValue;
        }
    }
}
