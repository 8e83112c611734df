/*
 * Exposes gradient painting publicly by forwarding the graphics, target rectangle, stop marks and
 * background colour unchanged to the internal painter's core routine.
 */
using System.Drawing;

using SolsaRel.Specialized.Gradient.GradientSelection.BackendPainters;
using SolsaRel.Specialized.Gradient.GradientSelection.Configuration;

namespace SolsaRel.Specialized.Gradient.GradientSelection.Frontend
{
    public static class GradientDrawingHelper
    {
        public static void DrawGradient(Graphics graphics, Rectangle rect, GradientStopMark[] stopMarks, Color backgroundColor)
        {
            GradientPainter.CorePaint(graphics, rect, stopMarks, backgroundColor);
        }
    }
}
