/*
 * Builds a string with string.Format, using the first argument's text as the format and the
 * remaining arguments as its values.
 */
namespace NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts.Scripting.Functions
{
    internal class FormatStringFunction : FunctionBase
    {
        #region Methods

        public override object Calculate(params object[] arguments)
        {
            if (arguments.Length == 0)
            {
                return string.Empty;
            }

            string format = arguments[0].ToString();
            // Shifting the arguments down one slot makes {0} refer to the second argument, so
            // ("{0}-{1}", 3, "a") gives "3-a".
            object[] rest = new object[arguments.Length - 1];

            for (int i = 1; i < arguments.Length; i++)
            {
                rest[i - 1] = arguments[i];
            }

            string result = string.Format(format, rest);
            return result;
        }

        #endregion
    }
}
