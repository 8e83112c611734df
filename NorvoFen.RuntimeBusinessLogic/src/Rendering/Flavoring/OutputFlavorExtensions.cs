/*
 * Splits an OutputFlavor flag value into its single flavors and checks that exactly one of them is
 * set.
 */
using System.Collections.Generic;
using NorvoFen.RuntimeBusinessLogic.Common;
using System.Linq;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring
{

  public static class OutputFlavorExtensions
  {
    #region public API

    /// <summary>
    /// The order is fixed, Output before Preview, so Output|Preview yields [Output, Preview].
    /// </summary>
    public static IEnumerable<OutputFlavor> AsArray(this OutputFlavor outputFlavor)
    {
      var list = new List<OutputFlavor>();

      if (outputFlavor.HasFlag(OutputFlavor.Output))
        list.Add(OutputFlavor.Output);

      if (outputFlavor.HasFlag(OutputFlavor.Preview))
        list.Add(OutputFlavor.Preview);

      return list.ToArray();
    }

    public static void AssertSingle(this OutputFlavor outputFlavor)
    {
      // Only Output and Preview are counted: no flag gives 0 and both give 2, and each of these
      // throws.
      var count = AsArray(outputFlavor).Count();
      if (count != 1)
        throw new ZpRuntimeBusinessLogicException($"Nur 1 Output-Flavor zulässig, jedoch {count} übergeben ({outputFlavor}).");
    }

    #endregion
  }

}
