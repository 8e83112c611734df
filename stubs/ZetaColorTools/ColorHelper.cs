// Stands in for the maker's ZetaColorTools library (not served): the comparison that orders colours into a scheme.
using System.Drawing;

namespace ZetaColorTools
{
    public static class ColorHelper
    {
        /// <summary>
        /// Orders by hue, then saturation, then brightness, then the ARGB value, so equal colours sort together.
        /// </summary>
        public static int ColorSortingComparison(Color x, Color y)
        {
            var result = x.GetHue().CompareTo(y.GetHue());
            if (result == 0) result = x.GetSaturation().CompareTo(y.GetSaturation());
            if (result == 0) result = x.GetBrightness().CompareTo(y.GetBrightness());
            return result != 0 ? result : x.ToArgb().CompareTo(y.ToArgb());
        }
    }
}
