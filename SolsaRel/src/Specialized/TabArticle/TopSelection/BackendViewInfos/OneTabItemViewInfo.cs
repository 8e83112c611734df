using System.Drawing;
using SolsaRel.Specialized.TabArticle.TopSelection.BackendInfos;

namespace SolsaRel.Specialized.TabArticle.TopSelection.BackendViewInfos
{
    internal static class OneTabItemViewInfo
    {
        public static Rectangle CalcDrawRectangle(BackendTabItemWrapper layout)
        {
            return layout == null ? Rectangle.Empty : OneCombinedItemViewInfo.GetHitItemRect(layout);
        }
    }
}
