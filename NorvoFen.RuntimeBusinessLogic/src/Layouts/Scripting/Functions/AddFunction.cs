/*
 * Adds two numbers of any listed unit. The sum takes the first operand's unit unless that operand
 * has none, in which case it takes the second's.
 */
using NorvoFen.RuntimeBusinessLogic.Layouts.Scripting.Tools;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Scripting.Functions
{
   internal class AddFunction : FunctionBase
   {
      public override object Calculate(params object[] arguments)
      {
         Guard.ExpectNumArguments(2, arguments.Length, this);
         Guard.ExpectNumber(arguments[0], this, UnitTools.All);
         Guard.ExpectNumber(arguments[1], this, UnitTools.All);

         var number0 = NumberTools.ToNumber(arguments[0]);
         var number1 = NumberTools.ToNumber(arguments[1]);

         // Values are not converted: 10px plus 5% gives 15px.
         return new Number(number0.Value + number1.Value, UnitTools.GetLeading(number0, number1));
      }
   }
}
