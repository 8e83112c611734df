// Stand-in for Alba.CsCss (CSS parser, not served): replaces a rule's declaration; only background-image is read.
using AngleSharp.Css.Dom;

namespace Alba.CsCss.Style
{
    public class CssDeclaration
    {
        private readonly ICssStyleDeclaration _style;

        internal CssDeclaration(ICssStyleDeclaration style)
        {
            _style = style;
        }

        public CssValueList BackgroundImage => new CssValueList(_style.GetProperty("background-image")?.RawValue);
    }
}
