/*
 * Collects the web font families an article uses. It scans the text of the article's string values
 * and dynamic settings, keeping only families known as web fonts. It then adds the extracted
 * family from each value whose key names a FontFamily field of the article's style. Each step runs
 * inside ProtectCrossThread, so an InvalidOperationException skips the rest of that step and keeps
 * everything added before it.
 */
using System.Collections.Generic;
using System.Linq;

using AngleSharp;

using MoreLinq;

using NorvoFen.RuntimeBusinessLogic.Layouts.Fonts.Google;
using NorvoFen.RuntimeBusinessLogic.Layouts.Fonts.Usage;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Base;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Fonts.UsageParser
{
    public sealed class ArticleFontUsageParser : BaseFontUsageParser
    {
        public ArticleFontUsageParser(WebProject project) : base(project)
        {
        }

        public IEnumerable<string> GetUsedFontFamilies(WebArticle article)
        {
            // Uses the default case-sensitive comparer, so families differing only in letter case
            // are both kept.
            HashSet<string> result = new();

            ProtectCrossThread(() =>
            {
                // ToArray copies the values before the loop begins.
                article.Values.Values.OfType<string>().ToArray().
                    ForEach(v => ParseAndAdd(result, v, TextType.Unknown));
            });

            ProtectCrossThread(() =>
            {
                article.DynamicSettings.Values.ToArray().
                    ForEach(v => ParseAndAdd(result, v, TextType.Unknown));
            });

            var style = article.ArticleStyle;

            // Without a style, only the families found by text scanning are returned.
            if(style == null)
            {
                return result;
            }

            // This query is lazy and is re-run for every key tested below.
            var uniqueIDs = style.FieldDefinitions.GetAllFlat().
               Where(i => i.FieldType == StyleFieldType.FontFamily).Select(i => i.Name);

            ProtectCrossThread(() =>
            {
                // Keys match field names case-insensitively, and the value itself must pass the
                // web font check.
                var keys = article.Values.Keys.ToArray().
                    Where(v => uniqueIDs.Any(u => u.EqualsNoCase(v)) && IsWebFontFamily(article.Values[v]?.ToString()));

                keys.ForEach(v =>
                {
                    result.Add(
                        FontsDetector.CheckExtractWebFontFamily(article.Values[v]?.ToString()));
                });
            });

            return result;
        }
    }
}
