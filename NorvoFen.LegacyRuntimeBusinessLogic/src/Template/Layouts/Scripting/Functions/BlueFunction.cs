/*
 * Reads or adjusts the blue channel of a color. With one color argument it returns the channel
 * value. With a color and a number it returns a new color whose blue is shifted by that number,
 * with red, green and alpha carried over.
 */
namespace NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts.Scripting.Functions
{
    using NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts.Scripting.Tools;

    internal class BlueFunction : ColorFunctionBase
    {
        #region Methods

        public override object Calculate(params object[] arguments)
        {
            if (arguments.Length == 1)
            {
                Guard.ExpectColor(arguments[0], this);
                RgbColor c = ColorTools.ToColor(arguments[0]);
                return c.B;
            }
            else
            {
                // Any argument count other than one lands here, so the count guard checks for
                // exactly two.
                Guard.ExpectNumArguments(2, arguments.Length, this);

                Guard.ExpectColor(arguments[0], this);
                Guard.ExpectNumber(arguments[1], this, UnitType.Percentage, UnitType.Pixel, UnitType.None);

                RgbColor c = ColorTools.ToColor(arguments[0]);
                Number offset = NumberTools.ToNumber(arguments[1]);

                double offsetInPercent = offset.ToNumber();

                // The number's raw value is added whatever its unit, so blue 100 with an offset of
                // 20% or 20px gives 120 either way.
                RgbColor res = new RgbColor(c.R, c.G, c.B + offsetInPercent, c.Alpha);
                return res;
            }
        }

        #endregion
    }
}
