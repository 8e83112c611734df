/*
 * Builds a string with string.Format, using the first argument's text as the format and the rest
 * as its values; no arguments yield an empty string.
 */
namespace NorvoFen.RuntimeBusinessLogic.Template.Layouts.Scripting.Functions
{
	/// <summary>
	/// Parameters:
	///   - formatString (STRING)
	///   - arg1 (OPIONAL)
	///   - arg2 (OPIONAL)
	///   - ...
	/// </summary>
	internal class FormatStringFunction : FunctionBase
	{
		public override object Calculate(params object[] arguments)
		{
			if (arguments.Length == 0)
			{
				return string.Empty;
			}

			string formatString = arguments[0].ToString();

			// The values are shifted down by one, so {0} takes the second argument.
			var args = new object[arguments.Length - 1];

			for (int i = 1; i < arguments.Length; i++)
			{
				args[i-1] = arguments[i];
			}

			string res = string.Format(formatString, args);

			return res;
		}
	}
}
