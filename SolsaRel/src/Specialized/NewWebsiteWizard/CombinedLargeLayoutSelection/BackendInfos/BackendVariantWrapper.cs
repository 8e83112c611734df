/*
 * Holds one variant of a layout for the combined layout selection: its underlying info, index,
 * state flags, a free tag and the owning layout wrapper, whose Index the debugger display reads
 * through Parent.
 */
using System;

using SolsaRel.Specialized.NewWebsiteWizard.CombinedLargeLayoutSelection.Configuration;
using SolsaRel.Specialized.NewWebsiteWizard.CombinedLargeLayoutSelection.BackendViewInfos;

namespace SolsaRel.Specialized.NewWebsiteWizard.CombinedLargeLayoutSelection.BackendInfos
{
    [System.Diagnostics.DebuggerDisplay("Variant index = {Index}, Layout index = {Parent.Index}")]
    sealed class BackendVariantWrapper
    {
        #region Simple getters/setters

        public BaseVariantInfo UnderlyingInfo { get; set; }
        public Int32 Index { get; set; }
        public Object Tag { get; set; }
        public ItemState State { get; set; }
        public BackendLayoutWrapper Parent { get; set; }

        #endregion
    }
}
