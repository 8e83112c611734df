/*
 * Returns the character count of its single argument's ToString text; a null argument counts as an
 * empty string and so gives 0.
 */
namespace NorvoFen.RuntimeBusinessLogic.Layouts.Scripting.Functions {
    using Tools;

    internal class LenFunction : FunctionBase {
        public override object Calculate(params object[] arguments) {
            Guard.ExpectNumArguments(1, arguments.Length, this);

            string val0 = arguments[0]?.ToString() ?? string.Empty;
            return val0.Length;
        }
    }
}
