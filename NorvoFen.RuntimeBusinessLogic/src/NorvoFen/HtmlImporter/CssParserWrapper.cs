// NorvoFen.HtmlImporter (a product assembly that is not in the repository; only 006 uses it): parses a style sheet
// with AngleSharp.Css (served), whose rules callers read as AngleSharp.Css.Dom types.
using AngleSharp.Css.Dom;
using AngleSharp.Css.Parser;

namespace NorvoFen.HtmlImporter.ClientLibrary.Pc.Documents.Css.AngleSharp
{
    public static class CssParserWrapper
    {
        public static ICssStyleSheet ParseText(string css) => new CssParser().ParseStyleSheet(css ?? string.Empty);
    }
}
