/*
 * Rounds one pixel, unitless or percentage number to a whole value and keeps its unit. Midpoints
 * round away from zero, so 2.5 gives 3 and -2.5 gives -3.
 */
namespace NorvoFen.RuntimeBusinessLogic.Layouts.Scripting.Functions {
    using System;
    using Tools;

    internal class RoundFunction : FunctionBase {
        public override object Calculate(params object[] arguments) {
            Guard.ExpectNumArguments(1, arguments.Length, this);
            Guard.ExpectNumber(arguments[0], this, UnitType.Pixel, UnitType.None, UnitType.Percentage);

            Number number = arguments[0].ToNumber();
            return new Number(Math.Round(number.Value, MidpointRounding.AwayFromZero), number.Type);
        }
    }
}
