/*
 * Numeric script functions. Abs takes one pixel or unitless number and keeps its unit. Add takes
 * two numbers of any unit and sums their raw values, with the unit chosen by UnitTools.GetLeading.
 */
using System;
using System.Linq;
using NorvoFen.RuntimeBusinessLogic.Template.Layouts.Scripting.Tools;

namespace NorvoFen.RuntimeBusinessLogic.Template.Layouts.Scripting.Functions
{
  #region NumberFunctionBase

  abstract class NumberFunctionBase : FunctionBase
	{
	}

  #endregion


  #region AbsFunction

  class AbsFunction : NumberFunctionBase
	{
		public override object Calculate(params object[] arguments)
		{
			Guard.ExpectNumArguments(1, arguments.Length, this);
            Guard.ExpectNumber(arguments[0], this, UnitType.Pixel, UnitType.None);
            
            var num0 = NumberTools.ToNumber(arguments[0]);
			// Keeps the argument's unit type, so -5px becomes 5px.
			return new Number(Math.Abs(num0.Value), num0.Type);
		}
	}

  #endregion


  #region AddFunction

  class AddFunction : FunctionBase
	{
		public override object Calculate(params object[] arguments)
		{
			Guard.ExpectNumArguments(2, arguments.Length, this);
			Guard.ExpectNumber(arguments[0], this, UnitTools.All);
			Guard.ExpectNumber(arguments[1], this, UnitTools.All);

			var num0 = NumberTools.ToNumber(arguments[0]);
			var num1 = NumberTools.ToNumber(arguments[1]);
      // The values are summed without any unit conversion, so 3px plus 4 gives 7 in whichever unit
      // GetLeading picks.
      return new Number(num0.Value + num1.Value, UnitTools.GetLeading(num0, num1));
		}
	}

  #endregion
}
