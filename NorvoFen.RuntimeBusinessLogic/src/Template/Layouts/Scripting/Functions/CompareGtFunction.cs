/*
 * Returns unitless 1 when the first number is strictly greater than the second and 0 otherwise;
 * units must be pixel, percentage or none but are not compared, so 10px against 5% gives 1.
 */
using NorvoFen.RuntimeBusinessLogic.Template.Layouts.Scripting.Tools;

namespace NorvoFen.RuntimeBusinessLogic.Template.Layouts.Scripting.Functions
{
	/// <summary>
	/// Parameters:
	///   - number (PIXEL, PERCENTAGE, NONE)
	/// </summary>
	internal class CompareGtFunction : FunctionBase
	{
		public override object Calculate(params object[] arguments)
		{
			Guard.ExpectNumArguments(2, arguments.Length, this);
			Guard.ExpectNumber(arguments[0], this, UnitType.Pixel, UnitType.Percentage, UnitType.None);
			Guard.ExpectNumber(arguments[1], this, UnitType.Pixel, UnitType.Percentage, UnitType.None);

			Number number1 = NumberTools.ToNumber(arguments[0]);
			Number number2 = NumberTools.ToNumber(arguments[1]);

			return new Number((number1.Value > number2.Value) ? 1 : 0, UnitType.None);
		}
	}
}
