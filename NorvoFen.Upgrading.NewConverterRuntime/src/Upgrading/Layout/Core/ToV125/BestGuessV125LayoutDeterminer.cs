/*
 * Picks a new layout name and variant name for an old layout name. GuessV125Layout tries three
 * sources in order: the layout name found from the project's template, then a whole-word match of
 * the source name against the global layout folder names, then the fixed Mappers table. When no
 * earlier step set a variant name, the table supplies one from the source or template name.
 * HasExactLayoutInV12 separately checks for a global layout folder whose name equals the given
 * name, ignoring case. Both methods list the layout folders again on every call.
 */
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;
using ZetaLongPaths;
using NorvoFen.ToolsConverterRuntime.Tools;

namespace NorvoFen.Upgrading.NewConverterRuntime.Upgrading.Layout.Core.ToV125
{
    /// <summary>
    /// Determines appropriate layout in V14 based on V12 layout combined with a known mapping.
    /// </summary>
    internal sealed class BestGuessV125LayoutDeterminer
    {
        private readonly ZlpDirectoryInfo _globalLayoutsFolderPath;
        private readonly ZlpDirectoryInfo _webProjectBaseFolderPath;

        [DebuggerStepThrough]
        public BestGuessV125LayoutDeterminer(ZlpDirectoryInfo globalLayoutsFolderPath, ZlpDirectoryInfo webProjectBaseFolderPath)
        {
            _globalLayoutsFolderPath = globalLayoutsFolderPath;
            _webProjectBaseFolderPath = webProjectBaseFolderPath;
        }

        public bool HasExactLayoutInV12(string layoutFolderName)
        {
            // Null or empty input returns false without listing any folders.
            if (string.IsNullOrEmpty(layoutFolderName))
            {
                return false;
            }

            var layoutCandidatesV14 = new V125LayoutsLister(_globalLayoutsFolderPath).GetAllLayoutFolderPaths();
            // Plain case-insensitive equality, with none of the word matching that isMatch uses.
            var exactMatch = layoutCandidatesV14.FirstOrDefault(fp => fp.Name.EqualsNoCase(layoutFolderName));
            
            return exactMatch != null;
        }

        public string GuessV125Layout(string sourceLayoutName, out string variantName)
        {
            variantName = null;

            // The template-derived name may be null or empty; later steps pass it on as it is.
            var byTemplateLayoutName = new V125LayoutFromTemplateDeterminer(_webProjectBaseFolderPath).DetermineLayoutName(sourceLayoutName);
            if (!string.IsNullOrEmpty(byTemplateLayoutName))
            {
                string tmpLayout;
                // Only a template name that appears in Mappers returns early, for example "Info
                // Blue" gives layout "Info" and variant "Blau"; a miss falls through to the folder
                // search.
                if (calculateMatchingVariantAndLayoutName(byTemplateLayoutName, out tmpLayout, out variantName))
                {
                    return tmpLayout;
                }
            }

            // The first folder name that occurs as a whole word in the source name wins, so the
            // result depends on the lister's order. Example: source "Plain Green" matches a folder
            // named "Plain".
            var resultByLayoutName = new V125LayoutsLister(_globalLayoutsFolderPath)
                .GetAllLayoutFolderPaths()
                .Select(p => p.Name)
                .FirstOrDefault(availableLayoutName => isMatch(sourceLayoutName, availableLayoutName));

            if (string.IsNullOrEmpty(resultByLayoutName))
            {
                // With no folder match, the table is tried with the source name and then the
                // template name. A miss returns its input unchanged, so if both miss the result
                // ends up as the template name, which may itself be null or empty.
                if (!calculateMatchingVariantAndLayoutName(sourceLayoutName, out resultByLayoutName, out variantName))
                {
                    calculateMatchingVariantAndLayoutName(byTemplateLayoutName, out resultByLayoutName, out variantName);
                }
            }

            if (string.IsNullOrEmpty(variantName))
            {
                // A folder match does not set a variant, so it is looked up here. Example: "Travel
                // Neutral" matched folder "Travel" above and gets "Neutral" from the table.
                variantName = calculateMatchingVariantName(sourceLayoutName) ?? calculateMatchingVariantName(byTemplateLayoutName);
            }
            return resultByLayoutName;
        }

