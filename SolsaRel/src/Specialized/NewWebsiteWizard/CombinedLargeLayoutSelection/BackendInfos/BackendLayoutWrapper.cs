/*
 * Wraps one layout info with its position in the strip, state flags, a free tag and its variant
 * wrappers, and picks the large preview image to show for the layout.
 */
using System.Diagnostics;
using System.Drawing;
using SolsaRel.Specialized.NewWebsiteWizard.CombinedLargeLayoutSelection.BackendViewInfos;
using SolsaRel.Specialized.NewWebsiteWizard.CombinedLargeLayoutSelection.Configuration;

namespace SolsaRel.Specialized.NewWebsiteWizard.CombinedLargeLayoutSelection.BackendInfos
{
    [DebuggerDisplay("Layout index = {Index}")]
    internal sealed class BackendLayoutWrapper
    {
        public BaseLayoutInfo UnderlyingInfo { get; set; }

        public int Index { get; set; }

        public object Tag { get; set; }

        public ItemState State { get; set; }

        public BackendVariantWrapper[] Variants { get; set; }

        public Image GetImage()
        {
            if (Variants != null && Variants.Length > 0)
            {
                foreach (BackendVariantWrapper one in Variants)
                {
                    if (one.State.HasFlag(ItemState.Selected))
                    {
                        return one.UnderlyingInfo.PreviewImageLarge;
                    }
                }

                // No variant is selected, so the first variant's preview is shown.
                return Variants[0].UnderlyingInfo.PreviewImageLarge;
            }

            // Null or empty Variants falls back to the layout's own NoVariantsImage.
            return UnderlyingInfo.NoVariantsImage;
        }
    }
}
