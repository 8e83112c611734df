/*
 * Pixel layout constants for the header strip. Block size and inner height come from the
 * unselected frame image in ImageInfos; the gaps, paddings, drag bar and scrollbar sizes are
 * fixed.
 */
using System.Drawing;

namespace SolsaRel.Specialized.HeaderArticle.TopSelection.BackendDimensions
{
    internal static class DimensionInfos
    {
        /// <summary>
        /// Block size equals the frame image, so hit testing and drawing use one stride: width +
        /// OneLayoutBlockDistanceX.
        /// </summary>
        public static readonly int OneLayoutBlockWidth = ImageInfos.LayoutRahmenWidth;
        public static readonly int OneLayoutBlockHeight = ImageInfos.LayoutRahmenHeight;

        public const int OneLayoutBlockDistanceX = 1;
        public const int DragDelta = 10;

        public const int DragIndicatorWidth = 3;
        public static readonly Color DragIndicatorColor = Color.GreenYellow;

        private const int PaddingTopInOuterControl = 6;
        private const int PaddingBottomInOuterControl = 6;

        public const int InnerControlPaddingTop = 0;
        public const int InnerControlPaddingLeft = 8;
        public const int InnerControlPaddingRight = 0;
        public const int InnerControlRealPaddingRight = 8;

        public const int DistanceXLastItemToPlus = 7;

        public static readonly int CoreGlobalInnerControlHeight = ImageInfos.LayoutRahmenHeight;

        public const int ScrollbarHeight = 17;

        /// <summary>
        /// Outer height is the inner height plus fixed extras: with an 80 px frame, 6 + 80 + 6 + 17
        /// = 109.
        /// </summary>
        public static readonly int OuterControlTotalHeight = PaddingTopInOuterControl + CoreGlobalInnerControlHeight + PaddingBottomInOuterControl + ScrollbarHeight;
    }
}
