/*
 * Turns a pixel or unitless number into a two-digit lowercase hexadecimal string, clamping it to 0
 * through 255 first, so 300 gives ff and -5 gives 00.
 */
using NorvoFen.RuntimeBusinessLogic.Template.Layouts.Scripting.Tools;

namespace NorvoFen.RuntimeBusinessLogic.Template.Layouts.Scripting.Functions
{
	/// <summary>
	/// Parameters:
	///   - number (PIXEL, PERCENTAGE, NONE)
	/// </summary>
	internal class HexFunction : FunctionBase
	{
		public override object Calculate(params object[] arguments)
		{
			Guard.ExpectNumArguments(1, arguments.Length, this);
			Guard.ExpectNumber(arguments[0], this, UnitType.Pixel, UnitType.None);

			Number number = NumberTools.ToNumber(arguments[0]);

			number = new Number(clamp(number.Value, 255, 0));

			// The cast truncates any fraction, so 15.9 gives 0f.
			return ((int)number.Value).ToString("x2");
		}

		static double clamp(double value, double max, double min)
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
