/*
 * Holds the pixel measurements for the image strip. Each layout block takes the size of the
 * unselected frame image, and blocks sit one pixel apart. The outer control height is summed from
 * paddings, the frame height and a scrollbar. The hit tests and the drag indicator read these
 * values, so changing one moves drawing and hit detection together.
 */
using System.Drawing;

namespace SolsaRel.Specialized.ImageEditor.ImageSelectionNew.BackendDimensions
{
    internal static class DimensionInfos
    {
        public static readonly int OneLayoutBlockWidth = ImageInfos.LayoutRahmenWidth; // +0 --> (1) internal border, which would be outside for each block
        public static readonly int OneLayoutBlockHeight = ImageInfos.LayoutRahmenHeight;

        /// <summary>
        /// Gap between neighbouring blocks; the hit tests and rectangle calculations step by block
        /// width plus this gap.
        /// </summary>
        public const int OneLayoutBlockDistanceX = 1;

        public const int DragDelta = 10;
        public static readonly Color DragIndicatorColor = Color.GreenYellow;
        public const int DragIndicatorWidth = 3;

        private const int PaddingTopInOuterControl = 6; // <-- anpassen wegen border!!!
        private const int PaddingBottomInOuterControl = 6; // <-- anpassen wegen border!!!
        public static readonly int CoreGlobalInnerControlHeight = ImageInfos.LayoutRahmenHeight;
        public const int InnerControlPaddingTop = 0;
        public const int InnerControlPaddingLeft = 8;
        public const int InnerControlPaddingRight = 0;
        public const int InnerControlRealPaddingRight = 8;

        public const int DistanceXLastItemToPlus = 7;

        public const int ScrollbarHeight = 17;
        /// <summary>
        /// Static initializers run in textual order, so CoreGlobalInnerControlHeight must stay
        /// declared above this line or it would read 0. Example: a frame 100 pixels high gives 6 +
        /// 100 + 6 + 17 = 129.
        /// </summary>
        public static readonly int OuterControlTotalHeight =
            PaddingTopInOuterControl +
            CoreGlobalInnerControlHeight +
            PaddingBottomInOuterControl +
            ScrollbarHeight;
    }
}
