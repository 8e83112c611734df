using System.Drawing;

namespace SolsaRel.Specialized.TabArticle.TopSelection.BackendDimensions
{
    internal static class DimensionInfos
    {
        public static readonly int OneLayoutBlockWidth = ImageInfos.LayoutRahmenWidth;
        public static readonly int OneLayoutBlockHeight = ImageInfos.LayoutRahmenHeight;

        /// <summary>
        /// Pixel distance the mouse moves before a pressed tab is dragged.
        /// </summary>
        public const int DragDelta = 10;

        public const int DragIndicatorWidth = 3;
        public static readonly Color DragIndicatorColor = Color.GreenYellow;

        public static readonly int CoreGlobalInnerControlHeight = ImageInfos.LayoutRahmenHeight;

        public const int ScrollbarHeight = 17;

        /// <summary>
        /// 6 pixels above and below the tabs, and room for the scrollbar.
        /// </summary>
        public static readonly int OuterControlTotalHeight = 6 + CoreGlobalInnerControlHeight + 6 + ScrollbarHeight;
    }
}
