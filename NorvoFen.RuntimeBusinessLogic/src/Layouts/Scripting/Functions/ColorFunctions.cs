/*
 * Defines two color functions with identical logic. Given only a color, each returns that color's
 * alpha as read through an HSL conversion. Given a color and an amount, each returns a new RGB
 * color whose alpha is the old alpha plus the amount.
 */
using NorvoFen.RuntimeBusinessLogic.Layouts.Scripting.Tools;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Scripting.Functions
{
	class AlphaFunction : ColorFunctionBase
	{
		public override object Calculate(params object[] arguments)
		{
			if (arguments.Length == 1)
			{
				Guard.ExpectColor(arguments[0], this);
				var hsl = HslColor.FromRgbColor(arguments[0].ToColor());
				return hsl.Alpha;
			}
			else
			{
				Guard.ExpectNumArguments(2, arguments.Length, this);
				Guard.ExpectColor(arguments[0], this);
				Guard.ExpectNumber(arguments[1], this, UnitType.Percentage, UnitType.Pixel, UnitType.None);

				var hsl1 = HslColor.FromRgbColor(arguments[0].ToColor());
				// ToNumber divides percentages by 100 and leaves other units alone, so 20% adds
				// 0.2, and 0.2 or 0.2px also adds 0.2.
				var amount = NumberTools.ToNumber(arguments[1]).ToNumber();

				// The channels come from the HSL round trip, not straight from the argument.
				var rgb1 = hsl1.ToRgbColor();
				// The summed alpha goes through the four-double constructor, which passes it to
				// MathTools.Normalize with 1.0.
				return new RgbColor(rgb1.R, rgb1.G, rgb1.B, rgb1.Alpha + amount);
			}
		}
	}

   class FadeInFunction : ColorFunctionBase
   {
      public override object Calculate(params object[] arguments)
      {
         if (arguments.Length == 1)
         {
            Guard.ExpectColor(arguments[0], this);
            return HslColor.FromRgbColor(arguments[0].ToColor()).Alpha;
         }

         Guard.ExpectNumArguments(2, arguments.Length, this);
         Guard.ExpectColor(arguments[0], this);
         Guard.ExpectNumber(arguments[1], this, UnitType.Percentage, UnitType.Pixel, UnitType.None);

         var hsl = HslColor.FromRgbColor(arguments[0].ToColor());
         var amount = NumberTools.ToNumber(arguments[1]).ToNumber();
         var rgb = hsl.ToRgbColor();
         return new RgbColor(rgb.R, rgb.G, rgb.B, rgb.Alpha + amount);
      }
   }
}
