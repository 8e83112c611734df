/*
 * Color functions for layout scripts. With one color argument, each returns that color's alpha as
 * read after conversion to HslColor. With a color and a number, each converts the color to HSL and
 * back to RGB, then builds an RgbColor with the same channels and a new alpha. AlphaFunction and
 * FadeInFunction add the number to the alpha, FadeOutFunction subtracts it, and FadeFunction
 * replaces the alpha with it. The number may be a percentage, pixel or unitless value and is used
 * as ToNumber returns it.
 */
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts.Scripting.Tools;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts.Scripting.Functions
{
	internal abstract class ColorFunctionBase : FunctionBase
	{

	}

	internal class AlphaFunction : ColorFunctionBase
	{
		public override object Calculate(params object[] arguments)
		{
			HslColor color;
			// The one-argument path returns a number, not a color. Any other argument count,
			// including zero, goes to ExpectNumArguments(2, ...).
			if (arguments.Length == 1)
			{
				Guard.ExpectColor(arguments[0], this);
				color = HslColor.FromRgbColor(ColorTools.ToColor(arguments[0]));
				return color.Alpha;
			}

			Guard.ExpectNumArguments(2, arguments.Length, this);
			Guard.ExpectColor(arguments[0], this);
			Guard.ExpectNumber(arguments[1], this, UnitType.Percentage, UnitType.Pixel, UnitType.None);

			HslColor hslColor = HslColor.FromRgbColor(ColorTools.ToColor(arguments[0]));
			Number number = NumberTools.ToNumber(arguments[1]);

			double value = number.ToNumber();

			RgbColor rgb = hslColor.ToRgbColor();

			// The sum is passed to RgbColor as is, so any range limit is up to RgbColor. For
			// example, an alpha of 0.5 and a number whose ToNumber is 0.25 give 0.75.
			RgbColor ret = new RgbColor(rgb.R , rgb.G , rgb.B , rgb.Alpha + value);

			return ret;
		}
	}

	internal class FadeInFunction : ColorFunctionBase
	{
		public override object Calculate(params object[] arguments)
		{
			HslColor color;
			if (arguments.Length == 1)
			{
				Guard.ExpectColor(arguments[0], this);
				color = HslColor.FromRgbColor(ColorTools.ToColor(arguments[0]));
				return color.Alpha;
			}

			Guard.ExpectNumArguments(2, arguments.Length, this);
			Guard.ExpectColor(arguments[0], this);
			Guard.ExpectNumber(arguments[1], this, UnitType.Percentage, UnitType.Pixel, UnitType.None);

			HslColor hslColor = HslColor.FromRgbColor(ColorTools.ToColor(arguments[0]));
			Number number = NumberTools.ToNumber(arguments[1]);

			double value = number.ToNumber();

			RgbColor rgb = hslColor.ToRgbColor();

			// Same arithmetic as AlphaFunction: for an alpha of 0.5 and a value of 0.25, the new
			// alpha is 0.75.
			RgbColor ret = new RgbColor(rgb.R, rgb.G, rgb.B, rgb.Alpha + value);

			return ret;
		}
	}

	internal class FadeOutFunction : ColorFunctionBase
	{
		public override object Calculate(params object[] arguments)
		{
			HslColor color;
			if (arguments.Length == 1)
			{
				Guard.ExpectColor(arguments[0], this);
				color = HslColor.FromRgbColor(ColorTools.ToColor(arguments[0]));
				return color.Alpha;
			}

			Guard.ExpectNumArguments(2, arguments.Length, this);
			Guard.ExpectColor(arguments[0], this);
			Guard.ExpectNumber(arguments[1], this, UnitType.Percentage, UnitType.Pixel, UnitType.None);

			HslColor hslColor = HslColor.FromRgbColor(ColorTools.ToColor(arguments[0]));
			Number number = NumberTools.ToNumber(arguments[1]);

			double value = number.ToNumber();

			RgbColor rgb = hslColor.ToRgbColor();

			// The value is subtracted, so an alpha of 0.5 with a value of 0.25 gives 0.25.
			RgbColor ret = new RgbColor(rgb.R, rgb.G, rgb.B, rgb.Alpha - value);

			return ret;
		}
	}

	internal class FadeFunction : ColorFunctionBase
	{
		public override object Calculate(params object[] arguments)
		{
			HslColor color;
			if (arguments.Length == 1)
			{
				Guard.ExpectColor(arguments[0], this);
				color = HslColor.FromRgbColor(ColorTools.ToColor(arguments[0]));
				return color.Alpha;
			}

			Guard.ExpectNumArguments(2, arguments.Length, this);
			Guard.ExpectColor(arguments[0], this);
			Guard.ExpectNumber(arguments[1], this, UnitType.Percentage, UnitType.Pixel, UnitType.None);

			HslColor hslColor = HslColor.FromRgbColor(ColorTools.ToColor(arguments[0]));
			Number number = NumberTools.ToNumber(arguments[1]);

			double value = number.ToNumber();

			RgbColor rgb = hslColor.ToRgbColor();

			// The original alpha is discarded; the new alpha equals the value, so 0.25 gives 0.25
			// regardless of the input.
			RgbColor ret = new RgbColor(rgb.R, rgb.G, rgb.B, value);

			return ret;
		}
	}	
}
