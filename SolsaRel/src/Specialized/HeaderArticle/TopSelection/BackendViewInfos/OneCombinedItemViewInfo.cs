/*
 * Maps a client point to an item slot and to the plus button, and maps an item back to its
 * rectangle. Slots run left to right from InnerControlPaddingLeft with a stride of block width
 * plus a 1 px gap. The plus sits at the right edge, centred vertically.
 */
using System;
using System.Linq;

using System.Drawing;

using SolsaRel.Specialized.HeaderArticle.TopSelection.BackendDimensions;
using SolsaRel.Specialized.HeaderArticle.TopSelection.BackendInfos;

namespace SolsaRel.Specialized.HeaderArticle.TopSelection.BackendViewInfos
{
    internal static class OneCombinedItemViewInfo
    {
        public static HitTestResult HitTest(Point location, BackendHeaderItemWrapper[] infos, Size clientSize)
        {
            var hitTestResult = new HitTestResult();

            Point originalLocation = location;

            // Moves X into slot coordinates. The unshifted point is kept for the plus test, which
            // works in client coordinates.
            location.X -= DimensionInfos.InnerControlPaddingLeft;

            int combinedTilesDistanceX = DimensionInfos.OneLayoutBlockWidth + DimensionInfos.OneLayoutBlockDistanceX;
            // With a 100 px block the stride is 101: X = 220 becomes 212, so the index is 2 with a
            // remainder of 10. C# division truncates toward zero, so shifted X from -100 to -1
            // also gives index 0.
            int indexOnLayout = location.X / combinedTilesDistanceX;

            if (indexOnLayout >= 0 && indexOnLayout < infos.Length)
            {
                int xRestOnLayout = location.X % combinedTilesDistanceX;

                // A negative remainder, or the 1 px gap (remainder equal to the block width), is
                // no hit. Y is tested from 0 to the frame height inclusive and is not shifted.
                if ((xRestOnLayout >= 0 && xRestOnLayout < DimensionInfos.OneLayoutBlockWidth) &&
                    (location.Y >= 0 && location.Y <= ImageInfos.LayoutRahmenHeight))
                {
                    hitTestResult.Layout = infos[indexOnLayout];
                }
            }

            // The plus is right-aligned inside InnerControlRealPaddingRight and uses the same
            // vertical centring as PlusPainter.
            Rectangle plusRectangle = new Rectangle(
                clientSize.Width - DimensionInfos.InnerControlRealPaddingRight - ImageInfos.PlusWidth,
                (clientSize.Height - ImageInfos.PlusHeight) / 2,
                ImageInfos.PlusWidth,
                ImageInfos.PlusHeight);

            // OverPlus is set independently of Layout, so a result can carry both.
            hitTestResult.OverPlus = plusRectangle.Contains(originalLocation);

            return hitTestResult;
        }

        /// <summary>
        /// Uses the same x formula as OneHeaderItemViewInfo.CalcDrawRectangle but puts y at 0
        /// instead of the top padding.
        /// </summary>
        public static Rectangle GetHitItemRect(BackendHeaderItemWrapper info)
        {
            int x = DimensionInfos.InnerControlPaddingLeft + info.Index * (DimensionInfos.OneLayoutBlockWidth + DimensionInfos.OneLayoutBlockDistanceX);

            return new Rectangle(x, 0, DimensionInfos.OneLayoutBlockWidth, DimensionInfos.OneLayoutBlockHeight);
        }
    }
}