        /// <summary>
        /// Maps an old layout name to a new layout name and variant name. Lookups compare
        /// OldLayoutName ignoring case and take the first matching entry.
        /// </summary>
        private static readonly Mapper[] Mappers = new[]
        {
            new Mapper() { OldLayoutName = "Travel Neutral", NewLayoutName = "Travel", NewVariantName = "Neutral" },
            new Mapper() { OldLayoutName = "Travel Stylish", NewLayoutName = "Travel", NewVariantName = "Stylish" },
            new Mapper() { OldLayoutName = "Info Blue", NewLayoutName = "Info", NewVariantName = "Blau" },
            new Mapper() { OldLayoutName = "Info Green", NewLayoutName = "Info", NewVariantName = "Grün" },
            new Mapper() { OldLayoutName = "Basic", NewLayoutName = "Basic", NewVariantName = "Standard" },
            new Mapper() { OldLayoutName = "Basic Blue", NewLayoutName = "Basic", NewVariantName = "Blau" },
            new Mapper() { OldLayoutName = "Elegant", NewLayoutName = "Elegant", NewVariantName = "Elegant" },
            new Mapper() { OldLayoutName = "Flowers", NewLayoutName = "Elegant", NewVariantName = "Flowers" },
            new Mapper() { OldLayoutName = "Science", NewLayoutName = "Active", NewVariantName = "Science" },
            new Mapper() { OldLayoutName = "Active", NewLayoutName = "Active", NewVariantName = "Grün" },
            new Mapper() { OldLayoutName = "Faith", NewLayoutName = "Faith", NewVariantName = "Heaven" },
            new Mapper() { OldLayoutName = "Religious", NewLayoutName = "Faith", NewVariantName = "Religious" },
            new Mapper() { OldLayoutName = "Plain Blue", NewLayoutName = "Plain", NewVariantName = "Blau" },
            new Mapper() { OldLayoutName = "Plain Green", NewLayoutName = "Plain", NewVariantName = "Grün" },
            new Mapper() { OldLayoutName = "Plain Red", NewLayoutName = "Plain", NewVariantName = "Rot" },
            new Mapper() { OldLayoutName = "Plain Yellow", NewLayoutName = "Plain", NewVariantName = "Gelb" },
            new Mapper() { OldLayoutName = "Dark Wave", NewLayoutName = "Wave", NewVariantName = "Dark" }
        };

        private static bool calculateMatchingVariantAndLayoutName(string oldLayoutName, out string newLayoutName, out string newVariantName)
        {
            foreach (var m in Mappers.Where(m => !string.IsNullOrEmpty(m.OldLayoutName)))
            {
                if (m.OldLayoutName.EqualsNoCase(oldLayoutName))
                {
                    newLayoutName = m.NewLayoutName;
                    newVariantName = m.NewVariantName;
                    return true;
                }
            }

            // On a miss the new name echoes the input and the variant is null; GuessV125Layout
            // depends on this echo.
            newLayoutName = oldLayoutName;
            newVariantName = null;
            return false;
        }

        /// <summary>
        /// Same lookup as above, but returns only the variant name, or null when nothing matches.
        /// </summary>
        private static string calculateMatchingVariantName(string oldLayoutName)
        {
            foreach (var m in Mappers.Where(m => !string.IsNullOrEmpty(m.OldLayoutName)))
            {
                if (m.OldLayoutName.EqualsNoCase(oldLayoutName))
                {
                    return m.NewVariantName;
                }
            }

            return null;
        }

        private static bool isMatch(string sourceLayoutName, string availableLayoutName)
        {
            // The available name is escaped so it matches literally and is wrapped in word
            // boundaries, ignoring case. "Basic" matches "Basic Blue" but not "Basics".
            const RegexOptions regexOptions = RegexOptions.IgnoreCase;
            var sourceValueComp = sourceLayoutName;
            var availableValueComp = RegexHelper.EscapeRXPattern(availableLayoutName);
            if (Regex.IsMatch(sourceValueComp, string.Format(@"\b{0}\b", availableValueComp), regexOptions))
            {
                return true;
            }

            return false;
        }

        private sealed class Mapper
        {
            public string OldLayoutName { get; set; }
            public string NewLayoutName { get; set; }
            public string NewVariantName { get; set; }
        }

    }
}
