/*
 * Adds 1 to a pixel or unitless number and keeps its unit, so 4px becomes 5px and -0.5 becomes
 * 0.5.
 */
using System;

using NorvoFen.RuntimeBusinessLogic.Template.Layouts.Scripting.Tools;

namespace NorvoFen.RuntimeBusinessLogic.Template.Layouts.Scripting.Functions
{
	/// <summary>
	/// Parameters:
	///   - number (PIXEL, PERCENTAGE, NONE)
	/// </summary>
	internal class IncrementFunction : FunctionBase
	{
		public override object Calculate(params object[] arguments)
		{
			Guard.ExpectNumArguments(1, arguments.Length, this);
			Guard.ExpectNumber(arguments[0], this, UnitType.Pixel, UnitType.None);

			Number number = NumberTools.ToNumber(arguments[0]);

			return new Number(number.Value + 1, number.Type);
		}
	}
}
