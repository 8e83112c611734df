/*
 * Rounds one pixel, percentage or unitless number up to a whole value and keeps its unit, so 2.1px
 * becomes 3px and -2.1 becomes -2.
 */
using System;
using NorvoFen.RuntimeBusinessLogic.Layouts.Scripting.Tools;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Scripting.Functions
{
    internal class CeilFunction : FunctionBase
    {

        public override object Calculate(params object[] arguments)
        {
            Guard.ExpectNumArguments(1, arguments.Length, this);
            Guard.ExpectNumber(arguments[0], this, UnitType.Pixel, UnitType.Percentage, UnitType.None);

            Number number = arguments[0].ToNumber();
            return new Number(Math.Ceiling(number.Value), number.Type);
        }

    }
}
