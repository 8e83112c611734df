// Stand-in for Alba.CsCss (CSS parser, not served): replaces its Style.CssGradient, a linear gradient's angle and color stops.
using System.Collections.Generic;
using System.Linq;
using AngleSharp.Css.Values;

namespace Alba.CsCss.Style
{
    public class CssGradient
    {
        private readonly CssLinearGradientValue _gradient;

        internal CssGradient(CssLinearGradientValue gradient)
        {
            _gradient = gradient;
        }

        public CssValue Angle => new CssValue(_gradient.Angle);

        public IEnumerable<CssGradientStop> Stops => _gradient.Stops.OfType<CssGradientStopValue>().Select(stop => new CssGradientStop(stop));
    }
}
