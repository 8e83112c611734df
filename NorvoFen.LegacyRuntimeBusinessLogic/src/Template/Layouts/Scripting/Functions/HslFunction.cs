/*
 * Builds an opaque HSL color from exactly three numbers by appending an alpha of 1 with no unit
 * and handing the four values to HslaFunction.Calculate, so hsl(h, s, l) gives the same result as
 * hsla(h, s, l, 1).
 */
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts.Scripting.Tools;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts.Scripting.Functions
{
    internal class HslFunction : HslaFunction
    {
        /// <summary>
        /// Calculates the specified expression.
        /// </summary>
        /// <param name="arguments"></param>
        /// <returns></returns>
        public override object Calculate(params object[] arguments)
        {
            Guard.ExpectNumArguments(3, arguments.Length, this);

            Guard.ExpectNumber(arguments[0], this);
            Guard.ExpectNumber(arguments[1], this);
            Guard.ExpectNumber(arguments[2], this);

            var args = new[] { arguments[0], arguments[1], arguments[2], new Number(1, UnitType.None) };
            return base.Calculate(args);
        }
    }
}
