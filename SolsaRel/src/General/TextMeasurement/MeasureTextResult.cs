/*
 * Holds a measurement's rounded size and crop flag; IsCropped stays null when no height limit was
 * given.
 */
using System.Drawing;

namespace SolsaRel.General.TextMeasurement {
   public sealed class MeasureTextResult {
      public Size Size { get; internal set; }

      public bool? IsCropped { get; internal set; }
   }
}
