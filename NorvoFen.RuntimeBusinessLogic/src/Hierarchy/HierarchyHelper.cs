using System;

namespace NorvoFen.RuntimeBusinessLogic.Hierarchy
{
    /// <summary>
    /// Hierarchy related helper methods
    /// </summary>
    public static class HierarchyHelper
    {
        #region Heirarchy identification

        /// <summary>
        ///   Recalculates hierarchy IDs of all parents of the given hierarchy
        /// </summary>
        /// <param name="hierarchy">The hierarchy</param>
        /// <returns>
        ///   <see cref="String" /> hierarchy path value
        /// </returns>
        public static string RecalculateParentHierarchyIDs(IHierarchy hierarchy)
        {
            // The result starts at the parent, so the given item itself is not part of the path; a
            // root item with no parent yields an empty string.
            return RecalculateMyHierarchyIDs(hierarchy.ParentHierarchyItem);
        }

        /// <summary>
        ///   Make one element.
        /// </summary>
        /// <param name="hierarchy">The hierarchy.</param>
        /// <returns>One element</returns>
        public static string MakeOneElement(IHierarchy hierarchy)
        {
            // The ID is zero-padded to five digits, so ID 42 of type "Page" gives "-00042(Page)-";
            // IDs above 99999 print in full and break the fixed width.
            return String.Format("-{0:00000}({1})-", hierarchy.HierarchyItemID
                                 , hierarchy.HierarchyItemTypeName);
        }

        /// <summary>
        /// Recalculates my hierarchy IDs
        /// </summary>
        /// <param name="hierarchy">The hierarchy.</param>
        /// <returns>Path of hierarchies</returns>
        private static string RecalculateMyHierarchyIDs(IHierarchy hierarchy)
        {
            var hierarchyIDs = String.Empty;
            for (var parent = hierarchy; parent != null; parent = parent.ParentHierarchyItem)
            {
                // The trailing "-" is added only once, on the first pass, to close the path.
                if (String.IsNullOrEmpty(hierarchyIDs))
                    hierarchyIDs = "-";
                // Each ancestor is prepended, so the path reads root first. For root 1 (Site)
                // above item 42 (Page) it gives "-00001(Site)-00042(Page)-".
                hierarchyIDs = String.Concat(String.Format("-{0:00000}({1})", parent.HierarchyItemID
                      , parent.HierarchyItemTypeName), hierarchyIDs);
            }
            return hierarchyIDs;
        }

        #endregion
    }
}
