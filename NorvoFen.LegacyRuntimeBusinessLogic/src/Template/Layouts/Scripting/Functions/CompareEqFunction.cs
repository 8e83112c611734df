/*
 * Tests two pixel, percentage or unitless numbers for equality within a tolerance and returns 1 or
 * 0 as a unitless number. Units are not compared, so 50px equals 50%.
 */
namespace NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts.Scripting.Functions
{
    using System;

    using NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts.Scripting.Tools;

    internal class CompareEqFunction : FunctionBase
    {
        #region Methods

        public override object Calculate(params object[] arguments)
        {
            Guard.ExpectNumArguments(2, arguments.Length, this);

            Guard.ExpectNumber(arguments[0], this, UnitType.Pixel, UnitType.Percentage, UnitType.None);
            Guard.ExpectNumber(arguments[1], this, UnitType.Pixel, UnitType.Percentage, UnitType.None);

            Number op1 = NumberTools.ToNumber(arguments[0]);
            Number op2 = NumberTools.ToNumber(arguments[1]);

            // Differences under 0.001 count as equal, so 1.0004 against 1 gives 1 and 1.002
            // against 1 gives 0.
            return new Number(Math.Abs(op1.Value - op2.Value) < 0.001 ? 1 : 0, UnitType.None);
        }

        #endregion
    }
}
