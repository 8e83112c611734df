/*
 * A node in an item tree with an id, a type name, a parent and children, a parent id string that
 * can be recalculated, and a method that stores a new parent.
 */
namespace NorvoFen.RuntimeBusinessLogic.Hierarchy;

public interface IHierarchy
{
    int HierarchyItemID { get; }

    string HierarchyItemTypeName { get; }

    IHierarchy ParentHierarchyItem { get; }

    IHierarchy[] ChildHierarchyItems { get; }

    string ParentHierarchyIDs { get; }

    int ParentHierarchyItemID { get; }

    void RecalculateParentHierarchyIDs();

    void SetAndStoreNewParent(IHierarchy parent);
}
