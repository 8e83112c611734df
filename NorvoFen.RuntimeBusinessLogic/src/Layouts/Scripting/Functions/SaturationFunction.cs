/*
 * Reads or adjusts a colour's HSL saturation. One colour argument returns GetSaturation of its
 * HslColor, while a colour plus a percentage, pixel or unitless number adds that amount to
 * Saturation and returns the adjusted HslColor.
 */
namespace NorvoFen.RuntimeBusinessLogic.Layouts.Scripting.Functions {
    using Tools;

    internal class SaturationFunction : HslColorFunctionBase {
        public override object Calculate(params object[] arguments) {
            if (arguments.Length == 1) {
                Guard.ExpectColor(arguments[0], this);
                var hslColor = HslColor.FromRgbColor(arguments[0].ToColor());
                return hslColor.GetSaturation();
            }

            Guard.ExpectNumArguments(2, arguments.Length, this);
            Guard.ExpectColor(arguments[0], this);
            Guard.ExpectNumber(arguments[1], this, UnitType.Percentage, UnitType.Pixel, UnitType.None);

            HslColor hslColor1 = HslColor.FromRgbColor(arguments[0].ToColor());
            // The amount is added with no division by 100 in this method.
            double saturation = arguments[1].ToNumber().ToNumber();
            hslColor1.Saturation += saturation;
            return hslColor1;
        }
    }
}
