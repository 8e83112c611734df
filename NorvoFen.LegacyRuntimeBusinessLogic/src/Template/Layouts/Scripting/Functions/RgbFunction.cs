namespace NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts.Scripting.Functions {
    using Tools;

    internal class RgbFunction : RgbaFunction {
        public override object Calculate(params object[] arguments) {
            // Validates all three channels here so errors name this function.
            Guard.ExpectNumArguments(3, arguments.Length, this);
            Guard.ExpectNumber(arguments[0], this);
            Guard.ExpectNumber(arguments[1], this);
            Guard.ExpectNumber(arguments[2], this);

            // A fixed alpha of 1 makes rgb the opaque form of rgba.
            object[] newArguments = [
                arguments[0],
                arguments[1],
                arguments[2],
                new Number(1, UnitType.None)
            ];

            return base.Calculate(newArguments);
        }
    }
}
