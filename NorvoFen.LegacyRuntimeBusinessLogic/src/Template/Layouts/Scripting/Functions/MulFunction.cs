/*
 * Multiplies two numbers of any unit in UnitTools.All. The product gets the unit that
 * UnitTools.GetLeading chooses from the two operands, so 2px times 3 has the value 6.
 */
namespace NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts.Scripting.Functions
{
    using NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts.Scripting.Tools;

    internal class MulFunction : FunctionBase
    {
        #region Methods

        public override object Calculate(params object[] arguments)
        {
            Guard.ExpectNumArguments(2, arguments.Length, this);

            Guard.ExpectNumber(arguments[0], this, UnitTools.All);
            Guard.ExpectNumber(arguments[1], this, UnitTools.All);

            Number op1 = NumberTools.ToNumber(arguments[0]);
            Number op2 = NumberTools.ToNumber(arguments[1]);

            return new Number(op1.Value * op2.Value, UnitTools.GetLeading(op1, op2));
        }

        #endregion
    }
}
