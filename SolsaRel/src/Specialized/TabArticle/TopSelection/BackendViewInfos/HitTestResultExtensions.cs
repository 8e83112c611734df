namespace SolsaRel.Specialized.TabArticle.TopSelection.BackendViewInfos
{
    internal static class HitTestResultExtensions
    {

        public static bool IsOnLayout(this HitTestResult one)
        {
            return (one != null) && (one.Layout != null);
        }


        /// <summary>
        /// Same test as IsOnLayout; OverPlus is not considered.
        /// </summary>
        public static bool IsOnAny(this HitTestResult one)
        {
            return (one != null) && (one.Layout != null);
        }
    }
}
