namespace NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts.Scripting.Functions {
    using Tools;

    internal class DarkenFunction : HslColorFunctionBase {
        public override object Calculate(params object[] arguments) {
            Guard.ExpectNumArguments(2, arguments.Length, this);
            Guard.ExpectColor(arguments[0], this);
            // Only percentages are accepted, because the value is divided by 100 below.
            Guard.ExpectNumber(arguments[1], this, UnitType.Percentage);

            HslColor hslColor = HslColor.FromRgbColor(arguments[0].ToColor());
            var amount = arguments[1].ToNumber();
            // 20% lowers lightness by 0.2 on a 0 to 1 scale.
            hslColor.Lightness -= amount.Value / 100;
            return hslColor;
        }
    }
}
