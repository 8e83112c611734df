using System.Drawing;

namespace NorvoFen.ImageEffects.Helper;

public static class ColorHelper
{
    /// <summary>
    /// CSS-style rgba: alpha is a fraction in 0..1, so 0.15 gives A 38.
    /// </summary>
    public static Color MakeRgba(int r, int g, int b, float alpha)
    {
        return Color.FromArgb((int)(alpha * 255), r, g, b);
    }
}
