/*
 * Reads or shifts the lightness of a color. One color argument returns its lightness via
 * GetLightness, while a color and a number return a new HSL color with that number added to
 * Lightness.
 */
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts.Scripting.Tools;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts.Scripting.Functions
{
    internal class LightnessFunction : HslColorFunctionBase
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

                hslValue = HslColor.FromRgbColor( ColorTools.ToColor(arguments[0]) );
                return hslValue.GetLightness();
            }
            // Any count other than 1 or 2 fails here.
            Guard.ExpectNumArguments(2, arguments.Length, this);

            Guard.ExpectColor(arguments[0], this);
            // Unlike the hue shift, degrees are not an accepted unit here, and the number is
            // converted without a forced unit.
            Guard.ExpectNumber(arguments[1], this, UnitType.Percentage, UnitType.Pixel,
                               UnitType.None);

            hslValue = HslColor.FromRgbColor(ColorTools.ToColor(arguments[0]));
            Number number = NumberTools.ToNumber(arguments[1]);
            double value = number.ToNumber();
            hslValue.Lightness += value;

            return hslValue;
        }
    }
}
