/*
 * Collects the web font families a layout variant uses. It first scans the text of every variant
 * value for web font families. Then, for values whose UniqueID matches a layout configuration item
 * with the font family selection editor, it adds the extracted family. Both steps run in
 * ProtectCrossThread, and a null variant gives an empty set.
 */
using System.Collections.Generic;
using System.Linq;

using MoreLinq;

using NorvoFen.RuntimeBusinessLogic.Layouts.Configuration;
using NorvoFen.RuntimeBusinessLogic.Layouts.Fonts.Usage;
using NorvoFen.RuntimeBusinessLogic.Layouts.Tools;
using NorvoFen.RuntimeBusinessLogic.Layouts.Variants;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Fonts.UsageParser
{
    public sealed class LayoutFontUsageParser : BaseFontUsageParser
    {
        public LayoutFontUsageParser(WebProject project) : base(project)
        {
        }

        public IEnumerable<string> GetUsedFontFamilies(LayoutVariant variant)
        {
            HashSet<string> result = new();

            ProtectCrossThread(() =>
            {
                variant?.Values.ToArray().Where(v => (v != null)).
                    ForEach(v => ParseAndAdd(result, v.Value, TextType.Unknown));
            });

            // Without a layout, only the families found by text scanning are returned.
            var layout = Project?.GetLayout();

            if(layout == null)
            {
                return result;
            }

            // Editor type and UniqueID are compared case-insensitively, and this query is re-run
            // for each value tested below.
            var uniqueIDs = layout.Configuration.GetAllItems().ToArray().
                Where(i => i.EditorTypeName.EqualsNoCase("zeta.fontfamilyselection")).Select(i => i.UniqueID);

            ProtectCrossThread(() =>
            {
                variant?.Values.ToArray().Where(v => (v != null) && uniqueIDs.Any(u => u.EqualsNoCase(v.UniqueID)) && IsWebFontFamily(v.Value)).
                    ForEach(v => result.Add(FontsDetector.CheckExtractWebFontFamily(v.Value)));
            });

            return result;
        }
    }
}
