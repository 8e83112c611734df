/*
 * Paints each stop mark in turn through the single-mark painter, passing along the clip rectangle
 * and total width so each mark positions and culls itself.
 */
using System.Collections.Generic;
using System.Drawing;

using SolsaRel.Specialized.Gradient.GradientSelection.BackendInfos;

namespace SolsaRel.Specialized.Gradient.GradientSelection.BackendPainters
{
    internal static class AllStopMarksPainter
    {
        public static void Paint(Graphics graphics, Rectangle clipRectangle, int totalWidth, IEnumerable<BackendStopMarkWrapper> stopMarks)
        {
            // A null sequence paints nothing; an empty one falls through the loop the same way.
            if (stopMarks == null)
            {
                return;
            }

            foreach (var stopMark in stopMarks)
            {
                OneStopMarkPainter.Paint(graphics, clipRectangle, totalWidth, stopMark);
            }
        }
    }
}
