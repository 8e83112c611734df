/*
 * Maps horizontal positions to item indexes for a strip whose items start 8 pixels in and repeat
 * every OneLayoutBlockWidth + 12 pixels. GetCombinedItemStartX is the inverse of the private
 * lookup.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using SolsaRel.Specialized.TabArticle.TopSelection.BackendDimensions;

namespace SolsaRel.Specialized.TabArticle.TopSelection.BackendBase
{
  internal static class HitTestHelper
  {
    /// <summary>
    /// Both edges map to indexes clamped to [0, itemCount - 1], and every index between them is
    /// returned. With a 100-pixel block, a rectangle from x 150 to 420 gives (150 - 8) / 100 = 1
    /// and (420 - 8) / 100 = 4, so indexes 1 to 4.
    /// </summary>
    public static IEnumerable<int> GetCombinedItemIndexesInRect(Rectangle rectangle, int itemCount)
    {
      var result = new List<int>();
      int startIndex = limitRange(getCombinedItemIndexAtX(rectangle.Left), 0, itemCount - 1);
      int endIndex = limitRange(getCombinedItemIndexAtX(rectangle.Right), 0, itemCount - 1);
      for (int i = startIndex; i <= endIndex; i++)
      {
        result.Add(i);
      }
      return result.ToArray();
    }

    private static int limitRange(int value, int minValue, int maxValue)
    {
      return Math.Min(maxValue, Math.Max(value, minValue));
    }

    private static int getCombinedItemIndexAtX(int x)
    {
      // Integer division truncates toward zero, so an x just left of the 8-pixel margin still
      // gives index 0.
      x -= 8;
      var width = DimensionInfos.OneLayoutBlockWidth + 12;
      int index = x / width;
      return index;
    }

    public static int GetCombinedItemStartX(int index)
    {
      return 8 + (index * (DimensionInfos.OneLayoutBlockWidth + 12));
    }
  }
}
