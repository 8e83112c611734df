/*
 * Rounds a pixel, percentage or unitless number down to the whole value below it and keeps its
 * unit, so 2.9px becomes 2px and -1.5 becomes -2.
 */
namespace NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts.Scripting.Functions
{
    using System;

    using NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts.Scripting.Tools;

    internal class FloorFunction : FunctionBase
    {
        #region Methods

        public override object Calculate(params object[] arguments)
        {
            Guard.ExpectNumArguments(1, arguments.Length, this);
            Guard.ExpectNumber(arguments[0], this, UnitType.Pixel, UnitType.Percentage, UnitType.None);

            Number result = NumberTools.ToNumber(arguments[0]);
            return new Number(Math.Floor(result.Value), result.Type);
        }

        #endregion
    }
}
