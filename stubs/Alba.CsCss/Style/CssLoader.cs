// Stand-in for Alba.CsCss (CSS parser, not served): replaces its Style.CssLoader; AngleSharp.Css parses the sheet.
using System;
using AngleSharp.Css.Parser;

namespace Alba.CsCss.Style
{
    public class CssLoader
    {
        public CssStyleSheet ParseSheet(string text, Uri sheetUri, Uri baseUri)
        {
            return new CssStyleSheet(new CssParser().ParseStyleSheet(text ?? string.Empty));
        }
    }
}
