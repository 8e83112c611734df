/*
 * Returns the absolute value of one number, keeping its unit.
 */
using System;
using NorvoFen.RuntimeBusinessLogic.Layouts.Scripting.Tools;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Scripting.Functions
{
   internal class AbsFunction : NumberFunctionBase
   {
      public override object Calculate(params object[] arguments)
      {
         Guard.ExpectNumArguments(1, arguments.Length, this);
         Guard.ExpectNumber(arguments[0], this, UnitType.Pixel, UnitType.None);

         var n = NumberTools.ToNumber(arguments[0]);
         // Math.Abs of -32768 gives 32768, which is above Number's upper limit, so the constructor
         // throws.
         return new Number(Math.Abs(n.Value), n.Type);
      }
   }
}
