/*
 * Reads or shifts the blue channel of a color: one argument returns that channel as is, and two
 * arguments return a new RgbColor with red and green copied and blue offset by a pixel, percentage
 * or unitless number.
 */
using NorvoFen.RuntimeBusinessLogic.Template.Layouts.Scripting.Tools;

namespace NorvoFen.RuntimeBusinessLogic.Template.Layouts.Scripting.Functions
{
	/// <summary>
	/// Parameters:
	///   - color (CALC)
	///   - optional: blueValue (PERCENTAGE, PIXEL, NONE)
	/// </summary>
	internal class BlueFunction : ColorFunctionBase
	{
		public override object Calculate(params object[] arguments)
		{
			if (arguments.Length == 1)
			{
				Guard.ExpectColor(arguments[0], this);

				var color = ColorTools.ToColor(arguments[0]);

				return color.B;
			}
			else
			{
				Guard.ExpectNumArguments(2, arguments.Length, this);
				Guard.ExpectColor(arguments[0], this);
				Guard.ExpectNumber(arguments[1], this, UnitType.Percentage, UnitType.Pixel, UnitType.None);

				var color = ColorTools.ToColor(arguments[0]);
				var number = NumberTools.ToNumber(arguments[1]);

				double blueValue = number.ToNumber();

				// The number is added, not substituted: blue 100 with argument 20 gives blue 120.
				var res = new RgbColor(color.R, color.G, color.B + blueValue);
				return res;
			}
		}
	}
}
