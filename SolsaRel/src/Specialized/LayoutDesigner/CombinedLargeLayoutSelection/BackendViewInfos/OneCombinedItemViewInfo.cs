using System.Drawing;
using SolsaRel.Specialized.LayoutDesigner.CombinedLargeLayoutSelection.BackendInfos;

namespace SolsaRel.Specialized.LayoutDesigner.CombinedLargeLayoutSelection.BackendViewInfos
{
    internal static class OneCombinedItemViewInfo
    {
        public static HitTestResult HitTest(Point location, BackendLayoutWrapper[] infos)
        {
            var result = new HitTestResult();
            if (infos != null)
            {
                foreach (var info in infos)
                {
                    if (OneLayoutViewInfo.CalcDrawRectangle(info).Contains(location))
                    {
                        result.Layout = info;
                        break;
                    }
                }
            }
            return result;
        }
    }
}
