/*
 * Null-tolerant string helpers: ToStringOrDefault returns def for a null object or a null ToString
 * result, and EndsWithAnyNoCase returns false for null input and skips null or empty candidates.
 */
using System.Linq;
using ZetaLongPaths;

namespace NorvoFen.Upgrading.NewConverterRuntime.Common
{
    public static class StringExtensions
    {
        public static string ToStringOrDefault(this object o, string def = null)
        {
            return (o == null ? null : o.ToString()) ?? def;
        }

        public static bool EndsWithAnyNoCase(this string s1, params string[] s2)
        {
            if (s1 == null || s2 == null) 
                return false;
            return s2.Any(s22 => !string.IsNullOrEmpty(s22) && s1.EndsWithNoCase(s22));
        }
    }
}
