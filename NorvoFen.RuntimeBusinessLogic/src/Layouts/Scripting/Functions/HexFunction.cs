/*
 * Turns one pixel or unitless number into a two-digit lowercase hex string after clamping it to
 * the range 0 to 255.
 */
using NorvoFen.RuntimeBusinessLogic.Layouts.Scripting.Tools;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Scripting.Functions
{
    internal class HexFunction : FunctionBase
    {

        public override object Calculate(params object[] arguments)
        {
            Guard.ExpectNumArguments(1, arguments.Length, this);
            Guard.ExpectNumber(arguments[0], this, UnitType.Pixel, UnitType.None);

            Number value = new Number(clamp(arguments[0].ToNumber().Value, 255, 0));
            // The cast truncates toward zero, so 15.9 becomes 15 and gives "0f". -3 clamps to 0
            // and gives "00", and 300 clamps to 255 and gives "ff".
            int hex = (int)value.Value;

            return hex.ToString("x2");
        }

        /// <summary>
        /// The parameter order is value, max, min, which is why the call passes 255 before 0.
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

    }
}
