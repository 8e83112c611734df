/*
 * Reads string values from an article value dictionary, falling back to a style default, or null,
 * when the key is missing.
 */
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBusinessLogic.Webbing.Styles;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Articles
{
    public static class ArticleExtensions
    {
        #region Methoden (2)

        public static string GetValueOrDefault(this StringObjectDictionary values, string key, WebStyleBase style)
        {
            // A present key whose value is not a string returns null; the style default applies
            // only to missing keys.
            if (values.ContainsKey(key))
                return values[key] as string;

            return style.GetDefault(key);
        }

        public static string GetValueOrDefault(this StringObjectDictionary values, string key)
        {
            if (values.ContainsKey(key))
                return values[key] as string;

            return null;
        }

        #endregion Methoden
    }
}
