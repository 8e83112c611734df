// Stand-in for Alba.CsCss (CSS parser, not served): replaces its Style.CssStyleSheet, the style rules of a sheet that AngleSharp.Css parsed.
using System.Collections.Generic;
using System.Linq;
using AngleSharp.Css.Dom;

namespace Alba.CsCss.Style
{
    public class CssStyleSheet
    {
        private readonly ICssStyleSheet _sheet;

        internal CssStyleSheet(ICssStyleSheet sheet)
        {
            _sheet = sheet;
        }

        public IEnumerable<CssStyleRule> StyleRules => _sheet.Rules.OfType<ICssStyleRule>().Select(rule => new CssStyleRule(rule));
    }
}
