namespace NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts.Scripting.Functions {
    using Tools;

    internal class LightenFunction : HslColorFunctionBase {
        public override object Calculate(params object[] arguments) {
            Guard.ExpectNumArguments(2, arguments.Length, this);
            Guard.ExpectColor(arguments[0], this);
            Guard.ExpectNumber(arguments[1], this, UnitType.Percentage, UnitType.Pixel, UnitType.None);

            HslColor hslColor = HslColor.FromRgbColor(arguments[0].ToColor());
            // The amount goes through ToNumber unscaled, so its range must match what Lightness
            // expects.
            double amount = arguments[1].ToNumber().ToNumber();
            hslColor.Lightness += amount;
            return hslColor;
        }
    }
}
