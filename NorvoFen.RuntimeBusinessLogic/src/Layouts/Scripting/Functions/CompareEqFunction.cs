/*
 * Tests two pixel, percentage or unitless numbers for equality and returns a bool.
 */
using System;
using NorvoFen.RuntimeBusinessLogic.Layouts.Scripting.Tools;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Scripting.Functions
{
    internal class CompareEqFunction : FunctionBase
    {

        public override object Calculate(params object[] arguments)
        {
            Guard.ExpectNumArguments(2, arguments.Length, this);
            Guard.ExpectNumber(arguments[0], this, UnitType.Pixel, UnitType.Percentage, UnitType.None);
            Guard.ExpectNumber(arguments[1], this, UnitType.Pixel, UnitType.Percentage, UnitType.None);

            Number valueA = arguments[0].ToNumber();
            Number valueB = arguments[1].ToNumber();

            // Equality means the raw values are less than 0.001 apart, and units are ignored. So
            // 5px equals 5%, and 1.0004 equals 1.
            return Math.Abs(valueA.Value - valueB.Value) < 0.001;
        }

    }
}
