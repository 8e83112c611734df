// Stand-in for Alba.CsCss (CSS parser, not served): replaces its Style.CssStyleRule, a rule and its declaration.
using AngleSharp.Css.Dom;

namespace Alba.CsCss.Style
{
    public class CssStyleRule
    {
        internal CssStyleRule(ICssStyleRule rule)
        {
            Declaration = new CssDeclaration(rule.Style);
        }

        public CssDeclaration Declaration { get; }
    }
}
