/*
 * Rounds one pixel, percentage or unitless number down to a whole value and keeps its unit, so
 * 2.9px becomes 2px and -2.1 becomes -3.
 */
using System;
using NorvoFen.RuntimeBusinessLogic.Layouts.Scripting.Tools;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Scripting.Functions
{
    internal class FloorFunction : FunctionBase
    {

        public override object Calculate(params object[] arguments)
        {
            Guard.ExpectNumArguments(1, arguments.Length, this);
            Guard.ExpectNumber(arguments[0], this, UnitType.Pixel, UnitType.Percentage, UnitType.None);

            Number number = arguments[0].ToNumber();
            return new Number(Math.Floor(number.Value), number.Type);
        }

    }
}
