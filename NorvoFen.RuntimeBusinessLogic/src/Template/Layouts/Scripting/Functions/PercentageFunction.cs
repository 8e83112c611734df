/*
 * Expresses a number as a percentage: pixel and unitless values are multiplied by 100 and marked
 * as percentages, so 0.25 becomes 25%, while a value already in percent is returned unchanged.
 */
using System;

using NorvoFen.RuntimeBusinessLogic.Template.Layouts.Scripting.Tools;

namespace NorvoFen.RuntimeBusinessLogic.Template.Layouts.Scripting.Functions
{
	/// <summary>
	/// Parameters:
	///   - number (PIXEL, PERCENTAGE, NONE)
	/// </summary>
	internal class PercentageFunction : FunctionBase
	{
		public override object Calculate(params object[] arguments)
		{
			Guard.ExpectNumArguments(1, arguments.Length, this);
			Guard.ExpectNumber(arguments[0], this, UnitType.Pixel, UnitType.Percentage, UnitType.None);

			Number number = NumberTools.ToNumber(arguments[0]);

			switch (number.Type)
			{
				case UnitType.None:
				case UnitType.Pixel:
					return new Number(number.Value * 100, UnitType.Percentage);

				case UnitType.Percentage:
					return number;

				default:
					return number;
			}
		}
	}
}
