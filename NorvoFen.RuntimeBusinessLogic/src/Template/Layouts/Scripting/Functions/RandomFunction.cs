/*
 * Produces a random whole number from a new Random on each call, its range set by zero, one or two
 * arguments.
 */
using System;

using NorvoFen.RuntimeBusinessLogic.Template.Layouts.Scripting.Tools;

namespace NorvoFen.RuntimeBusinessLogic.Template.Layouts.Scripting.Functions
{
	/// <summary>
	/// Parameters:
	///   - optional: max_random (PIXEL, PERCENTAGE, NONE, DEG)
	///   - optional: min_random (PIXEL, PERCENTAGE, NONE, DEG)
	/// </summary>
	internal class RandomFunction : FunctionBase
	{
		public override object Calculate(params object[] arguments)
		{
			Guard.ExpectMaxArguments(2, arguments.Length, this);

			if (arguments.Length == 0)
			{
				// Gives 0 to 100 inclusive, as Next excludes its upper bound.
				return new Number(new Random().Next(0, 101), UnitType.Percentage);
			}

			if (arguments.Length == 1)
			{
				Guard.ExpectNumber(
					arguments[0],
					this,
					UnitType.Pixel, UnitType.None, UnitType.Deg, UnitType.Percentage);

				Number number = NumberTools.ToNumber(arguments[0]);

				// Truncated toward zero, so 9.8 yields 0 to 8 in the argument's unit.
				int max = (int)number.Value;

				return new Number(new Random().Next(max), number.Type);
			}
			else
			{
				Guard.ExpectNumber(
					arguments[0],
					this,
					UnitType.Pixel, UnitType.None, UnitType.Deg, UnitType.Percentage);
				Guard.ExpectNumber(
					arguments[1],
					this,
					UnitType.Pixel, UnitType.None, UnitType.Deg, UnitType.Percentage);

				var number1 = NumberTools.ToNumber(arguments[0]);
				var number2 = NumberTools.ToNumber(arguments[1]);

				// The first argument is the inclusive minimum, the second the exclusive maximum
				// and the source of the unit; 2 and 5 yield 2, 3 or 4.
				int min = (int)number1.Value;
				int max = (int)number2.Value;

				var res = new Number(new Random().Next(min, max), number2.Type);
				return res;
			}
		}
	}
}
