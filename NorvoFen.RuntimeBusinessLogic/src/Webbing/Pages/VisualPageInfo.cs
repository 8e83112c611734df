/*
 * Lightweight view of a page built from one database row, holding its ID, name, type, activity and
 * visibility flags, order position and child count without loading the full page. Members that
 * need more, such as the hierarchy members, ParentID and ProjectFolderID, fetch the full WebPage
 * by ID from the project's page manager on every access. Instances are equal by ID, and otherwise
 * sort by order position.
 */
using System;
using System.Data;
using System.Diagnostics;
using Newtonsoft.Json;
using ZetaAsync;
using NorvoFen.Data;
using Ralvenor.VoyagerLibrary.Data;
using NorvoFen.RuntimeBase.Model;
using NorvoFen.RuntimeBusinessLogic.Hierarchy;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Pages;

[DebuggerDisplay("Name = {" + nameof(_name) + "}, order position = {" + nameof(_orderPosition) + "}")]
public class VisualPageInfo : IWebPage, IEmpty, IComparable, IComparable<VisualPageInfo>, IEquatable<VisualPageInfo>, IHierarchy, IOrderPosition
{
    private readonly WebProject _project;
    private DateTime _activeBegin;
    private DateTime _activeEnd;
    private int _childCount;
    private bool _hasUrl;
    private bool _hideInTree;
    private int _id;
    private bool _isActive;
    private bool _isVisible;
    private string? _name;
    private int _orderPosition;
    private int _projectFolderTemplatePageID;
    private PageType _type;

    public VisualPageInfo(WebProject project)
    {
        _project = project!;
    }

    /// <summary>
    /// Based on the ChildCount column read in Load; a count of 0 means no child pages.
    /// </summary>
    public bool HasChildPages => _childCount > 0;

    public int CompareTo(object? obj)
    {
        return CompareTo(obj as VisualPageInfo);
    }

    /// <summary>
    /// The same ID gives 0; otherwise the order positions decide, so two different pages at the
    /// same position also compare as 0. A null other returns -1, which places this instance before
    /// null.
    /// </summary>
    public int CompareTo(VisualPageInfo? other)
    {
        if (other == null)
        {
            return -1;
        }

        if (_id.CompareTo(other._id) == 0)
        {
            return 0;
        }

        return _orderPosition.CompareTo(other._orderPosition);
    }

    /// <summary>
    /// Equality depends on the ID alone, not on name or position.
    /// </summary>
    public bool Equals(VisualPageInfo? other)
    {
        return other != null && _id == other._id;
    }

    int IHierarchy.HierarchyItemID => ((IHierarchy)checkGetPage()).HierarchyItemID;
    string IHierarchy.HierarchyItemTypeName => ((IHierarchy)checkGetPage()).HierarchyItemTypeName;
    IHierarchy IHierarchy.ParentHierarchyItem => ((IHierarchy)checkGetPage()).ParentHierarchyItem;
    IHierarchy[] IHierarchy.ChildHierarchyItems => ((IHierarchy)checkGetPage()).ChildHierarchyItems;
    string IHierarchy.ParentHierarchyIDs => ((IHierarchy)checkGetPage()).ParentHierarchyIDs;
    int IHierarchy.ParentHierarchyItemID => ((IHierarchy)checkGetPage()).ParentHierarchyItemID;

    void IHierarchy.RecalculateParentHierarchyIDs()
    {
        ((IHierarchy)checkGetPage()).RecalculateParentHierarchyIDs();
    }

    void IHierarchy.SetAndStoreNewParent(IHierarchy? parent)
    {
        ((IHierarchy)checkGetPage()).SetAndStoreNewParent(parent);
    }

    /// <summary>
    /// Setting only changes the local value; nothing is persisted until StoreOrderPosition runs.
    /// </summary>
    int IOrderPosition.OrderPosition
    {
        get => OrderPosition;
        set => _orderPosition = value;
    }

    /// <summary>
    /// Copies the local order position onto the full page and lets that page store it.
    /// </summary>
    void IOrderPosition.StoreOrderPosition(OrderPositionStoreInformation information)
    {
        WebPage page = checkGetPage();
        page.OrderPosition = _orderPosition;
        page.StoreOrderPosition(information);
    }

    public int ProjectFolderID => checkGetPage().ProjectFolderID;

    [JsonIgnore]
    public WebProject? WebProject => _project;
    /// <summary>
    /// Stays true until Load has read a positive ID.
    /// </summary>
    public bool IsEmpty => _id <= 0;
    public int ID => _id;
    public int ParentID => checkGetPage().ParentID;

    public int OrderPosition
    {
        get => _orderPosition;
        set => _orderPosition = value;
    }

    public PageType Type => _type;
    public bool IsActive => _isActive;
    public bool HideInTree => _hideInTree;
    public bool IsVisible => _isVisible;
    public bool HasUrl => _hasUrl;
    public string? Name => _name;

    public void Load(DataRow row)
    {
        // Load one single page from the DataRow.
        DBHelper.ReadField(out _id, row["ID"]);

        // Active and Visible are parsed from their text form; a value that does not parse as a
        // boolean leaves the flag false.
        bool.TryParse(Convert.ToString(row["Active"]), out _isActive);
        DBHelper.ReadField(out _activeBegin, row["ActiveBegin"]);
        DBHelper.ReadField(out _activeEnd, row["ActiveEnd"]);
        DBHelper.ReadField(out _hideInTree, row["HideInTree"]);
        bool.TryParse(Convert.ToString(row["Visible"]), out _isVisible);

        DBHelper.ReadField(out _name, row["Name"]);

        DBHelper.ReadField(out int pageTypeInt, row["Type"]);
        // The stored integer is cast directly, so values that match no PageType member are kept as
        // they are.
        _type = (PageType)pageTypeInt;

        DBHelper.ReadField(out string targetUrl, row["TargetUrl"]);
        // Only presence matters: any non-empty target URL sets HasUrl.
        _hasUrl = !string.IsNullOrEmpty(targetUrl);

        DBHelper.ReadField(out _childCount, row["ChildCount"]);

        DBHelper.ReadField(out _orderPosition, row["Position"]);

        DBHelper.ReadField(out _projectFolderTemplatePageID, row["ProjectFolderTemplatePageID"]);
    }

    public DateTime ActiveBegin
    {
        get => _activeBegin;
        set => _activeBegin = value;
    }

    public DateTime ActiveEnd
    {
        get => _activeEnd;
        set => _activeEnd = value;
    }

    public int ProjectFolderTemplatePageID => _projectFolderTemplatePageID;

    /// <summary>
    /// Looks the full page up by ID on each call instead of caching it.
    /// </summary>
    private WebPage checkGetPage()
    {
        return _project.PageManager.GetPageByID(ID)!;
    }
}
