/*
 * Script functions that read or change a color's alpha. Each checks that its first argument is a
 * color; with one argument it returns the alpha, read through an HslColor conversion, as the
 * result instead of a color. With two arguments the second must be a percentage, pixel or unitless
 * number, and an RgbColor with the same red, green and blue is built. Alpha and FadeIn add the
 * number to the alpha, FadeOut subtracts it, and Fade replaces it.
 */
using NorvoFen.RuntimeBusinessLogic.Template.Layouts.Scripting.Tools;

namespace NorvoFen.RuntimeBusinessLogic.Template.Layouts.Scripting.Functions
{
  #region ColorFunctionBase

  abstract class ColorFunctionBase : FunctionBase
	{
	}

  #endregion


  #region AlphaFunction

  class AlphaFunction : ColorFunctionBase
	{
		public override object Calculate(params object[] arguments)
		{
			// Single-argument form: the result is the alpha value, not a color.
			if (arguments.Length == 1)
			{
				Guard.ExpectColor(arguments[0], this);

				var col = HslColor.FromRgbColor(ColorTools.ToColor(arguments[0]));
				return col.Alpha;
			}

			// Guard rejects any count other than two at this point, since the one-argument case
			// has already returned.
			Guard.ExpectNumArguments(2, arguments.Length, this);
			Guard.ExpectColor(arguments[0], this);
			Guard.ExpectNumber(arguments[1], this, UnitType.Percentage, UnitType.Pixel, UnitType.None);
			var color = HslColor.FromRgbColor(ColorTools.ToColor(arguments[0]));
			var number = NumberTools.ToNumber(arguments[1]);
			var num = number.ToNumber();

			// The color goes from RGB to HSL and back to RGB before its channels are read.
			var col1 = color.ToRgbColor();
			// Adds the converted number to the current alpha; no clamping is done in this method.
			var result = new RgbColor(col1.R, col1.G, col1.B, col1.Alpha + num);

			return result;
		}
	}

  #endregion


  #region FadeInFunction

  class FadeInFunction : ColorFunctionBase
	{
		public override object Calculate(params object[] arguments)
		{
			if (arguments.Length == 1)
			{
				Guard.ExpectColor(arguments[0], this);

				var col = HslColor.FromRgbColor(ColorTools.ToColor(arguments[0]));
				return col.Alpha;
			}

			Guard.ExpectNumArguments(2, arguments.Length, this);
			Guard.ExpectColor(arguments[0], this);
			Guard.ExpectNumber(arguments[1], this, UnitType.Percentage, UnitType.Pixel, UnitType.None);
			var color = HslColor.FromRgbColor(ColorTools.ToColor(arguments[0]));
			var number = NumberTools.ToNumber(arguments[1]);
			var num = number.ToNumber();

			var col1 = color.ToRgbColor();
			// Same arithmetic as AlphaFunction: the number is added to the alpha.
			var result = new RgbColor(col1.R, col1.G, col1.B, col1.Alpha + num);

			return result;
		}
	}

  #endregion


  #region FadeOutFunction

  class FadeOutFunction : ColorFunctionBase
	{
		public override object Calculate(params object[] arguments)
		{
			if (arguments.Length == 1)
			{
				Guard.ExpectColor(arguments[0], this);

				var col = HslColor.FromRgbColor(ColorTools.ToColor(arguments[0]));
				return col.Alpha;
			}

			Guard.ExpectNumArguments(2, arguments.Length, this);
			Guard.ExpectColor(arguments[0], this);
			Guard.ExpectNumber(arguments[1], this, UnitType.Percentage, UnitType.Pixel, UnitType.None);
			var color = HslColor.FromRgbColor(ColorTools.ToColor(arguments[0]));
			var number = NumberTools.ToNumber(arguments[1]);
			var num = number.ToNumber();

			var col1 = color.ToRgbColor();
			// Subtracts the number from the alpha; no clamping is done in this method.
			var result = new RgbColor(col1.R, col1.G, col1.B, col1.Alpha - num);

			return result;
		}
	}

  #endregion


  #region FadeFunction

  class FadeFunction : ColorFunctionBase
	{
		public override object Calculate(params object[] arguments)
		{
			if (arguments.Length == 1)
			{
				Guard.ExpectColor(arguments[0], this);

				var col = HslColor.FromRgbColor(ColorTools.ToColor(arguments[0]));
				return col.Alpha;
			}

			Guard.ExpectNumArguments(2, arguments.Length, this);
			Guard.ExpectColor(arguments[0], this);
			Guard.ExpectNumber(arguments[1], this, UnitType.Percentage, UnitType.Pixel, UnitType.None);
			var color = HslColor.FromRgbColor(ColorTools.ToColor(arguments[0]));
			var number = NumberTools.ToNumber(arguments[1]);
			var num = number.ToNumber();

			var col1 = color.ToRgbColor();
			// The number replaces the alpha outright instead of adjusting it.
			var result = new RgbColor(col1.R, col1.G, col1.B, num);

			return result;
		}
	}

  #endregion
}
