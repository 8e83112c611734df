// Stand-in for the maker's ZetaHtmlImporterLibrary (written from its callers): the menu found on the start page of an
// imported site.
using System.Collections.Generic;

namespace ZetaHtmlImporterLibrary.Parser
{
    public class Menu
    {
        public List<MenuItem> RootItems { get; } = new List<MenuItem>();

        /// <summary>
        /// Every entry, sub-entries included.
        /// </summary>
        public List<MenuItem> AllItems { get; } = new List<MenuItem>();
    }
}
