/*
 * Draws one stop mark: its image, picked by its pressed or hover state, and then a small rectangle
 * filled with the mark's colour at a fixed offset inside it. Marks whose draw rectangle, computed
 * from the total width, misses the clip rectangle are skipped.
 */
using System.Drawing;

using SolsaRel.Skinning;
using SolsaRel.Specialized.Gradient.GradientSelection.BackendDimensions;
using SolsaRel.Specialized.Gradient.GradientSelection.BackendInfos;
using SolsaRel.Specialized.Gradient.GradientSelection.BackendViewInfos;

namespace SolsaRel.Specialized.Gradient.GradientSelection.BackendPainters
{
    internal static class OneStopMarkPainter
    {
        public static void Paint(Graphics graphics, Rectangle clipRectangle, int totalWidth, BackendStopMarkWrapper stopMark)
        {
            var rectDraw = stopMark.GetDrawRect(totalWidth);
            // Skipping marks outside the clip region avoids drawing work during partial repaints.
            if (!clipRectangle.IntersectsWith(rectDraw))
            {
                return;
            }


            Image image;

            // Pressed is tested before Hover, so a mark carrying both flags shows the pressed
            // image.
            if (stopMark.State.HasFlag(StopMarkState.Pressed))
            {
                image = DimensionInfos.StopMarkImagePressed;
            }
            else if (stopMark.State.HasFlag(StopMarkState.Hover))
            {
                image = DimensionInfos.StopMarkImageHover;
            }
            else
            {
                image = DimensionInfos.StopMarkImageNormal;
            }

            // The image is drawn at its own size at the rectangle's top-left corner, not stretched
            // to the rectangle.
            graphics.DrawImageUnscaled(image, rectDraw.Location);

            // The colour swatch sits at a fixed offset from the mark's top-left corner and has a
            // fixed size, so it moves with the mark.
            Rectangle rectContentColor = new Rectangle(rectDraw.Left + DimensionInfos.StopMarkContentColorOffset.X, rectDraw.Top + DimensionInfos.StopMarkContentColorOffset.Y, DimensionInfos.StopMarkContentColorSize.Width, DimensionInfos.StopMarkContentColorSize.Height);

            graphics.FillRectangle(SkinHelper.GetUntranslatedBrush(stopMark.UnderlyingStopMark.Color), rectContentColor);
        }
    }
}
