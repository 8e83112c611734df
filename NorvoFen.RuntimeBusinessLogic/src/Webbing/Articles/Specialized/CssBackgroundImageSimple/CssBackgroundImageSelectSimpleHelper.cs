/*
 * Splits a CSS value on one separator, drops empty entries and trims each piece; blank input gives
 * an empty array.
 */
using System;
using System.Linq;
using ZetaLongPaths;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Articles.Specialized.CssBackgroundImageSimple
{
    public static class CssBackgroundImageSelectSimpleHelper
    {
        public static string[] Split(string css, char separator)
        {
            if (string.IsNullOrWhiteSpace(css))
            {
                return new string[0];
            }

            return css.Trim().Split(new[] { separator }, StringSplitOptions.RemoveEmptyEntries).Select(e => e.Trim()).ToArray();
        }
    }
}
