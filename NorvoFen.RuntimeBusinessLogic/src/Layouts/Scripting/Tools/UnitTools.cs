/*
 * Unit helpers for arithmetic: which unit a two-operand result takes, and the full list of
 * accepted units.
 */
namespace NorvoFen.RuntimeBusinessLogic.Layouts.Scripting.Tools
{
   public static class UnitTools
   {
      public static UnitType GetLeading(Number n0, Number n1)
      {
         // The second operand's unit is used only when the first has none.
         return n0.Type != UnitType.None ? n0.Type : n1.Type;
      }

      public static readonly UnitType[] All = { UnitType.None, UnitType.Pixel, UnitType.Point, UnitType.Pica, UnitType.Inch, UnitType.Mm, UnitType.Cm, 
                                                UnitType.Percentage, UnitType.Em, UnitType.Ex, UnitType.Deg };
   }
}
