/*
 * Rounds a pixel, percentage or unitless number up to the next whole value and keeps its unit, so
 * 2.1px becomes 3px and -2.7 becomes -2.
 */
using System;

using NorvoFen.RuntimeBusinessLogic.Template.Layouts.Scripting.Tools;

namespace NorvoFen.RuntimeBusinessLogic.Template.Layouts.Scripting.Functions
{
	/// <summary>
	/// Parameters:
	///   - number (PIXEL, PERCENTAGE, NONE)
	/// </summary>
	internal class CeilFunction : FunctionBase
	{
		public override object Calculate(params object[] arguments)
		{
			Guard.ExpectNumArguments(1, arguments.Length, this);
			Guard.ExpectNumber(arguments[0], this, UnitType.Pixel, UnitType.Percentage, UnitType.None);

			Number increasedBy = NumberTools.ToNumber(arguments[0]);

			return new Number(Math.Ceiling(increasedBy.Value), increasedBy.Type);
		}
	}
}
