/*
 * Checks whether a CSS font-size value is valid by placing it in a dummy style rule, parsing it,
 * and reading back the font-size the parser kept. The value counts as valid only when exactly one
 * non-empty font-size comes back, and that text is returned through the out parameter.
 */
using AngleSharp.Css.Dom;

using System.Linq;

using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Specialized.CssGradient.Parsing;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Fonts.Usage
{
    public static class FontTools
    {
        public static bool IsValidFontSize(string value, out string parsed)
        {
            if(string.IsNullOrEmpty(value))
            {
                parsed = null;
                return false;
            }

            // (1 * 2em)!important
            // (1*2em)!important
            // 1.86em
            // 16px
            // 14pt

            var sheet = CssParserWrapper.ParseText(".dummy { font-size: " + value + " }");
            // An invalid value gives no font-size, so the list below ends up empty and the check
            // fails.
            var rules = sheet.Rules.OfType<ICssStyleRule>();

            var cleared = (from r in rules
                           select r?.Style?.GetFontSize()).Where(r => !string.IsNullOrEmpty(r)).ToList();

            if(cleared.Count == 1)
            {
                parsed = cleared.First();
                return true;
            }
            else
            {
                parsed = null;
                return false;
            }
        }
    }
}
