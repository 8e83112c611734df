/*
 * Reads or shifts a colour's hue through HslColor. With one colour argument it returns
 * GetHueInDegrees of that colour. With a colour and a percentage, pixel, degree or unitless
 * number, the number goes through ToNumber(UnitType.Deg), is added to Hue, and the adjusted
 * HslColor is returned.
 */
namespace NorvoFen.RuntimeBusinessLogic.Layouts.Scripting.Functions {
    using Tools;

    internal class HueFunction : HslColorFunctionBase {
        public override object Calculate(params object[] arguments) {
            if (arguments.Length == 1) {
                Guard.ExpectColor(arguments[0], this);

                var hslColor1 = HslColor.FromRgbColor(arguments[0].ToColor());
                return hslColor1.GetHueInDegrees();
            }

            Guard.ExpectNumArguments(2, arguments.Length, this);
            Guard.ExpectColor(arguments[0], this);
            Guard.ExpectNumber(arguments[1], this, UnitType.Percentage, UnitType.Pixel, UnitType.Deg, UnitType.None);

            HslColor hslColor = HslColor.FromRgbColor(arguments[0].ToColor());
            double amount = arguments[1].ToNumber(UnitType.Deg).ToNumber();
            hslColor.Hue += amount;
            return hslColor;
        }
    }
}
