/*
 * Turns one pixel or unitless number into a lowercase hexadecimal string. The value is first
 * clamped to 0–255, so the result has exactly two digits.
 */
namespace NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts.Scripting.Functions
{
    using NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts.Scripting.Tools;

    internal class HexFunction : FunctionBase
    {
        #region Methods

        public override object Calculate(params object[] arguments)
        {
            Guard.ExpectNumArguments(1, arguments.Length, this);
            Guard.ExpectNumber(arguments[0], this, UnitType.Pixel, UnitType.None);

            Number result = NumberTools.ToNumber(arguments[0]);
            result = new Number(clamp(result.Value, 255, 0));

            // The cast drops the fraction, so 10.7 gives "0a", 300 gives "ff" and -5 gives "00".
            string hex = ((int)result.Value).ToString("x2");
            return hex;
        }

        /// <summary>
        /// Takes max before min. A value below min is raised to min, and a value above max is
        /// lowered to max.
        /// </summary>
        private static double clamp(double value, double max, double min)
        {
            if (value < min)
            {
                value = min;
            }

            if (value > max)
            {
                value = max;
            }

            return value;
        }

        #endregion
    }
}
