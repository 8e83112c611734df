/*
 * Returns unitless 1 when two pixel, percentage or unitless numbers differ by more than a small
 * tolerance, else 0. Units are ignored in the comparison.
 */
namespace NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts.Scripting.Functions
{
    using System;

    using NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts.Scripting.Tools;

    internal class CompareNeqFunction : FunctionBase
    {
        #region Methods

        public override object Calculate(params object[] arguments)
        {
            Guard.ExpectNumArguments(2, arguments.Length, this);

            Guard.ExpectNumber(arguments[0], this, UnitType.Pixel, UnitType.Percentage, UnitType.None);
            Guard.ExpectNumber(arguments[1], this, UnitType.Pixel, UnitType.Percentage, UnitType.None);

            Number op1 = NumberTools.ToNumber(arguments[0]);
            Number op2 = NumberTools.ToNumber(arguments[1]);

            // The test is strictly greater than 0.001, so 1.002 against 1 gives 1. A gap of
            // exactly 0.001 gives 0 here and also 0 from CompareEqFunction.
            return new Number(Math.Abs(op1.Value - op2.Value) > 0.001 ? 1 : 0, UnitType.None);
        }

        #endregion
    }
}
