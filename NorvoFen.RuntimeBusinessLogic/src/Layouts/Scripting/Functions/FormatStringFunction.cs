/*
 * Treats the first argument as a composite format string and fills its placeholders from the
 * remaining arguments with string.Format.
 */
using NorvoFen.RuntimeBusinessLogic.Layouts.Scripting.Tools;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Scripting.Functions
{
    internal class FormatStringFunction : FunctionBase
    {

        public override object Calculate(params object[] arguments)
        {
            // No arguments, string.format requires a value as base string
            if (arguments.Length == 0)
            {
                return string.Empty;
            }

            string input = arguments[0].ToString();

            // The remaining arguments are shifted into their own array so that argument 1 becomes
            // placeholder {0}. For example, ("{0}-{1}", a, b) yields "a-b".
            object[] restArgs = new object[arguments.Length - 1];

            for (int i = 1; i < arguments.Length; i++)
            {
                restArgs[i - 1] = arguments[i];
            }

            return string.Format(input, restArgs);
        }

    }
}
