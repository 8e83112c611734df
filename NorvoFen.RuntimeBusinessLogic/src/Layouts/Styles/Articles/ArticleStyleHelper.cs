/*
 * Splits stored area-name lists and decides whether the license allows inserting a given style.
 */
using System;
using NorvoFen.LicensingV12;
using NorvoFen.LicensingV125;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles
{
    public static class ArticleStyleHelper
    {
        /// <summary>
        /// A null input is treated as empty and gives an empty array. Only outer whitespace is
        /// trimmed and empty pieces are dropped, so "a" followed by two separators and "b" gives
        /// just "a" and "b".
        /// </summary>
        public static string[] SplitAreaNames(string raw)
        {
            if (raw == null)
            {
                raw = string.Empty;
            }

            return raw.Trim().Split(new[] { StyleDefaultHelper.SimpleArraySeparator },StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>
        /// `&amp;&amp;` binds tighter than `||`, so a style that needs no feature passes without
        /// asking the license manager. A null style asks the license manager about
        /// FeatureTypes.None.
        /// </summary>
        public static bool HasSufficientLicenseToInsertStyle(WebArticleStyle style)
        {
            return style != null && style.RequiredFeature == FeatureTypes.None ||
                LicenseManager.Instance.HasFeature(style?.RequiredFeature ?? FeatureTypes.None);
        }
    }
}
