/*
 * Classifies a point as being on the gradient strip or on the stop-mark strip below it. In the
 * stop-mark strip, it finds the mark whose draw rectangle, computed from the total width, spans
 * the point horizontally.
 */
using System.Collections.Generic;
using System.Drawing;

using SolsaRel.Specialized.Gradient.GradientSelection.BackendInfos;

namespace SolsaRel.Specialized.Gradient.GradientSelection.BackendViewInfos
{
    internal static class FullViewInfo
    {
        public static HitTestResult HitTest(Point location, IEnumerable<BackendStopMarkWrapper> stopMarks, int totalWidth)
        {
            HitTestResult result = new HitTestResult { Location = location };

            // Points with Y at or above 32 count as the gradient area, including 32 itself.
            if (location.Y <= 32)
            {
                result.IsOnGradientArea = true;
            }
            else
            {
                result.IsOnStopMarkArea = true;

                if (stopMarks != null)
                {
                    foreach (var stopMark in stopMarks)
                    {
                        var rectDraw = stopMark.GetDrawRect(totalWidth);

                        int xLocation = location.X;
                        // Only X is tested because the point is already known to be in the mark
                        // strip; Left is inclusive and Right exclusive.
                        if (xLocation >= rectDraw.Left && xLocation < rectDraw.Right)
                        {
                            result.StopMark = stopMark;
                            // When draw rectangles overlap, the first matching mark in the
                            // sequence wins.
                            break;
                        }
                    }
                }
            }

            return result;
        }
    }
}
