/*
 * Formats a color as "#RRGGBB", two uppercase hex digits per channel, ignoring alpha.
 */
using System.Drawing;

namespace SolsaRel.General
{
    public static class ColorExtensions
    {
        public static string ToHexValue(this Color color)
        {
            return "#" + color.R.ToString("X2") + color.G.ToString("X2") + color.B.ToString("X2");
        }
    }
}
