/*
 * Returns unitless 1 when two numbers differ and 0 when they match, comparing raw values
 * regardless of unit, so 5px against 5% gives 0.
 */
using System;

using NorvoFen.RuntimeBusinessLogic.Template.Layouts.Scripting.Tools;

namespace NorvoFen.RuntimeBusinessLogic.Template.Layouts.Scripting.Functions
{
	/// <summary>
	/// Parameters:
	///   - number (PIXEL, PERCENTAGE, NONE)
	/// </summary>
	internal class CompareNeqFunction : FunctionBase
	{
		public override object Calculate(params object[] arguments)
		{
			Guard.ExpectNumArguments(2, arguments.Length, this);
			Guard.ExpectNumber(arguments[0], this, UnitType.Pixel, UnitType.Percentage, UnitType.None);
			Guard.ExpectNumber(arguments[1], this, UnitType.Pixel, UnitType.Percentage, UnitType.None);

			Number number1 = NumberTools.ToNumber(arguments[0]);
			Number number2 = NumberTools.ToNumber(arguments[1]);

			// Only differences above 0.001 count as unequal, so 1 and 1.002 give 1 while 1 and
			// 1.0005 give 0.
			return new Number(Math.Abs(number1.Value - number2.Value) > 0.001 ? 1 : 0, UnitType.None);
		}
	}
}
