/*
 * Finds the web font families named in one attribute's value by passing the whole value as free
 * text to the shared base parser, which keeps only known web fonts.
 */
using System.Collections.Generic;

using AngleSharp.Css.Parser;

using NorvoFen.RuntimeBusinessLogic.Layouts.Fonts.Google;
using NorvoFen.RuntimeBusinessLogic.Webbing.Attributes;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Containers.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Fonts.UsageParser
{
    public sealed class AttributeFontUsageParser : BaseFontUsageParser
    {
        public AttributeFontUsageParser(WebProject project) : base(project)
        {
        }

        /// <summary>
        /// Parses the attribute's value as free text. Null handling depends on FontsDetector.
        /// </summary>
        public IEnumerable<string> GetUsedFontFamilies(WebAttribute attribute)
        {
            HashSet<string> result = new();

            // Not wrapped in ProtectCrossThread, so an InvalidOperationException from parsing
            // reaches the caller instead of being swallowed.
            ParseAndAdd(result, attribute.Value, Usage.TextType.Unknown);

            return result;
        }
    }
}
