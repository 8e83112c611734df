/*
 * Returns a random whole number as a Number, using up to two arguments to choose the range and the
 * unit.
 */
namespace NorvoFen.RuntimeBusinessLogic.Layouts.Scripting.Functions {
    using System;
    using Tools;

    internal class RandomFunction : FunctionBase {
        public override object Calculate(params object[] arguments) {
            Guard.ExpectMaxArguments(2, arguments.Length, this);

            switch (arguments.Length) {
                case 0:
                    // The upper bound passed to Next is exclusive, so this yields 0 to 100
                    // inclusive as a Percentage.
                    return new Number(Random.Shared.Next(0, 101), UnitType.Percentage);

                case 1:
                    Guard.ExpectNumber(arguments[0], this, UnitType.Pixel, UnitType.None, UnitType.Deg, UnitType.Percentage);
                    var number0 = arguments[0].ToNumber();
                    var maxValue = (int)number0.Value;
                    // Yields 0 up to maxValue minus 1 in the argument's unit. The cast truncates
                    // fractions, and a negative maximum makes Next throw.
                    return new Number(Random.Shared.Next(maxValue), number0.Type);

                default:
                    Guard.ExpectNumber(arguments[0], this, UnitType.Pixel, UnitType.None, UnitType.Deg, UnitType.Percentage);
                    Guard.ExpectNumber(arguments[1], this, UnitType.Pixel, UnitType.None, UnitType.Deg, UnitType.Percentage);
                    var number = arguments[0].ToNumber();
                    var number1 = arguments[1].ToNumber();
                    var minValue = (int)number.Value;
                    var max = (int)number1.Value;

                    // The result carries the second argument's unit and stays below max. Next
                    // throws when minValue is greater than max.
                    return new Number(Random.Shared.Next(minValue, max), number1.Type);
            }
        }
    }
}
