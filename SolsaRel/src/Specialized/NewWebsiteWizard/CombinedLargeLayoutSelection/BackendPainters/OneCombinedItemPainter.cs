/*
 * Paints one combined item by passing the layout wrapper and its horizontal offset straight to
 * OneLayoutPainter, which draws both the layout and its variants.
 */
using System.Drawing;
using System.Drawing.Imaging;

using SolsaRel.Specialized.NewWebsiteWizard.CombinedLargeLayoutSelection.BackendInfos;
using SolsaRel.Specialized.NewWebsiteWizard.CombinedLargeLayoutSelection.BackendViewInfos;
using SolsaRel.Specialized.NewWebsiteWizard.CombinedLargeLayoutSelection.BackendDimensions;
using SolsaRel.Specialized.NewWebsiteWizard.CombinedLargeLayoutSelection.BackendBase;

namespace SolsaRel.Specialized.NewWebsiteWizard.CombinedLargeLayoutSelection.BackendPainters
{
    static class OneCombinedItemPainter
    {
        /// <summary>
        /// The layout is drawn from y = 0 at startX, and its variants are placed by
        /// OneLayoutPainter, not here.
        /// </summary>
        public static void Paint(Graphics graphics, Rectangle clipRectangle, BackendLayoutWrapper info,
            int parentHeight,
            int startX)
        {
            OneLayoutPainter.Paint(graphics, clipRectangle, info,
                startX);
        }
    }
}
