/*
 * Reads or adjusts a colour's HSL lightness. One colour argument returns GetLightness of its
 * HslColor, while a colour plus a percentage, pixel or unitless number adds that amount to
 * Lightness and returns the adjusted HslColor.
 */
namespace NorvoFen.RuntimeBusinessLogic.Layouts.Scripting.Functions {
    using Tools;

    internal class LightnessFunction : HslColorFunctionBase {
        public override object Calculate(params object[] arguments) {
            if (arguments.Length == 1) {
                Guard.ExpectColor(arguments[0], this);

                var hslColor = HslColor.FromRgbColor(arguments[0].ToColor());
                return hslColor.GetLightness();
            }

            Guard.ExpectNumArguments(2, arguments.Length, this);
            Guard.ExpectColor(arguments[0], this);
            Guard.ExpectNumber(arguments[1], this, UnitType.Percentage, UnitType.Pixel, UnitType.None);

            HslColor hslColorA = HslColor.FromRgbColor(arguments[0].ToColor());
            // This method adds the amount without scaling it, the same as LightenFunction.
            double lightness = arguments[1].ToNumber().ToNumber();
            hslColorA.Lightness += lightness;
            return hslColorA;
        }
    }
}
