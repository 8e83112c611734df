/*
 * Gives rectangles a centre point using integer halving, so a width of 5 from Left 10 yields X 12.
 */
using System.Drawing;

namespace SolsaRel.Specialized.Gradient.GradientSelection.BackendPainters
{
    internal static class RectangleExtensions
    {
        public static Point Center(this Rectangle rect)
        {
            return new Point(rect.Left + rect.Width / 2, rect.Top + rect.Height / 2);
        }
    }
}
