/*
 * Returns true when the first of two pixel, percentage or unitless numbers is less than or equal
 * to the second.
 */
using NorvoFen.RuntimeBusinessLogic.Layouts.Scripting.Tools;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Scripting.Functions
{
    internal class CompareLteFunction : FunctionBase
    {

        public override object Calculate(params object[] arguments)
        {
            Guard.ExpectNumArguments(2, arguments.Length, this);
            Guard.ExpectNumber(arguments[0], this, UnitType.Pixel, UnitType.Percentage, UnitType.None);
            Guard.ExpectNumber(arguments[1], this, UnitType.Pixel, UnitType.Percentage, UnitType.None);

            Number valueA = arguments[0].ToNumber();
            Number valueB = arguments[1].ToNumber();

            // The comparison uses raw values with no tolerance, so 2.0001 <= 2 is false and 2px <=
            // 2% is true.
            return valueA.Value <= valueB.Value;
        }

    }
}
