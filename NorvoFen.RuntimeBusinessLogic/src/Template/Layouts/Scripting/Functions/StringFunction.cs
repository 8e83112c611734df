/*
 * Converts at most one argument of any kind to its ToString text with surrounding whitespace
 * trimmed, returning an empty string when no argument or a null one is given.
 */
using System;

using NorvoFen.RuntimeBusinessLogic.Template.Layouts.Scripting.Tools;

namespace NorvoFen.RuntimeBusinessLogic.Template.Layouts.Scripting.Functions
{
	/// <summary>
	/// Parameters:
	///   - any (ANY)
	/// </summary>
	internal class StringFunction : FunctionBase
	{
		public override object Calculate(params object[] arguments)
		{
			Guard.ExpectMaxArguments(1, arguments.Length, this);

			if (arguments.Length == 0 || arguments[0] == null)
			{
				return string.Empty;
			}

			string resultString = arguments[0].ToString().Trim();

			if (resultString.Length <= 0)
			{
				return resultString;
			}

			return resultString;
		}
	}
}
