/*
 * Checks for exactly three numbers, appends a unitless Number of 1 as a fourth argument and
 * returns whatever the inherited HslaFunction.Calculate produces for those four values, so hsl
 * gives the same result as hsla with an alpha of 1.
 */
namespace NorvoFen.RuntimeBusinessLogic.Layouts.Scripting.Functions {
    using Tools;

    internal class HslFunction : HslaFunction {
        public override object Calculate(params object[] arguments) {
            Guard.ExpectNumArguments(3, arguments.Length, this);
            Guard.ExpectNumber(arguments[0], this);
            Guard.ExpectNumber(arguments[1], this);
            Guard.ExpectNumber(arguments[2], this);

            object[] newArguments = [
                arguments[0],
                arguments[1],
                arguments[2],
                new Number(1, UnitType.None)
            ];

            return base.Calculate(newArguments);
        }
    }
}
