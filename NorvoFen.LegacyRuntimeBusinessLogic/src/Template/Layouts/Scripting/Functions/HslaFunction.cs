/*
 * Builds an HSL color from exactly four numbers, taken as hue, saturation, lightness and alpha in
 * that order.
 */
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts.Scripting.Tools;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts.Scripting.Functions
{
    internal class HslaFunction : FunctionBase
    {
        /// <summary>
        /// Calculates the specified expression.
        /// </summary>
        /// <param name="arguments"></param>
        /// <returns></returns>
        public override object Calculate(params object[] arguments)
        {
            Guard.ExpectNumArguments(4, arguments.Length, this);
            Guard.ExpectNumber(arguments[0], this);
            Guard.ExpectNumber(arguments[1], this);
            Guard.ExpectNumber(arguments[2], this);
            Guard.ExpectNumber(arguments[3], this);

            Number[] nums = NumberTools.ToNumbers(arguments);
            // The hue alone is read again with UnitType.Deg as its unit, replacing the plain
            // conversion ToNumbers gave it; saturation, lightness and alpha keep the plain
            // conversion.
            nums[0] = NumberTools.ToNumber(arguments[0], UnitType.Deg);

            Number hue = nums[0];
            Number saturation = nums[1];
            Number lightness = nums[2];
            Number alpha = nums[3];

            return new HslColor(hue, saturation, lightness, alpha);
        }
    }
}
