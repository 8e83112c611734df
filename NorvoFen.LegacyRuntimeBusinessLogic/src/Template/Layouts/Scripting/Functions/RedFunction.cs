namespace NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts.Scripting.Functions {
    using Tools;

    internal class RedFunction : ColorFunctionBase {
        public override object Calculate(params object[] arguments) {
            if (arguments.Length == 1) {
                Guard.ExpectColor(arguments[0], this);

                // One argument returns the red channel alone.
                return arguments[0].ToColor().R;
            }

            Guard.ExpectNumArguments(2, arguments.Length, this);
            Guard.ExpectColor(arguments[0], this);
            Guard.ExpectNumber(arguments[1], this, UnitType.Percentage, UnitType.Pixel, UnitType.None);

            RgbColor rgbColor = arguments[0].ToColor();
            double amount = arguments[1].ToNumber().ToNumber();
            // Only red is shifted; the input's alpha is kept, and any clamping is left to
            // RgbColor.
            return new RgbColor(rgbColor.R + amount, rgbColor.G, rgbColor.B, rgbColor.Alpha);
        }
    }
}
