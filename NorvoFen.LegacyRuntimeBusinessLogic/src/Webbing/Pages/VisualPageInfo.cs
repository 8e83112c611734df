/*
 * Holds a lightweight snapshot of a web page's row data, filled by Load from a DataRow, and
 * answers most questions from those cached fields. Hierarchy members, ParentID, ProjectFolderID
 * and order-position storing instead fetch the full WebPage from the owning project's PageManager
 * by ID on every call. OrderPosition can be edited locally and is only pushed to the full page
 * when StoreOrderPosition runs. Sorting ranks pages by order position, but pages with equal IDs
 * always compare as equal.
 */
using System;
using System.Diagnostics;
using Ralvenor.VoyagerLibrary.Data;
using ZetaAsync;
using NorvoFen.LegacyRuntimeBase.Model;
using NorvoFen.LegacyRuntimeBusinessLogic.Hierarchy;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.CommonInterfaces;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages
{
    [DebuggerDisplay("Name = {_name}, order position = {_orderPosition}")]
    public class VisualPageInfo : IWebPage, IEmpty, IComparable, IComparable<VisualPageInfo>, IEquatable<VisualPageInfo>, IOrderPosition, IHierarchy
    {
        /// <summary>
        /// Used only to reach the PageManager when looking up the full page, and returned unchanged
        /// by the WebProject property.
        /// </summary>
        private readonly WebProject _webProject;

        public VisualPageInfo(WebProject webProject)
        {
            _webProject = webProject;
        }

        DateTime _activeBegin;
        DateTime _activeEnd;
        /// <summary>
        /// Set only by Load; it feeds HasChildPages and nothing else.
        /// </summary>
        int _childCount;
        bool _hasUrl;
        bool _hideInTree;
        int _id;
        bool _isActive;
        bool _isVisible;
        string _name;
        int _orderPosition;
        PageType _type;

        public bool HasChildPages
        {
            get
            {
                // A zero or negative count from the row gives false.
                return _childCount > 0;
            }
        }

        public int CompareTo(Object obj)
        {
            // Any argument that is not a VisualPageInfo, including null, becomes null through the
            // as cast and so gets -1.
            return CompareTo(obj as VisualPageInfo);
        }

        public int CompareTo(VisualPageInfo other)
        {
            if (null == other)
            {
                // Returning -1 ranks this page before a null, so nulls sort after every page.
                return -1;
            }

            // Equal IDs give 0 whatever the positions are. For example, page 5 at position 2
            // against page 7 at position 1 falls through to compare 2 with 1 and returns 1, so
            // page 5 sorts after page 7.
            int compareResult = _id.CompareTo(other._id);
            if (0 == compareResult)
            {
                return 0;
            }

            // Different IDs are ranked by order position alone, so two different pages at the same
            // position also compare as 0.
            compareResult = _orderPosition.CompareTo(other._orderPosition);

            return compareResult;
        }

        /// <summary>
        /// True only for a page with the same ID. GetHashCode is not overridden to match.
        /// </summary>
        public bool Equals(VisualPageInfo other)
        {
            return null != other && _id == other._id;
        }

        int IHierarchy.HierarchyItemID
        {
            get
            {
                // Nothing from the full page is kept here; each hierarchy member repeats the
                // PageManager lookup with default cache usage.
                return ((IHierarchy)checkGetPage()).HierarchyItemID;
            }
        }

        string IHierarchy.HierarchyItemTypeName
        {
            get
            {
                return ((IHierarchy)checkGetPage()).HierarchyItemTypeName;
            }
        }

        IHierarchy IHierarchy.ParentHierarchyItem
        {
            get
            {
                return ((IHierarchy)checkGetPage()).ParentHierarchyItem;
            }
        }

        IHierarchy[] IHierarchy.ChildHierarchyItems
        {
            get
            {
                return ((IHierarchy)checkGetPage()).ChildHierarchyItems;
            }
        }

        string IHierarchy.ParentHierarchyIDs
        {
            get
            {
                return ((IHierarchy)checkGetPage()).ParentHierarchyIDs;
            }
        }

        int IHierarchy.ParentHierarchyItemID
        {
            get
            {
                return ((IHierarchy)checkGetPage()).ParentHierarchyItemID;
            }
        }

        void IHierarchy.RecalculateParentHierarchyIDs()
        {
            ((IHierarchy)checkGetPage()).RecalculateParentHierarchyIDs();
        }

        void IHierarchy.SetAndStoreNewParent(IHierarchy parent)
        {
            ((IHierarchy)checkGetPage()).SetAndStoreNewParent(parent);
        }

        public int ProjectFolderID
        {
            get
            {
                return checkGetPage().ProjectFolderID;
            }
        }

        /// <summary>
        /// This explicit implementation reads and writes the same field as the public OrderPosition
        /// property, so both views always agree.
        /// </summary>
        int IOrderPosition.OrderPosition
        {
            get
            {
                return _orderPosition;
            }

            set
            {
                _orderPosition = value;
            }
        }

        /// <summary>
        /// Unpacks the information object into the three-argument overload below.
        /// </summary>
        public void StoreOrderPosition(OrderPositionStoreInformation information) => StoreOrderPosition(information.PostExecuteCallback, information.AsynchronousMode, information.UserValue);

        public void StoreOrderPosition(object postExecuteCallback, AsynchronousMode asynchronousMode, object userValue)
        {
            WebPage webPage = this.checkGetPage();

            // The local position is copied onto the full page first; without this step the store
            // would save whatever position the full page already held, not the one edited here.
            webPage.OrderPosition = this._orderPosition;
            webPage.StoreOrderPosition(postExecuteCallback, asynchronousMode, userValue);
        }

        public WebProject WebProject
        {
            get
            {
                return _webProject;
            }
        }

        /// <summary>
        /// IDs of zero or below count as empty, which includes a fresh instance whose ID is still
        /// the default 0 before Load.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                return 0 >= _id;
            }
        }

        public int ID
        {
            get
            {
                return _id;
            }
        }

        public int ParentID
        {
            get
            {
                // Not cached from the row, so every read costs a page lookup.
                return checkGetPage().ParentID;
            }
        }

        public int OrderPosition
        {
            get
            {
                return _orderPosition;
            }
            set
            {
                _orderPosition = value;
            }
        }

        public PageType Type
        {
            get
            {
                return _type;
            }
        }

        public bool IsActive
        {
            get
            {
                return _isActive;
            }
        }

        public bool HideInTree
        {
            get
            {
                return _hideInTree;
            }
        }

        public bool IsVisible
        {
            get
            {
                return _isVisible;
            }
        }

        public bool HasUrl
        {
            get
            {
                return _hasUrl;
            }
        }

        public string Name
        {
            get
            {
                return _name;
            }
        }

        public void Load(System.Data.DataRow row)
        {
            // Columns are fetched by name, and the DataRow indexer throws when a column is
            // missing, so the query must supply every column read here.
            DBHelper.ReadField(out _id, row["ID"]);
            DBHelper.ReadField(out _isActive, row["Active"]);
            DBHelper.ReadField(out _activeBegin, row["ActiveBegin"]);
            DBHelper.ReadField(out _activeEnd, row["ActiveEnd"]);
            DBHelper.ReadField(out _hideInTree, row["HideInTree"]);
            DBHelper.ReadField(out _isVisible, row["Visible"]);
            DBHelper.ReadField(out _name, row["Name"]);
            int intPageType;
            DBHelper.ReadField(out intPageType, row["Type"]);
            // The Type column is read as an integer and cast straight to PageType.
            _type = (PageType)intPageType;
            string url;
            DBHelper.ReadField(out url, row["TargetUrl"]);
            // Only whether a target URL exists is kept: a null or empty value gives false, and the
            // string itself is dropped.
            _hasUrl = false == string.IsNullOrEmpty(url);
            DBHelper.ReadField(out _childCount, row["ChildCount"]);
            // This sets the starting order position; later changes through OrderPosition stay in
            // memory until StoreOrderPosition is called.
            DBHelper.ReadField(out _orderPosition, row["Position"]);
        }

        /// <summary>
        /// The setter changes only this snapshot; no code in this class writes the active window
        /// back to the full page.
        /// </summary>
        public DateTime ActiveBegin
        {
            get
            {
                return _activeBegin;
            }

            set
            {
                _activeBegin = value;
            }
        }

        public DateTime ActiveEnd
        {
            get
            {
                return _activeEnd;
            }

            set
            {
                _activeEnd = value;
            }
        }

        private WebPage checkGetPage()
        {
             // The lookup uses this.ID, so it depends on Load having filled _id with a real page
             // ID.
             return _webProject.PageManager.GetPageByID(this.ID, Ralvenor.VoyagerLibrary.Data.Caching.DataCacheUsage.Default);
        }
    }
}
