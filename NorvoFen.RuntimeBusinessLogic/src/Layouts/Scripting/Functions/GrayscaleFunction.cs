/*
 * Turns a colour into an opaque grey. Each channel is set to the midpoint of the largest and
 * smallest RGB channel after an HSL round trip.
 */
using NorvoFen.RuntimeBusinessLogic.Layouts.Scripting.Tools;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Scripting.Functions
{
    internal class GrayscaleFunction : ColorFunctionBase
    {

        public override object Calculate(params object[] arguments)
        {
            Guard.ExpectNumArguments(1, arguments.Length, this);
            Guard.ExpectColor(arguments[0], this);

            HslColor hslColor = HslColor.FromRgbColor(arguments[0].ToColor());
            RgbColor rgbColor = hslColor.ToRgbColor();

            double maximum = ColorConverting.GetMaximumValue(rgbColor.Rgb);
            double minimum = ColorConverting.GetMinimumValue(rgbColor.Rgb);

            // For example, channels 200, 100 and 50 give (200 + 50) / 2 = 125 for R, G and B.
            // Alpha is set to 1 whatever the input's alpha was.
            double normalized = (maximum + minimum) / 2d;

            return new RgbColor(normalized, normalized, normalized, 1);
        }

    }
}
