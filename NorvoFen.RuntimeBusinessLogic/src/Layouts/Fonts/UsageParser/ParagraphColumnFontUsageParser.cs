/*
 * Gathers the web font families used by a paragraph column, scanning its values and then its
 * dynamic settings as free text and keeping only families the base class recognizes as web fonts.
 */
using System.Collections.Generic;
using System.Linq;

using MoreLinq;

using NorvoFen.RuntimeBusinessLogic.Layouts.Fonts.Usage;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Fonts.UsageParser
{
    public sealed class ParagraphColumnFontUsageParser : BaseFontUsageParser
    {
        public ParagraphColumnFontUsageParser(WebProject project) : base(project)
        {
        }

        /// <summary>
        /// Same scan as for pages, applied to a paragraph column.
        /// </summary>
        public IEnumerable<string> GetUsedFontFamilies(WebParagraphColumn column)
        {
            // Uses the default string comparer, so names that differ only in case are kept as
            // separate entries.
            HashSet<string> result = new();

            ProtectCrossThread(() =>
            {
                column.Values.Values.OfType<string>().ToArray().
                    ForEach(v => ParseAndAdd(result, v, TextType.Unknown));
            });

            ProtectCrossThread(() =>
            {
                // Settings are passed whole, without a type filter.
                column.DynamicSettings.Values.ToArray().
                    ForEach(v => ParseAndAdd(result, v, TextType.Unknown));
            });

            return result;
        }
    }
}
