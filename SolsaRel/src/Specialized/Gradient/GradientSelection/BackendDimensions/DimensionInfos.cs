using System.Drawing;
using SolsaRel.Skinning;

namespace SolsaRel.Specialized.Gradient.GradientSelection.BackendDimensions
{
    internal static class DimensionInfos
    {
        /// <summary>
        /// The 32-pixel gradient bar, a one-pixel gap, then the stop mark strip.
        /// </summary>
        public static readonly Image StopMarkImageNormal = SkinningResources.gradient_marker_normal;
        public static readonly Image StopMarkImageHover = SkinningResources.gradient_marker_hover;
        public static readonly Image StopMarkImagePressed = SkinningResources.gradient_marker_pressed;

        public static readonly int StopMarkWidth = StopMarkImageNormal.Width;
        public static readonly int StopMarkHeight = StopMarkImageNormal.Height;

        /// <summary>
        /// Half a mark on each side, so that marks at 0 and 100 stay fully visible.
        /// </summary>
        public static readonly int GradientAreaPaddingLeft = StopMarkWidth / 2;
        public static readonly int GradientAreaPaddingRight = StopMarkWidth / 2;

        public static readonly Point StopMarkContentColorOffset = new Point(3, 7);
        public static readonly Size StopMarkContentColorSize =
            new Size(StopMarkWidth - 2 * StopMarkContentColorOffset.X, StopMarkHeight - StopMarkContentColorOffset.Y - 3);

        public static readonly int TotalHeight = 33 + StopMarkHeight;

        /// <summary>
        /// The distance in pixels that the mouse moves before a pressed mark is dragged.
        /// </summary>
        public const int DragDelta = 3;

        internal static class Colors
        {
            public static readonly Color GradientBorderColor = Color.FromArgb(160, 160, 160);
        }
    }
}
