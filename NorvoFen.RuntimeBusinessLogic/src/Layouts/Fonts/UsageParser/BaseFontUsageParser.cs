/*
 * Base for parsers that find web font families in project content. It scans text with the fonts
 * detector and keeps only families found in the project's web font list. It also runs content
 * reads in a guard that swallows InvalidOperationException.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using NorvoFen.RuntimeBusinessLogic.Layouts.Fonts.Google;
using NorvoFen.RuntimeBusinessLogic.Layouts.Fonts.Usage;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Fonts.UsageParser
{
    public abstract class BaseFontUsageParser
    {
        protected BaseFontUsageParser(WebProject project)
        {
            Project = project;
        }

        protected WebProject Project { get; }

        /// <summary>
        /// The font list is fetched from the project context on first use and cached. If any link
        /// in the chain is null, the field stays null and is fetched again on the next access.
        /// </summary>
        [field: System.Diagnostics.CodeAnalysis.AllowNull]
        [field: System.Diagnostics.CodeAnalysis.MaybeNull]
        IEnumerable<GoogleFontModel> webFonts => field ??= Project?.Context?.WebFontsProvider?.AllFonts;

        protected void ParseAndAdd(HashSet<string> result, string textToParse, TextType textType)
        {
            result.UnionWith(FontsDetector.GetFontFamiliesInText(textToParse, textType).
                Where(IsWebFontFamily));
        }

        protected bool IsWebFontFamily(string family)
        {
            // The value goes through the same extraction the subclasses use when adding a family,
            // so the check and the stored name agree.
            family = FontsDetector.CheckExtractWebFontFamily(family);

            return webFonts.IsWebFontFamily(family);
        }

        protected void ProtectCrossThread(Action action)
        {
            // Only InvalidOperationException is caught, and anything the action added before
            // throwing is kept; any other exception propagates.
            try
            {
                action?.Invoke();
            }
            catch(InvalidOperationException)
            {
            }
        }
    }
}
