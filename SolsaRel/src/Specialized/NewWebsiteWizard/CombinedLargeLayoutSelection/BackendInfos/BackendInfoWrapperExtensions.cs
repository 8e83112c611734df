/*
 * Compares layout and variant wrappers by position, with null accepted as a valid "nothing" value
 * on either side. WasChanged is the exact negation of IsEqualTo for each wrapper type: two nulls
 * are equal, and one null against a wrapper is a change. A variant is identified by its own index
 * together with its parent layout's index.
 */
using SolsaRel.Specialized.NewWebsiteWizard.CombinedLargeLayoutSelection.BackendViewInfos;
using SolsaRel.Specialized.NewWebsiteWizard.CombinedLargeLayoutSelection.Configuration;

namespace SolsaRel.Specialized.NewWebsiteWizard.CombinedLargeLayoutSelection.BackendInfos
{
    internal static class BackendInfoWrapperExtensions
    {
        public static bool WasChanged(this BackendLayoutWrapper before, BackendLayoutWrapper after)
        {
            if (before.IsEmpty() && after.IsEmpty())
                return false;

            if (before.IsEmpty() || after.IsEmpty())
                return true;

            // Only Index is compared, so two wrappers at the same position count as unchanged even
            // if they are different objects.
            return before.Index != after.Index;
        }

        private static bool IsEmpty(this BackendLayoutWrapper one)
        {
            return one == null;
        }

        public static bool IsEqualTo(this BackendLayoutWrapper one, BackendLayoutWrapper two)
        {
            if (one.IsEmpty() && two.IsEmpty())
                return true;

            if (one.IsEmpty() || two.IsEmpty())
                return false;

            return one.Index == two.Index;
        }

        public static bool WasChanged(this BackendVariantWrapper before, BackendVariantWrapper after)
        {
            if (before.IsEmpty() && after.IsEmpty())
                return false;

            if (before.IsEmpty() || after.IsEmpty())
                return true;

            // Both indexes are needed because variant indexes restart for each layout: variant 1
            // of layout 0 and variant 1 of layout 2 differ.
            return before.Index != after.Index || before.Parent.Index != after.Parent.Index;
        }

        private static bool IsEmpty(this BackendVariantWrapper one)
        {
            return one == null;
        }

        public static bool IsEqualTo(this BackendVariantWrapper one, BackendVariantWrapper two)
        {
            if (one.IsEmpty() && two.IsEmpty())
                return true;

            if (one.IsEmpty() || two.IsEmpty())
                return false;

            return one.Index == two.Index && one.Parent.Index == two.Parent.Index;
        }

        /// <summary>
        /// Gives null for a null variant instead of throwing.
        /// </summary>
        public static BackendLayoutWrapper GetParent(this BackendVariantWrapper one)
        {
            if (one == null)
                return null;

            return one.Parent;
        }
    }
}
