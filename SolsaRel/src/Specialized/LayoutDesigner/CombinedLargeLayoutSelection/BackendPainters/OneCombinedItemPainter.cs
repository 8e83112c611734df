/*
 * Paints one combined item by passing the graphics, wrapper and start x unchanged to
 * OneLayoutPainter.
 */
using System.Drawing;

using SolsaRel.Specialized.LayoutDesigner.CombinedLargeLayoutSelection.BackendInfos;

namespace SolsaRel.Specialized.LayoutDesigner.CombinedLargeLayoutSelection.BackendPainters {
    internal static class OneCombinedItemPainter {
        public static void Paint(Graphics graphics, BackendLayoutWrapper info, int startX) {
            OneLayoutPainter.Paint(graphics, info, startX);
        }
    }
}
