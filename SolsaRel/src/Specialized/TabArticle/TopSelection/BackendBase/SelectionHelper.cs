/*
 * Finds the selected item in an array and builds a hit result for the item at a given position, so
 * keyboard moves can reuse HitTestController's click handling.
 */
using SolsaRel.Specialized.TabArticle.TopSelection.BackendInfos;
using SolsaRel.Specialized.TabArticle.TopSelection.BackendViewInfos;

namespace SolsaRel.Specialized.TabArticle.TopSelection.BackendBase
{
  internal static class SelectionHelper
  {
    /// <summary>
    /// Returns the first selected item's Index; with no item selected it falls back to 0, and only
    /// an empty array gives -1.
    /// </summary>
    public static int GetSelectedLayoutIndex(BackendTabItemWrapper[] infos)
    {
      foreach (BackendTabItemWrapper layout in infos)
      {
        if (layout.State.HasFlag(ItemState.Selected))
        {
          return layout.Index;
        }
      }
      if (infos.Length > 0)
      {
        return 0;
      }
      return -1;
    }

    public static HitTestResult MakeHiInfoForIndex(int index,
      BackendTabItemWrapper[] infos)
    {
      // The index must lie within the array.
      return new HitTestResult {Layout = infos[index]};
    }
  }
}
