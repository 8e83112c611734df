/*
 * Converts loosely typed script values into Number instances. TryParseNumber does all the work: a
 * Number passes through, a trimmed non-empty string goes to Number.TryParse, and a numeric
 * primitive becomes a unitless Number. IsNumber and both ToNumber overloads build on it, and
 * ToNumbers applies it to each element of an array.
 */
using System;
using System.Collections.Generic;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Scripting.Tools
{
   static class NumberTools
   {
      #region IO

      public static bool IsNumber(object o)
      {
         return TryParseNumber(out _, o);
      }

      /// <summary>
      /// Only string, double, int, short and byte convert. Any other type, including float and
      /// long, yields null and false, as does a double or int outside the Int16 range.
      /// </summary>
      public static bool TryParseNumber(out Number number, object o)
      {
         if (o == null)
         {
            number = null;
            return false;
         }

         // The same instance is returned, not a copy.
         if (o is Number objectNumber)
         {
            number = objectNumber;
            return true;
         }

         switch (o)
         {
            case string s:
               // A whitespace-only string falls through to false. Number.TryParse uses invariant
               // culture and its character check, so "1.5px" parses but "1,5" does not.
               var trimmed = s.Trim();
               if (trimmed.Length > 0)
                  return Number.TryParse(out number, trimmed);
               break;
            case double d when !(d < Number.MinValueDouble) && !(d > Number.MaxValueDouble):
               number = new Number(d);
               return true;
            case int i when i >= Number.MinValueInt && i <= Number.MaxValueInt:
               number = new Number(i);
               return true;
            // Every short and byte fits the Int16 range, so these cases need no bounds check.
            case short sh:
               number = new Number(sh);
               return true;
            case byte b:
               number = new Number(b);
               return true;
         }

         number = null;
         return false;
      }

      public static Number[] ToNumbers(this object[] o)
      {
         if (o == null || o.Length <= 0)
            return Array.Empty<Number>();

         var numbers = new List<Number>();

         // Unconvertible entries are dropped, so the result can be shorter than the input and
         // indices may not line up.
         foreach (var n in o)
         {
            var number = ToNumber(n);
            if (number != null)
               numbers.Add(number);
         }

         return numbers.ToArray();
      }

      public static Number ToNumber(this object o)
      {
         return TryParseNumber(out var n, o) ? n : null;
      }

      public static Number ToNumber(this object o, UnitType defaultType)
      {
         if (TryParseNumber(out var n, o) && n != null)
         {
            if (n.Type == defaultType)
               return n;

            // The unit is replaced, not converted: "50%" with Pixel yields 50px.
            return new Number(n.Value, defaultType);
         }

         return null;
      }
      #endregion
   }
}
