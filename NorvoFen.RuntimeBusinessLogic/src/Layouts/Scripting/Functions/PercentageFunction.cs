/*
 * Converts one number to a percentage. A pixel or unitless value is multiplied by 100 and tagged
 * Percentage, so 0.25 gives 25, while any other type, such as Percentage, is returned unchanged.
 */
namespace NorvoFen.RuntimeBusinessLogic.Layouts.Scripting.Functions {
    using System;
    using Tools;

    internal class PercentageFunction : FunctionBase {
        public override object Calculate(params object[] arguments) {
            Guard.ExpectNumArguments(1, arguments.Length, this);
            Guard.ExpectNumber(arguments[0], this, UnitType.Pixel, UnitType.Percentage, UnitType.None);

            Number number0 = arguments[0].ToNumber();

            switch (number0.Type) {
                case UnitType.Pixel:
                case UnitType.None:
                    return new Number(number0.Value * 100, UnitType.Percentage);
                default:
                    return number0;
            }
        }
    }
}
