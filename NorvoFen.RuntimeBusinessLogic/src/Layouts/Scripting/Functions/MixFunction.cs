/*
 * Blends two colours by an optional weight, 0.5 by default. Red, green and blue use a weight
 * adjusted for the alpha difference, while alpha itself uses the raw weight.
 */
namespace NorvoFen.RuntimeBusinessLogic.Layouts.Scripting.Functions {
    using System;
    using Tools;

    internal class MixFunction : FunctionBase {
        public override object Calculate(params object[] arguments) {
            Guard.ExpectMinArguments(2, arguments.Length, this);
            Guard.ExpectMaxArguments(3, arguments.Length, this);
            Guard.ExpectColor(arguments[0], this);
            Guard.ExpectColor(arguments[1], this);

            double weight = 0.5;
            if (arguments.Length == 3) {
                Guard.ExpectNumber(arguments[2], this, UnitType.Percentage, UnitType.Pixel, UnitType.None);
                weight = arguments[2].ToNumber(UnitType.Percentage).ToNumber();
            }

            var color1 = arguments[0].ToColor();
            var color2 = arguments[1].ToColor();

            // from https://github.com/less/less.js/blob/master/lib/less-node/functions/color.js#L96
            var weightScale = weight;
            var weight1 = weightScale * 2d - 1;
            var alphaDelta = color1.Alpha - color2.Alpha;
            // When weight1 times alphaDelta is about -1, the denominator 1 + weight1 * alphaDelta
            // is about zero, so weight1 is kept unchanged instead of dividing.
            var weight1Post = Math.Abs(weight1 * alphaDelta - -1) < 0.001 ? weight1 : (weight1 + alphaDelta) / (1 + weight1 * alphaDelta);
            var weight2 = (weight1Post + 1) / 2;
            var weight1Final = weight2;
            var w1 = weight1Final;
            var w2 = 1 - w1;

            // Example: weight 0.5 with alphas 1 and 0 gives weight1 0 and alphaDelta 1, so w1 is
            // 1. Red, green and blue then come wholly from color1, while alpha is 0.5.
            var r = color1.R * w1 + color2.R * w2;
            var g = color1.G * w1 + color2.G * w2;
            var b = color1.B * w1 + color2.B * w2;
            var a = color1.Alpha * weightScale + color2.Alpha * (1 - weightScale);

            return new RgbColor(r, g, b, a);
        }
    }
}
