/*
 * A tree-node contract: an ID, a type name, a parent and children, a parent-ID string that can be
 * recalculated, and a method to set and store a new parent.
 */
namespace NorvoFen.LegacyRuntimeBusinessLogic.Hierarchy
{
    public interface IHierarchy
    {
        int HierarchyItemID {get;}

        string HierarchyItemTypeName { get;}
        
        IHierarchy ParentHierarchyItem{get;}        
        IHierarchy[] ChildHierarchyItems{get;}
        
        string ParentHierarchyIDs{get;}

        int ParentHierarchyItemID { get; }

        void RecalculateParentHierarchyIDs();
        void SetAndStoreNewParent(IHierarchy parent);
    }
}
