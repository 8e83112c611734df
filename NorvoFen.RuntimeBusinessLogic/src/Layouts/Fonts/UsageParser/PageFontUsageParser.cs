/*
 * Gathers the web font families used on a page from its values and dynamic settings, both parsed
 * as free text through the base class and merged into one set.
 */
using System.Collections.Generic;
using System.Linq;

using MoreLinq;

using NorvoFen.RuntimeBusinessLogic.Layouts.Fonts.Usage;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Fonts.UsageParser
{
    public sealed class PageFontUsageParser : BaseFontUsageParser
    {
        public PageFontUsageParser(WebProject project) : base(project)
        {
        }

        /// <summary>
        /// Scans page values and dynamic settings. Anything found in non-string values is skipped.
        /// </summary>
        public IEnumerable<string> GetUsedFontFamilies(WebPage page)
        {
            HashSet<string> result = new();

            ProtectCrossThread(() =>
            {
                // OfType runs inside the copy, so ToArray snapshots only the string values before
                // any parsing starts.
                page.Values.Values.OfType<string>().ToArray().
                    ForEach(v => ParseAndAdd(result, v, TextType.Unknown));
            });

            ProtectCrossThread(() =>
            {
                page.DynamicSettings.Values.ToArray().
                    ForEach(v => ParseAndAdd(result, v, TextType.Unknown));
            });

            // May be partial if a pass was cut short by a swallowed exception.
            return result;
        }
    }
}
