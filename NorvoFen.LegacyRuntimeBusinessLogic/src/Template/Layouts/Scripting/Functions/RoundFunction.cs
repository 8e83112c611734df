/*
 * Rounds one number given in pixels, percent or no unit to the nearest whole value, keeping its
 * unit type.
 */
using System;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts.Scripting.Tools;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts.Scripting.Functions
{
    /// <summary>
    /// The mathematical rounding function.
    /// </summary>
    internal class RoundFunction : FunctionBase
    {
        /// <summary>
        /// Calculates the specified expression.
        /// </summary>
        /// <param name="arguments"></param>
        /// <returns></returns>
        public override object Calculate(params object[] arguments)
        {
            Guard.ExpectNumArguments(1, arguments.Length, this);
            Guard.ExpectNumber(arguments[0], this, UnitType.Pixel, UnitType.None,
                               UnitType.Percentage);
            var number = NumberTools.ToNumber(arguments[0]);
            // Midpoints go away from zero rather than following the to-even default of Math.Round:
            // 2.5 becomes 3 and -2.5 becomes -3, where the default would give 2 and -2.
            return new Number(Math.Round(number.Value, MidpointRounding.AwayFromZero), number.Type);
        }
    }
}
