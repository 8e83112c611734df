/*
 * Maps client coordinates to strip items. HitTest finds the item under a point by dividing the x
 * position, minus the left padding, by the block stride rather than looping. It separately tests
 * the plus rectangle near the right edge. GetHitItemRect returns an item's frame rectangle from
 * its Index using the same stride.
 */
using System;
using System.Linq;
using System.Drawing;
using SolsaRel.Specialized.ImageEditor.ImageSelectionNew.BackendInfos;
using SolsaRel.Specialized.ImageEditor.ImageSelectionNew.BackendDimensions;

namespace SolsaRel.Specialized.ImageEditor.ImageSelectionNew.BackendViewInfos
{
    internal static class OneCombinedItemViewInfo
    {
        public static HitTestResult HitTest(Point location, BackendHeaderItemWrapper[] infos, Size clientSize, bool showPlus)
        {
            // test source
            HitTestResult result = new HitTestResult();

            // The unshifted point is kept because the plus test works in client coordinates.
            Point sourceLocation =
                location;
            location.X -= ImageInfos.LayoutInhaltPadding.Left; // wegen dem padding am anfang

            // hit test: layout position on x-achse (performance++)
            int width = DimensionInfos.OneLayoutBlockWidth + DimensionInfos.OneLayoutBlockDistanceX;
            // Example: frame width 100 gives stride 101. An x of 212 after removing padding gives
            // index 2 with remainder 10, inside the third block.
            int layoutPositionIndex = location.X / (width);
            // Negative x is rejected here because C# division truncates toward zero, so x from
            // -100 to -1 would otherwise give index 0.
            if (location.X >= 0 && layoutPositionIndex >= 0)
            {
                // Points past the last slot hit nothing. The item is taken by array position, not
                // by its Index property.
                if (layoutPositionIndex < infos.Length)
                {
                    // source, innerhalb breite?
                    int restX = location.X % (width);
                    // A remainder equal to the block width falls in the one-pixel gap and hits
                    // nothing.
                    if (restX < DimensionInfos.OneLayoutBlockWidth)
                    {
                        // source, innerhalb hoehe?
                        if (location.Y >= 0 && location.Y <= ImageInfos.LayoutRahmenHeight)
                        {
                            // ok
                            result.Layout = infos[layoutPositionIndex];
                        }
                    }
                }
            }

            // test plus
            if (showPlus)
            {
                // The plus rectangle's right edge sits LayoutInhaltPadding.Left pixels from the
                // client's right border, centred vertically as PlusPainter centres it.
                Rectangle rectPlus = new Rectangle(
                    clientSize.Width - ImageInfos.LayoutInhaltPadding.Left - ImageInfos.PlusWidth,
                    (clientSize.Height - ImageInfos.PlusHeight) / 2,
                    ImageInfos.PlusWidth,
                    ImageInfos.PlusHeight);
                // The item and plus results are set independently, so both can be set at once.
                result.OverPlus = rectPlus.Contains(sourceLocation);
            }

            // ret
            return result;
        }

        public static Rectangle GetHitItemRect(
            BackendHeaderItemWrapper info)
        {
            // Uses the same stride as HitTest, so the rectangle matches the hit slot when the
            // wrapper's Index equals its array position.
            int x = ImageInfos.LayoutInhaltPadding.Left + // ! padding !
                    info.Index * (ImageInfos.LayoutRahmenWidth + DimensionInfos.OneLayoutBlockDistanceX);
            // y needs no moving

            return new Rectangle(
                x,
                0,
                ImageInfos.LayoutRahmenWidth,
                ImageInfos.LayoutRahmenHeight);
        }
    }
}
