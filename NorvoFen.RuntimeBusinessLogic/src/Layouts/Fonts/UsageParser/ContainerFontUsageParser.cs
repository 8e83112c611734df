/*
 * Collects the web font families a container uses by scanning its stored values and its dynamic
 * settings as free text, each pass guarded by the base class against concurrent changes.
 */
using System.Collections.Generic;
using System.Linq;

using MoreLinq;

using NorvoFen.RuntimeBusinessLogic.Layouts.Fonts.Usage;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Containers.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Fonts.UsageParser
{
    public sealed class ContainerFontUsageParser : BaseFontUsageParser
    {
        public ContainerFontUsageParser(WebProject project) : base(project)
        {
        }

        /// <summary>
        /// Scans only the container's values and dynamic settings. There is no style field lookup
        /// here, unlike for articles.
        /// </summary>
        public IEnumerable<string> GetUsedFontFamilies(WebContainer container)
        {
            HashSet<string> result = new();

            // Each pass has its own guard, so if the values pass throws, the dynamic settings are
            // still scanned.
            ProtectCrossThread(() =>
            {
                // Copies all values first, then keeps only the strings.
                container.Values.Values.ToArray().OfType<string>().
                    ForEach(v => ParseAndAdd(result, v, TextType.Unknown));
            });

            ProtectCrossThread(() =>
            {
                container.DynamicSettings.Values.ToArray().
                    ForEach(v => ParseAndAdd(result, v, TextType.Unknown));
            });

            return result;
        }
    }
}
