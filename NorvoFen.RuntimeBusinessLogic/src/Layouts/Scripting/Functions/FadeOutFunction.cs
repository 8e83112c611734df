/*
 * With one argument, returns the colour's alpha as read through HSL. With two, returns the colour
 * with the converted amount subtracted from its alpha; for example, alpha 1 and an amount of 0.3
 * give 0.7.
 */
using NorvoFen.RuntimeBusinessLogic.Layouts.Scripting.Tools;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Scripting.Functions
{
    internal class FadeOutFunction : ColorFunctionBase
    {

        public override object Calculate(params object[] arguments)
        {
            if (arguments.Length == 1)
            {
                Guard.ExpectColor(arguments[0], this);

                return HslColor
                    .FromRgbColor(arguments[0].ToColor())
                    .Alpha;
            }

            Guard.ExpectNumArguments(2, arguments.Length, this);
            Guard.ExpectColor(arguments[0], this);
            Guard.ExpectNumber(arguments[1], this, UnitType.Percentage, UnitType.Pixel, UnitType.None);

            HslColor hslColor = HslColor.FromRgbColor(arguments[0].ToColor());
            double amount1 = arguments[1].ToNumber().ToNumber(1);

            RgbColor res = hslColor.ToRgbColor();

            // R, G and B come from the HSL round trip unchanged, and only Alpha differs from the
            // input.
            return new RgbColor(res.R, res.G, res.B, res.Alpha - amount1);
        }

    }
}
