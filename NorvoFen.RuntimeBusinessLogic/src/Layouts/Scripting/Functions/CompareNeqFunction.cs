/*
 * Tests two pixel, percentage or unitless numbers for inequality, ignoring their units, and
 * returns a bool.
 */
using System;
using NorvoFen.RuntimeBusinessLogic.Layouts.Scripting.Tools;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Scripting.Functions
{
    internal class CompareNeqFunction : FunctionBase
    {

        public override object Calculate(params object[] arguments)
        {
            Guard.ExpectNumArguments(2, arguments.Length, this);
            Guard.ExpectNumber(arguments[0], this, UnitType.Pixel, UnitType.Percentage, UnitType.None);
            Guard.ExpectNumber(arguments[1], this, UnitType.Pixel, UnitType.Percentage, UnitType.None);

            Number valueA = arguments[0].ToNumber();
            Number valueB = arguments[1].ToNumber();

            // Values count as unequal only when more than 0.001 apart, so 1 and 1.0005 give false.
            // A difference of exactly 0.001 also gives false.
            return Math.Abs(valueA.Value - valueB.Value) > 0.001;
        }

    }
}
