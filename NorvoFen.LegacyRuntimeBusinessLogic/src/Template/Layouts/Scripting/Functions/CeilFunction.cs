/*
 * Rounds a pixel, percentage or unitless number up to the next whole value and keeps its unit, so
 * 2.1px becomes 3px and -1.5 becomes -1.
 */
namespace NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts.Scripting.Functions
{
    using System;

    using NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts.Scripting.Tools;

    internal class CeilFunction : FunctionBase
    {
        #region Methods

        public override object Calculate(params object[] arguments)
        {
            Guard.ExpectNumArguments(1, arguments.Length, this);
            Guard.ExpectNumber(arguments[0], this, UnitType.Pixel, UnitType.Percentage, UnitType.None);

            Number result = NumberTools.ToNumber(arguments[0]);
            return new Number(Math.Ceiling(result.Value), result.Type);
        }

        #endregion
    }
}
