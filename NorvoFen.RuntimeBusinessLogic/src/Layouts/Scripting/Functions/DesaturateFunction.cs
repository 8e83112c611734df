/*
 * With one argument it returns a colour's saturation as a number instead of changing it; with
 * exactly two it lowers the colour's saturation by the amount and returns the adjusted HslColor.
 */
namespace NorvoFen.RuntimeBusinessLogic.Layouts.Scripting.Functions;

using Tools;

internal class DesaturateFunction : HslColorFunctionBase
{
    public override object Calculate(params object[] arguments)
    {
        if (arguments.Length == 1)
        {
            Guard.ExpectColor(arguments[0], this);
            return HslColor.FromRgbColor(ColorTools.ToColor(arguments[0])).GetSaturation().ToNumber();
        }

        Guard.ExpectNumArguments(2, arguments.Length, this);

        Guard.ExpectColor(arguments[0], this);
        Guard.ExpectNumber(arguments[1], this, [UnitType.Percentage, UnitType.Pixel, UnitType.None]);

        var hc = HslColor.FromRgbColor(ColorTools.ToColor(arguments[0]));
        var amount = NumberTools.ToNumber(arguments[1]).ToNumber();
        // The amount is subtracted without clamping in this method; keeping the result in range is
        // left to the Saturation setter.
        hc.Saturation = hc.Saturation - amount;

        return hc;
    }
}
