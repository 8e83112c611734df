/*
 * Returns the leading characters of the first argument's ToString text, with a null argument
 * counting as an empty string.
 */
namespace NorvoFen.RuntimeBusinessLogic.Layouts.Scripting.Functions {
    using Tools;

    internal class LeftFunction : FunctionBase {
        public override object Calculate(params object[] arguments) {
            Guard.ExpectNumArguments(2, arguments.Length, this);
            Guard.ExpectNumber(arguments[1], this, UnitType.Pixel, UnitType.Percentage, UnitType.None);

            var val0 = arguments[0]?.ToString() ?? string.Empty;
            Number number = arguments[1].ToNumber();
            // The int cast truncates, so a count of 3.9 takes 3 characters.
            return val0.Substring(0, (int)(number.Value));
        }
    }
}
