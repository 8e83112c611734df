/*
 * Returns a new Number one greater than its single pixel or unitless argument and keeps that
 * argument's unit, so a Pixel value of 4 gives a Pixel value of 5.
 */
namespace NorvoFen.RuntimeBusinessLogic.Layouts.Scripting.Functions {
    using System;
    using Tools;

    internal class IncrementFunction : FunctionBase {
        public override object Calculate(params object[] arguments) {
            Guard.ExpectNumArguments(1, arguments.Length, this);
            Guard.ExpectNumber(arguments[0], this, UnitType.Pixel, UnitType.None);

            var number0 = arguments[0].ToNumber();
            return new Number(number0.Value + 1, number0.Type);
        }
    }
}
