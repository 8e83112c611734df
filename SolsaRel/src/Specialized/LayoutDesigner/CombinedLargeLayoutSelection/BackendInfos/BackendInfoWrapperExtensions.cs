
/*
 * Compares two possibly null layout wrappers, treating null as empty: two nulls are equal, one
 * null differs, otherwise the indexes decide; WasChanged always returns the opposite of IsEqualTo.
 */
namespace SolsaRel.Specialized.LayoutDesigner.CombinedLargeLayoutSelection.BackendInfos {
    internal static class BackendInfoWrapperExtensions {
        /// <summary>
        /// Aktuelles Wrapper hat dessen Auswahlzustand verändert?
        /// </summary>
        public static bool WasChanged(this BackendLayoutWrapper before, BackendLayoutWrapper after) {
			if (before.IsEmpty() && after.IsEmpty())
				return false;

			if (before.IsEmpty() || after.IsEmpty())
				return true;

            // State and the other properties are not compared, only the index.
            return before.Index != after.Index;
        }

        private static bool IsEmpty(this BackendLayoutWrapper one) {
			return (one == null);
		}

        public static bool IsEqualTo(this BackendLayoutWrapper one, BackendLayoutWrapper two) {
			if (one.IsEmpty() && two.IsEmpty())
				return true;

			if (one.IsEmpty() || two.IsEmpty())
				return false;

            return one.Index == two.Index;
        }
    }
}
