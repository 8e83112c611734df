/*
 * Multiplies two numbers of any unit in UnitTools.All. The raw values are multiplied with no unit
 * conversion here, and the product carries the unit that UnitTools.GetLeading picks from the two
 * operands.
 */
namespace NorvoFen.RuntimeBusinessLogic.Layouts.Scripting.Functions {
    using System.Linq;
    using Tools;

    internal class MulFunction : FunctionBase {
        public override object Calculate(params object[] arguments) {
            Guard.ExpectNumArguments(2, arguments.Length, this);
            Guard.ExpectNumber(arguments[0], this, UnitTools.All);
            Guard.ExpectNumber(arguments[1], this, UnitTools.All);

            Number number0 = arguments[0].ToNumber();
            Number number1 = arguments[1].ToNumber();

            return new Number(number0.Value * number1.Value, UnitTools.GetLeading(number0, number1));
        }
    }
}
