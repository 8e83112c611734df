/*
 * Reads string values from an article's value dictionary. A key that is present but holds a
 * non-string value yields null, not the default; only a missing key falls back to the style's
 * default, or to null in the second overload.
 */
using NorvoFen.CommonInterfaces;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Styles;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Articles
{
    public static class ArticleExtensions
    {
        public static string GetValueOrDefault(this StringObjectDictionary values, string key,
            WebStyleBase style)
        {
            if (values.ContainsKey(key))
            {
                return values[key] as string;
            }
            // This fallback is reached only for a missing key, so style is used only then.
            return style.GetDefault(key);
        }

        public static string GetValueOrDefault(this StringObjectDictionary values, string key)
        {
            if (values.ContainsKey(key))
            {
                return values[key] as string;
            }
            return null;
        }
    }
}
