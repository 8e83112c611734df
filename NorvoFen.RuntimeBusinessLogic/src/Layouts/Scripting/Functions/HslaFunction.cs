/*
 * Builds an HslColor from exactly four numbers: hue, saturation, lightness and alpha.
 */
using NorvoFen.RuntimeBusinessLogic.Layouts.Scripting.Tools;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Scripting.Functions
{
    internal class HslaFunction : FunctionBase
    {
        public override object Calculate(params object[] arguments)
        {
            Guard.ExpectNumArguments(4, arguments.Length, this);
            Guard.ExpectNumber(arguments[0], this);
            Guard.ExpectNumber(arguments[1], this);
            Guard.ExpectNumber(arguments[2], this);
            Guard.ExpectNumber(arguments[3], this);

            Number[] numbers = arguments.ToNumbers();

            // Hue is re-read with UnitType.Deg in place of its ToNumbers result. Saturation,
            // lightness and alpha keep the conversion ToNumbers gave them.
            numbers[0] = arguments[0].ToNumber(UnitType.Deg);

            Number hue = numbers[0];
            Number saturation = numbers[1];
            Number lightness = numbers[2];
            Number alpha = numbers[3];

            return new HslColor(hue, saturation, lightness, alpha);
        }

    }
}
