// Stand-in for Alba.CsCss (CSS parser, not served): replaces its Style.CssValue, read as a gradient, an angle in degrees, a color or a fraction (percent / 100).
using AngleSharp.Css.Dom;
using AngleSharp.Css.Values;
using Alba.CsCss.Gfx;

namespace Alba.CsCss.Style
{
    public class CssValue
    {
        private readonly ICssValue _value;

        internal CssValue(ICssValue value)
        {
            _value = value;
        }

        internal CssValue(CssColorValue color)
        {
            Color = new CssColor(color.A, color.R, color.G, color.B);
        }

        public CssGradient Gradient => _value is CssLinearGradientValue gradient ? new CssGradient(gradient) : null;

        // A linear gradient without an angle runs to the bottom, 180 degrees.
        public float Angle => _value is CssAngleValue angle ? (float)angle.ToDegree() : 180f;

        public CssColor Color { get; }

        public float Float => _value is CssLengthValue length && length.Type == CssLengthValue.Unit.Percent ? (float)(length.Value / 100.0) : 0f;
    }
}
