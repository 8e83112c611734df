/*
 * Reads or adjusts a colour's blue channel. With one argument it returns the colour's B value.
 * With two it returns a new RgbColor whose blue is raised by the given amount.
 */
using NorvoFen.RuntimeBusinessLogic.Layouts.Scripting.Tools;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Scripting.Functions
{
    internal class BlueFunction : ColorFunctionBase
    {

        public override object Calculate(params object[] arguments)
        {
            // The one-argument form is handled before the count check. Any count other than one or
            // two then goes to ExpectNumArguments(2, ...).
            if (arguments.Length == 1)
            {
                Guard.ExpectColor(arguments[0], this);

                return arguments[0]
                    .ToColor()
                    .B;
            }

            Guard.ExpectNumArguments(2, arguments.Length, this);
            Guard.ExpectColor(arguments[0], this);
            Guard.ExpectNumber(arguments[1], this, UnitType.Percentage, UnitType.Pixel, UnitType.None);

            RgbColor color = arguments[0].ToColor();
            double amount = arguments[1].ToNumber().ToNumber(1);

            // Alpha is carried over from the input colour.
            return new RgbColor(color.R, color.G, color.B + amount, color.Alpha);
        }

    }
}
