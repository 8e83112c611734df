/*
 * Compares wrappers by Index alone and treats null as empty. WasChanged and IsEqualTo always
 * return opposite values: both null means equal, one null means changed, and otherwise only Index
 * decides. State, Tag and Unique are ignored.
 */
using System;

namespace SolsaRel.Specialized.HeaderArticle.TopSelection.BackendInfos
{
    internal static class BackendInfoWrapperExtensions
    {
        public static bool WasChanged(this BackendHeaderItemWrapper before, BackendHeaderItemWrapper after)
        {
            if (before.IsEmpty() && after.IsEmpty())
            {
                return false;
            }
            if (before.IsEmpty() || after.IsEmpty())
            {
                return true;
            }

            // Two different instances that both have Index 2 count as unchanged.
            return before.Index != after.Index;
        }

        private static bool IsEmpty(this BackendHeaderItemWrapper one)
        {
            return (one == null);
        }

        public static bool IsEqualTo(this BackendHeaderItemWrapper one, BackendHeaderItemWrapper two)
        {
            if (one.IsEmpty() && two.IsEmpty())
            {
                return true;
            }

            if (one.IsEmpty() || two.IsEmpty())
            {
                return false;
            }

            return one.Index == two.Index;
        }
    }
}
