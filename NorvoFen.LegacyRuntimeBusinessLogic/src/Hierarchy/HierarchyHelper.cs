/*
 * Builds and trims strings that describe an item's ancestry as a run of '-ID(TypeName)-' elements,
 * root first, by walking ParentHierarchyItem links upward.
 */
namespace NorvoFen.LegacyRuntimeBusinessLogic.Hierarchy
{
    public static class HierarchyHelper
    {
        /// <summary>
        /// Returns recalculated parent id formatted incrementally like this: -#1(Folder type)-#2(Folder type)-#3(Folder type)-
        /// </summary>
        public static string RecalculateParentHierarchyIDs(IHierarchy hierarchy)
        {
            // Excludes the item itself; an item with no parent yields the empty string.
            return RecalculateMyHierarchyIDs(hierarchy.ParentHierarchyItem);
        }

        public static string MakeOneElement(IHierarchy hierarchy)
        {
            return string.Format("-{0:00000}({1})-", hierarchy.HierarchyItemID, hierarchy.HierarchyItemTypeName);
        }

        public static string RemoveLastElement(string ids)
        {
            if (string.IsNullOrEmpty(ids))
                return ids;
            ids = ids.TrimEnd('-');
            if (string.IsNullOrEmpty(ids))
                return ids;
            // Cuts after the last remaining dash, e.g. '-00003(Folder)-00007(Folder)-' becomes
            // '-00003(Folder)-'. A type name containing a dash would split in the wrong place.
            int pos = ids.LastIndexOf('-');
            return (pos >= 0)
                       ? ids.Substring(0, pos + 1)
                       : string.Empty;
        }

        /// <summary>
        /// Returns recalculated parent id formatted incrementally like this: -#1(Folder type)-#2(Folder type)-#3(Folder type)-
        /// </summary>
        private static string RecalculateMyHierarchyIDs(IHierarchy hierarchy)
        {
            var eds = string.Empty;
            for (IHierarchy r = hierarchy; r != null; r = r.ParentHierarchyItem)
            {
                if (string.IsNullOrEmpty(eds))
                    eds = "-";
                // Each step prepends an ancestor. For item 7 under 3, the string grows from '-' to
                // '-00007(Folder)-' to '-00003(Folder)-00007(Folder)-'.
                eds = string.Format("-{0:00000}({1})", r.HierarchyItemID, r.HierarchyItemTypeName) + eds;
            }
            return eds;
        }
    }
}
