/*
 * Turns at most one argument into text. A null argument yields an empty string, and anything else
 * yields its ToString result with leading and trailing whitespace removed, so " abc " becomes
 * "abc".
 */
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts.Scripting.Tools;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts.Scripting.Functions
{
    internal class StringFunction : FunctionBase
    {
        /// <summary>
        /// Calculates the specified expression.
        /// </summary>
        /// <param name="arguments"></param>
        /// <returns></returns>
        public override object Calculate(params object[] arguments)
        {
            Guard.ExpectMaxArguments(1, arguments.Length, this);

            if (arguments[0] == null)
            {
                return string.Empty;
            }
            string result = arguments[0].ToString().Trim();
            if (result.Length > 0)
            {
                return result;
            }
            return result;
        }
    }
}
