/*
 * Returns the input colour as an HslColor with 0.5 added to its hue, after converting it from RGB
 * to HSL.
 */
using NorvoFen.RuntimeBusinessLogic.Layouts.Scripting.Tools;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Scripting.Functions
{
    internal class ComplementFunction : HslColorFunctionBase
    {
        public override object Calculate(params object[] arguments)
        {
            Guard.ExpectNumArguments(1, arguments.Length, this);
            Guard.ExpectColor(arguments[0], this);

            HslColor hsl = HslColor.FromRgbColor(arguments[0].ToColor());
            hsl.Hue = hsl.Hue + 0.5;

            return hsl;
        }
    }
}
