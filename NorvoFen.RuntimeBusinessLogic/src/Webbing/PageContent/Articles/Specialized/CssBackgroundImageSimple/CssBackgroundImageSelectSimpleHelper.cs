/*
 * Splits a CSS list on one separator into trimmed pieces; blank input gives an empty array.
 */
using System;
using System.Linq;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Specialized.CssBackgroundImageSimple
{
    public static class CssBackgroundImageSelectSimpleHelper
    {
        public static string[] Split(string css, char separator)
        {
            if (string.IsNullOrWhiteSpace(css))
            {
                return new string[0];
            }
            // Only pieces that are empty before trimming are dropped, so "a, ,b" gives a, an empty
            // string, and b.
            return (from e in css.Trim().Split(new[] {separator}, StringSplitOptions.RemoveEmptyEntries)
                    select e.Trim()).ToArray();
        }
    }
}
