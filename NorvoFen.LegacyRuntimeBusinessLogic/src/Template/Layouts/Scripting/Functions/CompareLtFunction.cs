/*
 * Returns unitless 1 when the first pixel, percentage or unitless argument is strictly less than
 * the second, else 0. Only raw values are compared, so 2px against 3% gives 1, while equal values
 * give 0.
 */
namespace NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts.Scripting.Functions
{
    using NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts.Scripting.Tools;

    internal class CompareLtFunction : FunctionBase
    {
        #region Methods

        public override object Calculate(params object[] arguments)
        {
            Guard.ExpectNumArguments(2, arguments.Length, this);

            Guard.ExpectNumber(arguments[0], this, UnitType.Pixel, UnitType.Percentage, UnitType.None);
            Guard.ExpectNumber(arguments[1], this, UnitType.Pixel, UnitType.Percentage, UnitType.None);

            Number op1 = NumberTools.ToNumber(arguments[0]);
            Number op2 = NumberTools.ToNumber(arguments[1]);

            return new Number(op1.Value < op2.Value ? 1 : 0, UnitType.None);
        }

        #endregion
    }
}
