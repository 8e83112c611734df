/*
 * Stores a token list in a StringObjectDictionary as a count plus one-based keys "-token-1",
 * "-token-2" and so on, each after the field name. GetAllDistinctTokens finds the article styles
 * that have a TokenEdit field and reads each such field of every article of those styles through
 * GetModel. It returns the union of those tokens, sorted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles.StyleCompatibilityAdapters;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Base;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using Ralvenor.VoyagerLibrary.Common;
using ZetaShortPaths;
using MoreLinq;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Specialized.TokenEdit
{
    public static class TokenEditController
    {
        /// <summary>
        /// Reads as many token entries as the stored count, skipping empty ones and duplicates. The
        /// HashSet compares case-sensitively, so "a" and "A" both stay, and its order is not tied
        /// to the key order.
        /// </summary>
        public static TokenEditModel GetModel(StringObjectDictionary values, string fieldName)
        {
            var count = ConvertHelper.ToInt32(values[fieldName + "-token-count"]);
            var collected = new HashSet<string>();

            for (var i = 0; i < count; i++)
            {
                var t = ConvertHelper.ToString(values[fieldName + $"-token-{i+1}"]);
                if (string.IsNullOrEmpty(t)) continue;

                collected.Add(t);
            }
            
            return new TokenEditModel()
            {
                Tokens = collected.ToArray()
            };
        }

        /// <summary>
        /// Writes the count, then the tokens at one-based keys. For example, "x" and "y" set the
        /// count to 2, "-token-1" to "x" and "-token-2" to "y". A null array writes a count of 0.
        /// </summary>
        public static void PutModel(StringObjectDictionary values, string fieldName, TokenEditModel model)
        {
            values[fieldName + "-token-count"] = model.Tokens?.Length ?? 0;
            MoreLinq.MoreEnumerable.Index(model.Tokens ?? Array.Empty<string>()).ForEach(p =>
            {
                values[fieldName + $"-token-{p.Key + 1}"] = p.Value;
            });                
        }

        public static IEnumerable<string> GetAllDistinctTokens(WebProject project)
        {
            // The set ignores case, so tokens that differ only in case across articles collapse
            // into whichever one is seen first.
            var tokens = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (var style in project.StyleManager.GetAllArticleStyles(false, LegacyInMemoryAdapterBehavior.Run).Where(style =>
                         style != null &&
                         style.GetFieldDefinitionsAllFlat().Any(fd => fd.FieldType == StyleFieldType.TokenEdit)))
            {
                if (style == null) continue;
                var fields = style.GetFieldDefinitionsAllFlat().Where(fd => fd.FieldType == StyleFieldType.TokenEdit)
                    .ToList();
                foreach (var article in project.ArticleManager.GetArticlesByArticleStyleName(style.Name))
                {
                    foreach (var field in fields)
                    {
                        // An article with null values is read through a new empty dictionary, and
                        // a field with a null name is read with an empty field name.
                        var arr =
                            GetModel((article?.Values ?? new StringObjectDictionary()), field.Name ?? string.Empty).Tokens;
                        if (arr == null) continue;
                        arr.Where(t => !string.IsNullOrEmpty(t)).ForEach(t => tokens.Add(t));
                    }
                }
            }

            var list = tokens.ToList();
            // The set has no order of its own, so the list is sorted with CompareNoCase before it
            // is returned.
            list.Sort((s, s1) => s.CompareNoCase(s1));
            return list;
        }
    }

    public sealed class TokenEditModel
    {
        public string[] Tokens { get; set; }
    }
}
