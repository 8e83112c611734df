/*
 * Adds one to a pixel or unitless number and keeps its unit, so 4px becomes 5px. Percentages are
 * not among the units the guard allows.
 */
namespace NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts.Scripting.Functions
{
    using System;

    using NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts.Scripting.Tools;

    internal class IncrementFunction : FunctionBase
    {
        #region Methods

        public override object Calculate(params object[] arguments)
        {
            Guard.ExpectNumArguments(1, arguments.Length, this);
            Guard.ExpectNumber(arguments[0], this, UnitType.Pixel, UnitType.None);

            Number result = NumberTools.ToNumber(arguments[0]);

            return new Number(result.Value + 1, result.Type);
        }

        #endregion
    }
}
