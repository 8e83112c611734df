namespace NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts.Scripting.Functions {
    using Tools;

    internal class RgbaFunction : FunctionBase {
        public override object Calculate(params object[] arguments) {
            // Two arguments keep the color's channels and replace only its alpha.
            if (arguments.Length == 2) {
                Guard.ExpectColor(arguments[0], this);
                Guard.ExpectNumber(arguments[1], this, UnitType.Percentage, UnitType.Pixel, UnitType.None);

                RgbColor rgbColor = arguments[0].ToColor();
                Number number = arguments[1].ToNumber();
                // ToNumber(1) is used for alpha, so the percentage is read on that scale.
                return new RgbColor(rgbColor.R, rgbColor.G, rgbColor.B, number.ToNumber(1));
            }

            // Otherwise four numbers give red, green, blue and alpha; their unit handling is left
            // to RgbColor.
            Guard.ExpectNumArguments(4, arguments.Length, this);
            Guard.ExpectNumber(arguments[0], this);
            Guard.ExpectNumber(arguments[1], this);
            Guard.ExpectNumber(arguments[2], this);
            Guard.ExpectNumber(arguments[3], this);
            Number[] numbers = arguments.ToNumbers();
            Number number0 = numbers[0];
            Number number1 = numbers[1];
            Number number2 = numbers[2];
            Number number3 = numbers[3];

            return new RgbColor(number0, number1, number2, number3);
        }
    }
}
