// Stand-in for the maker's ZetaLongPaths library (long-path file access): replaces its ZlpExtensions, the case-insensitive string comparisons.
using System;

namespace ZetaLongPaths
{
    public static class ZlpExtensions
    {
        public static bool EqualsNoCase(string one, string two)
        {
            return string.Equals(one, two, StringComparison.OrdinalIgnoreCase);
        }

        public static bool StartsWithNoCase(string text, string value)
        {
            return text != null && value != null && text.StartsWith(value, StringComparison.OrdinalIgnoreCase);
        }
    }
}
