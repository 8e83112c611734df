/*
 * Rounds a pixel, unitless or percentage number to the nearest whole value and keeps its unit;
 * halves go away from zero, so 2.5 becomes 3 and -2.5 becomes -3, rather than to the nearest even
 * value.
 */
using System;

using NorvoFen.RuntimeBusinessLogic.Template.Layouts.Scripting.Tools;

namespace NorvoFen.RuntimeBusinessLogic.Template.Layouts.Scripting.Functions
{
	/// <summary>
	/// Parameters:
	///   - number (PIXEL, NONE, PERCENTAGE)
	/// </summary>
	internal class RoundFunction : FunctionBase
	{
		public override object Calculate(params object[] arguments)
		{
			Guard.ExpectNumArguments(1, arguments.Length, this);
			Guard.ExpectNumber(arguments[0], this, UnitType.Pixel, UnitType.None, UnitType.Percentage);

			Number number = NumberTools.ToNumber(arguments[0]);

			return new Number(Math.Round(number.Value, MidpointRounding.AwayFromZero), number.Type);
		}
	}
}
