/*
 * Numeric script functions: AbsFunction returns the absolute value and keeps the unit, and
 * AddFunction sums two numbers of any unit. Both validate argument count and types through Guard
 * before converting with NumberTools.
 */
using System;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts.Scripting.Tools;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts.Scripting.Functions
{
	internal abstract class NumberFunctionBase : FunctionBase
	{		
		
		
	}

	internal class AbsFunction : NumberFunctionBase
	{
		public override object Calculate(params object[] arguments)
		{
			Guard.ExpectNumArguments(1, arguments.Length, this);
			// Only pixel or unitless numbers are accepted; for example -3px gives 3px.
			Guard.ExpectNumber(arguments[0], this, UnitType.Pixel, UnitType.None);
			Number n = NumberTools.ToNumber(arguments[0]);
			return new Number(Math.Abs(n.Value), n.Type);
		}
	}

	internal class AddFunction : FunctionBase
	{
		public override object Calculate(params object[] arguments)
		{
			Guard.ExpectNumArguments(2, arguments.Length, this);
			Guard.ExpectNumber(arguments[0], this, UnitTools.All);
			Guard.ExpectNumber(arguments[1], this, UnitTools.All);

			Number n1 = NumberTools.ToNumber(arguments[0]);
			Number n2 = NumberTools.ToNumber(arguments[1]);

			// Raw values are added without unit conversion, and the result takes the unit that
			// UnitTools.GetLeading picks from the two operands.
			return new Number((n1.Value + n2.Value), UnitTools.GetLeading(n1, n2));
		}
	}
}
