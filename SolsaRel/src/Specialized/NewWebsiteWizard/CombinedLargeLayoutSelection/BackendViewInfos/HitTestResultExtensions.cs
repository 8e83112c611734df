/*
 * Null-safe predicates that tell whether a HitTestResult landed on a layout, on a variant, or on
 * either; a null result counts as a hit on nothing.
 */
namespace SolsaRel.Specialized.NewWebsiteWizard.CombinedLargeLayoutSelection.BackendViewInfos
{
    #region -- class HitTestResultExtensions --

    internal static class HitTestResultExtensions
    {
        public static bool IsOnLayout(this HitTestResult one)
        {
            return one!=null&&one.Layout!=null;
        }

        public static bool IsOnVariant(this HitTestResult one)
        {
            return one!=null&&one.Variant!=null;
        }

        public static bool IsOnAny(this HitTestResult one)
        {
            // A result that carries both a layout and a variant still yields true.
            return one!=null&&(one.Layout!=null||one.Variant!=null);
        }
    }

    #endregion
}
