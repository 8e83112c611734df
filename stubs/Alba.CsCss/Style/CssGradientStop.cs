// Stand-in for Alba.CsCss (CSS parser, not served): replaces its Style.CssGradientStop, a stop's color and location.
using AngleSharp.Css.Values;

namespace Alba.CsCss.Style
{
    public class CssGradientStop
    {
        internal CssGradientStop(CssGradientStopValue stop)
        {
            Color = new CssValue(stop.Color);
            Location = new CssValue(stop.Location);
        }

        public CssValue Color { get; }

        public CssValue Location { get; }
    }
}
