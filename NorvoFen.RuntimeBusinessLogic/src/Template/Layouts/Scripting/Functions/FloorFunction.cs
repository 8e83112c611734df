/*
 * Rounds a pixel, percentage or unitless number down to the whole value at or below it and keeps
 * its unit, so 2.9px becomes 2px and -2.1 becomes -3.
 */
using System;

using NorvoFen.RuntimeBusinessLogic.Template.Layouts.Scripting.Tools;

namespace NorvoFen.RuntimeBusinessLogic.Template.Layouts.Scripting.Functions
{
	/// <summary>
	/// Parameters:
	///   - number (PIXEL, PERCENTAGE, NONE)
	/// </summary>
	internal class FloorFunction : FunctionBase
	{
		public override object Calculate(params object[] arguments)
		{
			Guard.ExpectNumArguments(1, arguments.Length, this);
			Guard.ExpectNumber(arguments[0], this, UnitType.Pixel, UnitType.Percentage, UnitType.None);

			Number increasedBy = NumberTools.ToNumber(arguments[0]);

			return new Number(Math.Floor(increasedBy.Value), increasedBy.Type);
		}
	}
}
