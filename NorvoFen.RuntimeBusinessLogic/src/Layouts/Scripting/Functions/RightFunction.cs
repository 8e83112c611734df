/*
 * Returns the trailing characters of the first argument's ToString text, with null counting as an
 * empty string.
 */
namespace NorvoFen.RuntimeBusinessLogic.Layouts.Scripting.Functions {
    using Tools;

    internal class RightFunction : FunctionBase {
        public override object Calculate(params object[] arguments) {
            Guard.ExpectNumArguments(2, arguments.Length, this);
            Guard.ExpectNumber(arguments[1], this, UnitType.Pixel, UnitType.Percentage, UnitType.None);

            var val0 = arguments[0]?.ToString() ?? string.Empty;
            var secondPart = (int)(arguments[1].ToNumber().Value);

            // The start index is the length minus n, so "layout" with 2 gives "ut". An n larger
            // than the length makes Substring throw.
            return val0.Substring(val0.Length - secondPart, secondPart);
        }
    }
}
