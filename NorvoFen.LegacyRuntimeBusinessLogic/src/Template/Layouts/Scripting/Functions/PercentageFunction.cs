/*
 * Converts a pixel, percentage or unitless number to a percentage.
 */
namespace NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts.Scripting.Functions
{
    using NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts.Scripting.Tools;

    internal class PercentageFunction : FunctionBase
    {
        #region Methods

        public override object Calculate(params object[] arguments)
        {
            Guard.ExpectNumArguments(1, arguments.Length, this);
            Guard.ExpectNumber(arguments[0], this, UnitType.Pixel, UnitType.Percentage, UnitType.None);

            Number result = NumberTools.ToNumber(arguments[0]);

            switch (result.Type)
            {
                // Pixel and unitless values are treated as fractions and scaled by 100, so 0.25
                // becomes 25% and 2px becomes 200%. A percentage is returned unchanged.
                case UnitType.None:
                case UnitType.Pixel:
                    return new Number(result.Value * 100, UnitType.Percentage);
                case UnitType.Percentage:
                    return result;
            }

            return result;
        }

        #endregion
    }
}
