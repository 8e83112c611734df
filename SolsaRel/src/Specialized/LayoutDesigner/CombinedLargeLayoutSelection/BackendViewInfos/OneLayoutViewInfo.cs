using System.Drawing;
using SolsaRel.Specialized.LayoutDesigner.CombinedLargeLayoutSelection.BackendBase;
using SolsaRel.Specialized.LayoutDesigner.CombinedLargeLayoutSelection.BackendDimensions;
using SolsaRel.Specialized.LayoutDesigner.CombinedLargeLayoutSelection.BackendInfos;

namespace SolsaRel.Specialized.LayoutDesigner.CombinedLargeLayoutSelection.BackendViewInfos
{
    internal static class OneLayoutViewInfo
    {
        /// <summary>
        /// The whole tile of a layout: its caption row and its frame below.
        /// </summary>
        public static Rectangle CalcDrawRectangle(BackendLayoutWrapper layout)
        {
            if (layout == null)
            {
                return Rectangle.Empty;
            }

            return new Rectangle(HitTestHelper.GetCombinedItemStartX(layout.Index), DimensionInfos.InnerControlPaddingTop,
                DimensionInfos.OneLayoutBlockWidth, DimensionInfos.CoreGlobalInnerControlHeight);
        }
    }
}
