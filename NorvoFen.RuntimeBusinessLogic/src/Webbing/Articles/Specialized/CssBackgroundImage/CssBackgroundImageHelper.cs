/*
 * Splits a CSS string on one separator, drops empty pieces and trims the rest; blank or null input
 * yields an empty array. A whitespace-only piece survives as an empty string: "a, ,b" gives "a",
 * "", "b".
 */
using System.Linq;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Articles.Specialized.CssBackgroundImage
{
    public static class CssBackgroundImageHelper
    {
        public static string[] Split(string css, char separator)
        {
            if (string.IsNullOrWhiteSpace(css))
                return new string[0];

            return
                css
                    .Trim()
                    .Split(
                        new[]
                            {
                                separator
                            },
                        System.StringSplitOptions.RemoveEmptyEntries)
                    .Select(
                        e =>
                        e.Trim())
                    .ToArray();
        }
    }
}
