/*
 * Multiplies two numbers of any unit; the values are multiplied with no unit conversion, and the
 * product takes whichever unit UnitTools.GetLeading picks from the two operands.
 */
using NorvoFen.RuntimeBusinessLogic.Template.Layouts.Scripting.Tools;

namespace NorvoFen.RuntimeBusinessLogic.Template.Layouts.Scripting.Functions
{
	/// <summary>
	/// Parameters:
	///   - number1 (ALL)
	///   - number2 (ALL)
	/// </summary>
	internal class MulFunction : FunctionBase
	{
		public override object Calculate(params object[] arguments)
		{
			Guard.ExpectNumArguments(2, arguments.Length, this);
			Guard.ExpectNumber(arguments[0], this, UnitTools.All);
			Guard.ExpectNumber(arguments[1], this, UnitTools.All);

			Number number1 = NumberTools.ToNumber(arguments[0]);
			Number number2 = NumberTools.ToNumber(arguments[1]);

			return new Number(number1.Value * number2.Value, UnitTools.GetLeading(number1, number2));
		}
	}
}
