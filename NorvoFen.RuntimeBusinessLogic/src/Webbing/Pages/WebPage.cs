/*
 * Models one page or project folder of a web project as a mutable object that Load fills from a
 * [Page] row and Store writes back. Store sanitizes values, runs dependency checks before and
 * after the write, saves attribute values and meta keywords, and recalculates folder paths when
 * the parent or project folder changed. Parent, project folder and children are held only as IDs
 * and are resolved on each access through the page manager or a query. Attribute values, meta
 * keywords and the legacy settings text are loaded lazily; the first two are compared against an
 * initial copy when stored. Delete removes dependent content and child pages before the page row,
 * and deep copy runs a recursive clone-and-store pass followed by a recursive pass that stores
 * again and recalculates folders.
 */
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Text;
using System.Xml;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Common.IO;
using Ralvenor.VoyagerLibrary.Logging;
using Ralvenor.VoyagerLibrary.Tools.Text;
using ZetaAsync;
using IProgress = Ralvenor.EnterpriseLibrary.Common.IO.IProgress;
using NorvoFen.CommonInterfaces;
using NorvoFen.Data;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Base;
using NorvoFen.Data.Abstract;
using Ralvenor.VoyagerLibrary.Data.Caching;
using Ralvenor.VoyagerLibrary.Data.Common;
using NorvoFen.RuntimeBase.App;
using NorvoFen.RuntimeBase.Caching;
using NorvoFen.RuntimeBase.Collections;
using NorvoFen.RuntimeBase.Model;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.Common;
using NorvoFen.RuntimeBusinessLogic.Hierarchy;
using NorvoFen.RuntimeBusinessLogic.Layouts.Core;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles;
using NorvoFen.RuntimeBusinessLogic.Layouts.Templates.Files;
using NorvoFen.RuntimeBusinessLogic.Layouts.Tools;
using NorvoFen.RuntimeBusinessLogic.Properties;
using NorvoFen.RuntimeBusinessLogic.Rendering.Caching;
using NorvoFen.RuntimeBusinessLogic.Rendering.Engine;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images.Usages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Attributes;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.BranchesContentImportExport.ReadWrite;
using NorvoFen.RuntimeBusinessLogic.Webbing.Dependencies;
using NorvoFen.RuntimeBusinessLogic.Webbing.Misc;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Containers.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Webbing.UrlRewriting;
using ZetaShortPaths;
using static MoreLinq.Extensions.ForEachExtension;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Pages;

/// <summary>
///     Represents the Web Page Data
/// </summary>
[DebuggerDisplay("Page ID = {_id}, name = {_name}, parent page ID = {_parentPageID}")]
public class WebPage : WebEntityBase, IUniqueStoreID, IOrderPosition, IHierarchy, IComparable, IComparable<WebPage>, IEquatable<WebPage>, IWebPage, IEmpty, IDynamicDialogPartProvider, ISimpleNameValueStorage, IArticleLike, ICssProps
{
    /// <summary>
    /// Free-form string settings serialized into the DynamicSettings column by Store and
    /// StoreDynamicSettingsToDB. Load and CopyFrom replace the whole dictionary. The area CSS,
    /// cssClass, inlineCss and DatePublished accessors below all read and write fixed keys in it.
    /// </summary>
    public StringStringDictionary DynamicSettings { get; private set; } = new();

    /// <summary>
    /// Starts at -1, a value no real count can take; CopyFrom carries it over to copies.
    /// </summary>
    internal int PrecalculatedChildCount { get; set; } = -1;

    /// <summary>
    /// Used to resolve the parent, project folder and children by ID. The PageManager property
    /// falls back to the project's manager when this is null, but most code in this class reads the
    /// field directly.
    /// </summary>
    private WebPageManager _pageManager;
    private bool _isActive = true;
    private DateTime _activeBegin;
    private DateTime _activeEnd;
    private bool _isVisible = true;
    private bool _hideInTree;
    private bool _alwaysBuild;
    /// <summary>
    /// Set only when Load finds an IsReferenced column, so a true value here marks
    /// _cacheForValueIsReferenced as actually loaded rather than defaulted to false.
    /// </summary>
    private bool _cacheAvailableIsReferenced;
    private bool _cacheForValueIsReferenced;
    private string _cacheForValueProjectFolderName;
    /// <summary>
    /// Filled either by Load from an optional TreePath column or by the first TreePath read;
    /// nothing in this class clears it when Name or the parent changes.
    /// </summary>
    private string _cacheForValueTreePath;
    private DateTime _createDate;
    private string _creatorName;
    private string _currentEditorName;
    private string _description;
    /// <summary>
    /// Lazily loaded attribute values of this page; _initialValues is the snapshot taken at load
    /// time, which storeFieldValues uses to find keys that must be deleted.
    /// </summary>
    private StringObjectDictionary _values;
    private StringObjectDictionary _initialValues;
    private DateTime _expirationDate;
    private string _fileName;
    private string _fileType;
    private string _folderName;
    private bool _targetNoFollow;
    private int _id;
    /// <summary>
    /// Baseline of the keywords as read from the database; storeMetaKeywords compares _metaKeywords
    /// against it to decide which rows to insert and which to delete.
    /// </summary>
    private HashSet<string> _initialMetaKeywords;
    /// <summary>
    /// Parent and project folder IDs as read by Load; Store compares the current IDs against them
    /// to decide whether folder paths must be recalculated.
    /// </summary>
    private int _initialParentPageID;
    private int _initialProjectFolderID;
    private string _language2;
    private string _lastEditorName;
    private HashSet<string> _metaKeywords;
    private DateTime _modifyDate;
    private string _name;
    private string _objectID;
    private int _orderPosition;
    private int _parentPageID;
    /// <summary>
    /// Ancestor ID list produced by HierarchyHelper and stored in the ParentPageIDs column.
    /// </summary>
    private string _parentPageIDs;
    private int _projectFolderID;
    /// <summary>
    /// Unparsed settings text from the Settings column; CheckLoadSettings parses it once and then
    /// clears it.
    /// </summary>
    private string _rawSettings;
    private string _remarks;
    private string _responsibleUserSamName;
    private string _responsibleUserSamName2;
    private string _rootFolderName;
    private string _seoKeywords;
    private bool _sitemapFlag;
    private string _targetTarget;
    private string _targetUrl;
    private string _templateFile;
    private int _projectFolderTemplatePageID;
    private bool _projectFolderAddNewArticleOnNewPage;
    private string _title;
    public const string TreePathSeparator = " » ";
    private const string MetaContentLanguageAttributeName = "meta_contentlanguage";

    protected PageType _type;

    /// <summary>
    /// Read from the row by Load. Store writes a fresh GUID to the column but leaves this field as
    /// it is, so it holds the value from the last Load or Reload.
    /// </summary>
    private string _uniqueStoreID;

    /// <summary>
    ///     Ctor. Do not use in code.
    /// </summary>
    internal WebPage(WebPageManager pageManager) : base(pageManager.WebProject)
    {
        // The page starts empty (ID 0) with no parent; Load or the property setters fill it.
        _pageManager = pageManager;
    }

    /// <summary>
    ///     Ctor. Do not use in code.
    /// </summary>
    internal WebPage(WebPage parentPage) : base(parentPage.WebProject)
    {
        _pageManager = parentPage.PageManager;
        // The ParentPage setter also derives the project folder ID and root folder; the next line
        // then replaces that project folder ID with the parent's own ProjectFolderID.
        ParentPage = parentPage;
        _projectFolderID = parentPage.ProjectFolderID;
    }

    /// <summary>
    ///     Ctor. Do not use in code.
    /// </summary>
    internal WebPage(WebProjectFolder parentProjectFolder) : base(parentProjectFolder?.WebProject)
    {
        // A null folder leaves the page without manager and project, and assigning null to
        // ParentPage sets both parent and project folder IDs to 0.
        _pageManager = parentProjectFolder?.PageManager;
        ParentPage = parentProjectFolder;
        _projectFolderID = parentProjectFolder?._id ?? 0;
    }

    /// <summary>
    ///     Do not cache page items (complete articles, paragraphs) in memory.<br />
    ///     Very useful in context of a loop, because the loop then would not bloat up memory.
    /// </summary>
    public bool DontCachePageItems { get; set; }

    public bool IsParentEmpty
    {
        // Zero or a negative value means the page has no parent, which is also one of the
        // conditions IsProjectFolder treats as a folder.
        get { return _parentPageID <= 0; }
    }

    string IArticleLike.AreaName
    {
        get { return null; }
    }

    public StringObjectDictionary Values
    {
        get
        {
            // The first read loads only this page's own attributes and clones them as the baseline
            // for storeFieldValues; later reads return the same dictionary, so edits to it are
            // kept until the next Store.
            if (_values == null)
            {
                _values = loadFieldValues(withInherited: false);
                _initialValues = (StringObjectDictionary)_values.Clone();
            }

            return _values;
        }
    }

    IArticleStyleLike IArticleLike.Style
    {
        // Style and StyleSafe both return the page template's style; a missing template yields
        // null in both.
        get { return ((IDynamicDialogPartProvider)this).ArticleStyle; }
    }

    IArticleStyleLike IArticleLike.StyleSafe
    {
        get { return ((IDynamicDialogPartProvider)this).ArticleStyle; }
    }

    internal StringObjectDictionary ValuesWithInherited
    {
        // Reloaded on every read and never cached or stored, so changes made to the returned
        // dictionary are lost.
        get { return loadFieldValues(withInherited: true); }
    }

    public virtual bool IsProjectFolder
    {
        // True for an explicit folder type, or for any stored page lacking a parent, lacking a
        // project folder, or naming itself as its project folder. Example: ID 7, parent 3, project
        // folder 7 gives true; an empty page of type Page gives false because IsEmpty
        // short-circuits the second part.
        get { return _type == PageType.ProjectFolder || (!IsEmpty && (_parentPageID <= 0 || _projectFolderID <= 0 || _projectFolderID == _id)); }
    }

    public virtual bool IsPage
    {
        get { return !IsProjectFolder; }
    }

    public bool IsParentPageAProjectFolder
    {
        // When no project folder resolves, the null-propagated ID is compared with an int and the
        // result is false.
        get { return ProjectFolder?.ID == ParentPageID; }
    }

    public string DebugInfo { get; set; }

    public virtual WebProjectFolder ProjectFolder
    {
        // The getter looks the folder up by ID on each call; the setter stores only the ID, 0 for
        // null, and does not touch the parent or root folder.
        get { return _pageManager?.GetProjectFolderByID(ProjectFolderID); }
        set { _projectFolderID = value?.ID ?? 0; }
    }

    public WebPage ParentPage
    {
        // Resolved from the ID on every read, so the page object returned reflects whatever the
        // page manager holds for that ID.
        get { return _pageManager?.GetPageByID(_parentPageID); }
        set
        {
            // Detaching from a parent also detaches from the project folder; the root folder then
            // becomes null and RootFolderName reports "/".
            if (value == null)
            {
                _parentPageID = 0;
                _projectFolderID = 0;
            }
            else
            {
                _parentPageID = value.ID;
                // A folder parent becomes the project folder; a normal parent passes on its own.
                // Example: folder ID 5 gives 5; page ID 12 lying in folder 5 also gives 5.
                _projectFolderID = value is WebProjectFolder || value.IsProjectFolder ? value.ID : value._projectFolderID;
            }

            // Calculate path
            _rootFolderName = calculateRootFolderFromParentPage(value);
        }
    }

    public WebPage ParentPageOrProjectFolder
    {
        get
        {
            // Returns the WebProjectFolder object when the parent ID is the folder's ID, so
            // callers get the folder type instead of a plain page; otherwise falls back to
            // ParentPage.
            WebProjectFolder projectFolder = ProjectFolder;
            if (projectFolder.IsNullOrEmpty())
            {
                return ParentPage;
            }

            return projectFolder?.ID == ParentPageID ? projectFolder : ParentPage;
        }
    }

    public int Level
    {
        get
        {
            // Starts at -1 so the page itself counts as level 0. Example: a page without parent
            // gives 0, its child 1, its grandchild 2; each step is a page manager lookup.
            int lev = -1;
            for (WebPage t = this; t != null; t = t.ParentPage)
            {
                lev++;
            }

            return lev;
        }
    }

    public string TreePath
    {
        get
        {
            // Empty strings from Load are turned into null there, so an empty tree path is
            // recalculated here instead of being returned.
            if (_cacheForValueTreePath != null)
            {
                return _cacheForValueTreePath;
            }

            // Names are collected from this page up to the root, skipping null names, then
            // reversed. Example: root "Home", child "Products", this page "Shoes" gives "Home »
            // Products » Shoes".
            StringCollection ts = new();
            WebPage p = this;
            while (p != null)
            {
                if (p._name != null)
                {
                    ts.Add(p._name);
                }

                p = p.ParentPage;
            }

            ts.Reverse();
            string tsr = string.Empty;
            foreach (string s in ts)
            {
                if (tsr.Length > 0)
                {
                    tsr += TreePathSeparator;
                }

                tsr += s;
            }

            _cacheForValueTreePath = tsr;
            return tsr;
        }
    }

    public string ObjectIDUri
    {
        get { return "oid://page/" + ObjectID; }
    }

    public WebPageCollection ChildPages
    {
        get
        {
            // The memory cache is only used while rendering is active; outside rendering every
            // read queries the database, ordered by Position then Name.
            string key = MemCacheHelper.MakeKey("Page.ChildPages", ID);
            WebPageCollection cachedItem = RenderEngineState.IsRenderingActive ? WebProject?.Context?.CachingEnvironment?.MemCacheManager?.GetData(key) as WebPageCollection : null;
            if (cachedItem != null)
            {
                return cachedItem;
            }

            DataTable table = WebProject?.DataQuerier?.ExecuteTable($"SELECT * FROM [Page] WHERE [ParentPageID]={ID} ORDER BY [Position], [Name]", new DataCacheInformation("Page"));
            WebPageCollection pages = table == null ? new WebPageCollection() : new WebPageCollection();
            if (table != null)
            {
                foreach (DataRow row in table.Rows)
                {
                    // Each row becomes a new page from the page manager; rows that load into an
                    // empty page (ID 0 or less) are left out of the collection.
                    WebPage page = _pageManager?.FactorNewPage();
                    page?.Load(row);
                    if (!page.IsNullOrEmpty())
                    {
                        pages.Add(page);
                    }
                }
            }

            if (RenderEngineState.IsRenderingActive)
            {
                WebProject?.Context?.CachingEnvironment?.MemCacheManager?.SetData(key, pages);
            }

            return pages;
        }
    }

    public List<WebAttribute> Attributes
    {
        // Only this page's own attributes; an empty list is returned when the page has no project.
        get { return WebProject?.AttributeManager.GetAttributes(this) ?? new List<WebAttribute>(); }
    }

    public List<WebPagePermission> Permissions
    {
        get
        {
            if (WebProject == null)
            {
                return new List<WebPagePermission>();
            }

            // A new list of new permission objects is built on every read, so changes to them
            // affect nothing until each is stored.
            DataTable table = WebProject.DataQuerier?.ExecuteTable(
                @"SELECT *
                    FROM [Permission]
                    WHERE [PageID]=@PageID
                    ORDER BY [UserGroupID]"
                , WebProject.DataQuerier.CreateParameterCollection(WebProject.DataQuerier.CreateParameter("@PageID", ID))
                , new DataCacheInformation("Permission"));
            List<WebPagePermission> collection = new();
            if (table != null)
            {
                foreach (DataRow row in table.Rows)
                {
                    WebPagePermission perm = new(WebProject);
                    perm.Load(row);
                    collection.Add(perm);
                }
            }

            return collection;
        }
    }

    public List<WebPagePermission> CumulatedEffectivePermissions
    {
        get
        {
            // Step 1: Add page permissions and entailed ones from the parent pages

            // Cumulate
            List<WebPagePermission> resultCollection = new();
            // User groups seen at any level so far, including groups whose permission was not
            // taken into the result.
            List<int> addedUserGroups = new();
            WebPage currentPage = this;
            int counter = 0;
            while (currentPage != null)
            {
                foreach (WebPagePermission perm in currentPage.Permissions)
                {
                    WebPagePermission permLocal = perm;
                    bool include;
                    // Every permission of the page itself is included. A parent's permission is
                    // added only when it is entailed, its user group has not appeared at a lower
                    // level, and no result entry has the same ID or group. Example: page grants
                    // group 2; parent grants entailed groups 2 and 3; grandparent grants entailed
                    // group 3: the result holds the page's group 2 and the parent's group 3.
                    if (counter == 0)
                    {
                        include = true;
                    }
                    else if (addedUserGroups.Contains(permLocal.UserGroupID))
                    {
                        include = false;
                    }
                    else if (perm.Entail && resultCollection.Find(a => a.ID == permLocal.ID || a.UserGroupID == permLocal.UserGroupID) == null)
                    {
                        include = true;
                    }
                    else
                    {
                        include = false;
                    }

                    // The group is marked even when excluded, so a closer non-entailed permission
                    // shadows entailed permissions for that group further up the tree.
                    addedUserGroups.Add(permLocal.UserGroupID);
                    if (include)
                    {
                        resultCollection.Add(perm);
                    }
                }

                counter++;
                // Walks via ParentPageOrProjectFolder, so the project folder's permissions are
                // visited when it is the direct parent.
                currentPage = currentPage.ParentPageOrProjectFolder;
            }

            return new List<WebPagePermission>(resultCollection);
        }
    }

    public string Excerpt
    {
        get
        {
            // Null fields become empty text in the concatenation, so the result always ends in a
            // space and holds five space-separated parts.
            return string.Empty + _name + " " + _title + " " + _description + " " + _targetUrl + " " + _templateFile + " ";
        }
    }

    public int ParentPageID
    {
        get { return _parentPageID; }
    }

    public PageBuildState OutputBuildState { get; internal set; }

    public PageBuildState PreviewBuildState { get; internal set; }

    public PageBuildState PreviewDelayedBuildState { get; internal set; }

    public string ObjectID
    {
        get { return _objectID; }
        set { _objectID = value; }
    }

    /// <summary>
    /// Write-only setters used by deep copy to stamp the copy with a new creation date and creator.
    /// </summary>
    private DateTime CreateDate
    {
        set { _createDate = value; }
    }

    public virtual DateTime ModifyDate
    {
        get { return _modifyDate; }
        set { _modifyDate = value; }
    }

    private string CreatorName
    {
        set { _creatorName = value; }
    }

    /// <summary>
    ///     Title (real) of PageID
    /// </summary>
    public string Title
    {
        get { return _title; }
        set { _title = value; }
    }

    public string Description
    {
        get { return _description; }
        set { _description = value; }
    }

    public string FileName
    {
        get { return _fileName; }
        set { _fileName = value; }
    }

    public string FileType
    {
        get { return _fileType; }
        set { _fileType = value; }
    }

    public string RawSettings
    {
        // Returns empty once CheckLoadSettings has consumed the text.
        get { return _rawSettings ?? string.Empty; }
    }

    public string FolderName
    {
        get
        {
            string folderName = _folderName;
            // Trailing slashes are removed only for values longer than one character. Example:
            // "news/" gives "news", "/" stays "/", "a//" gives "a". Store writes the raw field,
            // not this trimmed value.
            if (string.IsNullOrEmpty(folderName) || folderName.Length <= 1 || !folderName.EndsWith("/"))
            {
                return folderName;
            }

            return folderName.TrimEnd('/');
        }
        set { _folderName = value; }
    }

    public string Language2
    {
        // Null stays null, an empty value falls back to the current culture's language, any other
        // value is lower-cased. Load fills the field from the page attribute, which already
        // applies the same fallback.
        get { return _language2 == null ? null : _language2.Length == 0 ? calculateFallBackLanguage2() : _language2.ToLowerInvariant(); }
        set { _language2 = value?.ToLowerInvariant(); }
    }

    public string RootFolderName
    {
        get
        {
            // An empty root folder reads as "/", and a relative one is combined onto "/"; Store
            // writes the raw field.
            if (string.IsNullOrEmpty(_rootFolderName))
            {
                return "/";
            }

            return _rootFolderName.StartsWith("/") ? _rootFolderName : ZspPathHelper.CombineVirtual("/", _rootFolderName);
        }
        set { _rootFolderName = value; }
    }

    public string TargetUrl
    {
        get { return _targetUrl; }
        set { _targetUrl = value; }
    }

    public string TargetTarget
    {
        get { return _targetTarget; }
        set { _targetTarget = value; }
    }

    public bool TargetNoFollow
    {
        get
        {
            // The value lives in the settings text, so pending raw settings must be parsed first;
            // otherwise a later parse would overwrite a value assigned here.
            CheckLoadSettings();
            return _targetNoFollow;
        }
        set
        {
            CheckLoadSettings();
            _targetNoFollow = value;
        }
    }

    public string TemplateFile
    {
        get { return _templateFile; }
        set { _templateFile = value; }
    }

    public bool AlwaysBuild
    {
        get { return _alwaysBuild; }
        set { _alwaysBuild = value; }
    }

    public DateTime ExpirationDate
    {
        get { return _expirationDate; }
        set { _expirationDate = value; }
    }

    public string SeoKeywords
    {
        get { return _seoKeywords; }
        set { _seoKeywords = value; }
    }

    public string[] MetaKeywords
    {
        get
        {
            // Loaded from the database on first access. The setter also loads first so the
            // baseline exists for the diff in storeMetaKeywords; duplicates collapse into the set
            // and null or empty input clears all keywords.
            checkLoadMetaKeywords();
            return (_metaKeywords ?? new HashSet<string>()).ToArray();
        }
        set
        {
            checkLoadMetaKeywords();
            _metaKeywords = value == null || value.Length <= 0 ? new HashSet<string>() : value.ToHashSet();
        }
    }

    public string GetAreaCssClass(string areaName)
    {
        // Each area gets its own key, "areaCssClass." followed by the area name; the inline CSS
        // accessors below use the "areaInlineCss." prefix the same way.
        return DynamicSettings?["areaCssClass." + areaName];
    }

    public void SetAreaCssClass(string areaName, string cssClass)
    {
        if (DynamicSettings is null)
        {
            return;
        }

        DynamicSettings["areaCssClass." + areaName] = cssClass;
    }

    public string GetAreaInlineCss(string areaName)
    {
        return DynamicSettings?["areaInlineCss." + areaName];
    }

    public void SetAreaInlineCss(string areaName, string inlineCss)
    {
        if (DynamicSettings is null)
        {
            return;
        }

        DynamicSettings["areaInlineCss." + areaName] = inlineCss;
    }

    public DateTime DatePublished
    {
        // Stored as invariant-culture text; when the entry is null, Convert.ToDateTime yields
        // DateTime.MinValue.
        get { return Convert.ToDateTime(DynamicSettings?["DatePublished"], System.Globalization.CultureInfo.InvariantCulture); }
        set
        {
            if (DynamicSettings is null)
            {
                return;
            }

            DynamicSettings["DatePublished"] = value.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }
    }

    public WebPageManager PageManager
    {
        // Falls back to the project's page manager and throws when neither is available.
        get { return _pageManager ?? WebProject?.PageManager ?? throw new Exception("Web Project Page Manager not found."); }
        set { _pageManager = value; }
    }

    /// <summary>
    ///     Returns the title or - if empty - the name of the page.
    /// </summary>
    public string TitleOrName
    {
        get { return !string.IsNullOrEmpty(_title) ? _title : _name; }
    }

    /// <summary>
    ///     Alternate key for main navigation (true = show the page in the main navigation).
    /// </summary>
    public bool SitemapFlag
    {
        get { return _sitemapFlag; }
        set { _sitemapFlag = value; }
    }

    /// <summary>
    ///     Convenience property to mark a page as a temporary record in memory, not in the database.
    /// </summary>
    public bool IsTemporaryInMemoryOnly
    {
        // True assigns a fixed positive ID so IsEmpty becomes false; false sets the ID back to 0,
        // which makes the next Store insert a new row.
        set { _id = value ? 999999 : 0; }
    }

    public int CompareTo(object obj)
    {
        // Any argument that is not a WebPage becomes null and compares as -1.
        return CompareTo(obj as WebPage);
    }

    /// <summary>
    /// Pages with equal IDs compare as 0; otherwise they are ordered by position, then by ID. A null
    /// page sorts after this one.
    /// </summary>
    public int CompareTo(WebPage other)
    {
        if (other == null)
        {
            return -1; // already asserted that this != null
        }

        // Equal IDs compare equal whatever their positions, so two unsaved pages with ID 0 are
        // also equal. Otherwise position decides, then ID. Example: positions 10 and 20 give -1;
        // equal positions with IDs 4 and 9 give -1.
        if (_id.CompareTo(other._id) == 0)
        {
            return 0;
        }

        int diff = _orderPosition.CompareTo(other._orderPosition);
        return diff != 0 ? diff : _id.CompareTo(other._id);
    }

    public bool Equals(WebPage other)
    {
        // Equality follows CompareTo, so it depends only on the ID.
        return CompareTo(other) == 0;
    }

    int IHierarchy.HierarchyItemID
    {
        get { return ID; }
    }

    string IHierarchy.HierarchyItemTypeName
    {
        get { return "WP"; }
    }

    int IHierarchy.ParentHierarchyItemID
    {
        // Derived from ParentPageOrProjectFolder, with 0 when the page has no parent.
        get { return ((IHierarchy)this).ParentHierarchyItem?.HierarchyItemID ?? 0; }
    }

    IHierarchy[] IHierarchy.ChildHierarchyItems
    {
        get
        {
            List<IHierarchy> hItems = new();
            // Children come from the ChildPages query, so the memory cache applies here while
            // rendering.
            hItems.AddRange(ChildPages.ToArray());
            return hItems.ToArray();
        }
    }

    IHierarchy IHierarchy.ParentHierarchyItem
    {
        get { return ParentPageOrProjectFolder; }
    }

    void IHierarchy.SetAndStoreNewParent(IHierarchy parent)
    {
        // The new parent is looked up by its hierarchy ID. After the ParentPage setter runs, the
        // project folder is set again from the parent's Type: a normal page passes on its folder,
        // a folder becomes the folder, and any other type throws before anything is stored.
        WebPage p = WebProject?.PageManager.GetPageByID(parent?.HierarchyItemID ?? 0);
        ParentPage = p;
        if (p != null)
        {
            _projectFolderID = p.Type switch
                {
                    PageType.Page => p.ProjectFolderID,
                    PageType.ProjectFolder => p.ID,
                    _ => throw new ArgumentOutOfRangeException(),
                }
                ;
        }

        // Storing with a changed parent ID makes Store recalculate folders for this page and its
        // children.
        Store(StoreInformation.All);
    }

    string IHierarchy.ParentHierarchyIDs
    {
        get { return _parentPageIDs; }
    }

    void IHierarchy.RecalculateParentHierarchyIDs()
    {
        // Writes only the ParentPageIDs column instead of running a full Store, and then aligns
        // the project folder with the parent's, again with a single-column update.
        string s = HierarchyHelper.RecalculateParentHierarchyIDs(this);
        _parentPageIDs = s;
        WebProject?.DataQuerier?.ExecuteNonQuery(
            @"UPDATE [Page] SET [ParentPageIDs]=@IDs WHERE [ID]=@ID"
            , WebProject.DataQuerier.CreateParameterCollection(WebProject.DataQuerier.CreateParameter("@IDs", s), WebProject.DataQuerier.CreateParameter("@ID", ID))
            , new DataCacheInformation("Page"));
        WebPage p = ParentPage;
        if (p != null && p.ProjectFolderID != ProjectFolderID)
        {
            ProjectFolderID = p.ProjectFolderID;
            WebProject?.DataQuerier?.ExecuteNonQuery(
                $@"UPDATE [Page]
                    SET [ProjectFolderID]={ProjectFolderID}
                    WHERE [ID]={ID}"
                , new DataCacheInformation("Page"));
        }
    }

    public void StoreOrderPosition(OrderPositionStoreInformation information)
    {
        // Does nothing on read-only projects; a missing StoreInformation inside the order-position
        // information defaults to StoreInformation.All.
        if (WebProject?.ReadOnlyMode == ReadOnlyMode.Writable)
        {
            OrderPositionHelper.SafeStoreOrderPosition(information, delegate { doStoreOrderPosition((StoreInformation)information.StoreInformation ?? StoreInformation.All); });
        }
    }

    public int OrderPosition
    {
        get { return _orderPosition; }
        set { _orderPosition = value; }
    }

    public string UniqueStoreID
    {
        get { return _uniqueStoreID; }
    }

    public int ParentID
    {
        get { return ParentPageID; }
    }

    public void SetParentPageId(int id)
    {
        _parentPageID = id;
    }

    public int ProjectFolderID
    {
        get { return _projectFolderID; }
        set { _projectFolderID = value; }
    }

    public override void Load(DataRow row)
    {
        DBHelper.ReadField(out _id, row?["ID"]);
        DBHelper.ReadField(out _uniqueStoreID, row?["UniqueStoreID"]);
        DBHelper.ReadField(out _projectFolderID, row["ProjectFolderID"]);
        DBHelper.ReadField(out _parentPageIDs, row["ParentPageIDs"]);
        DBHelper.ReadField(out _parentPageID, row["ParentPageID"]);
        // Baselines for the changed-parent and changed-folder checks in Store.
        _initialParentPageID = _parentPageID;
        _initialProjectFolderID = _projectFolderID;
        // The build states and the page type are stored as integers and cast back to their enums.
        DBHelper.ReadField(out int i, row["BuildState"]);
        OutputBuildState = (PageBuildState)i;
        DBHelper.ReadField(out i, row["PreviewBuildState"]);
        PreviewBuildState = (PageBuildState)i;
        DBHelper.ReadField(out i, row["PreviewDelayedBuildState"]);
        PreviewDelayedBuildState = (PageBuildState)i;
        DBHelper.ReadField(out i, row["Type"]);
        _type = (PageType)i;
        DBHelper.ReadField(out _orderPosition, row["Position"]);
        DBHelper.ReadField(out _objectID, row["ObjectID"]);
        DBHelper.ReadField(out _createDate, row["DateCreated"]);
        DBHelper.ReadField(out _modifyDate, row["DateChanged"]);
        DBHelper.ReadField(out _creatorName, row["Creator"]);
        DBHelper.ReadField(out _lastEditorName, row["LastEditor"]);
        DBHelper.ReadField(out _currentEditorName, row["CurrentEditor"]);
        DBHelper.ReadField(out _isActive, row["Active"]);
        DBHelper.ReadField(out _activeBegin, row["ActiveBegin"]);
        DBHelper.ReadField(out _activeEnd, row["ActiveEnd"]);
        DBHelper.ReadField(out _isVisible, row["Visible"]);
        DBHelper.ReadField(out _hideInTree, row["HideInTree"]);
        DBHelper.ReadField(out _name, row["Name"]);
        DBHelper.ReadField(out _title, row["Title"]);
        DBHelper.ReadField(out _description, row["Description"]);
        DBHelper.ReadField(out _fileName, row["FileName"]);
        DBHelper.ReadField(out _fileType, row["FileType"]);
        DBHelper.ReadField(out _folderName, row["Folder"]);
        DBHelper.ReadField(out _rootFolderName, row["RootFolder"]);
        DBHelper.ReadField(out _targetUrl, row["TargetUrl"]);
        DBHelper.ReadField(out _targetTarget, row["TargetTarget"]);
        DBHelper.ReadField(out _templateFile, row["Template"]);
        DBHelper.ReadField(out _projectFolderTemplatePageID, row["ProjectFolderTemplatePageID"]);
        DBHelper.ReadField(out _projectFolderAddNewArticleOnNewPage, row["ProjectFolderAddNewArticleOnNewPage"]);
        DBHelper.ReadField(out _alwaysBuild, row["AlwaysBuild"]);
        DBHelper.ReadField(out _expirationDate, row["ExpirationDate"]);
        DBHelper.ReadField(out _responsibleUserSamName, row["ResponsibleUserSamName"]);
        DBHelper.ReadField(out _responsibleUserSamName2, row["ResponsibleUserSamName2"]);
        DBHelper.ReadField(out _remarks, row["Remarks"]);
        DBHelper.ReadField(out _seoKeywords, row["SeoKeywords"]);
        DBHelper.ReadField(out _sitemapFlag, row["SitemapFlag"]);
        // These columns exist only when the query that produced the row supplied them; plain
        // SELECT * rows from [Page] leave these cached values untouched.
        if (row.Table.Columns.Contains("TreePath"))
        {
            DBHelper.ReadField(out _cacheForValueTreePath, row["TreePath"]);
            if (string.IsNullOrEmpty(_cacheForValueTreePath))
            {
                _cacheForValueTreePath = null;
            }
        }

        if (row.Table.Columns.Contains("ProjectFolderName"))
        {
            DBHelper.ReadField(out _cacheForValueProjectFolderName, row["ProjectFolderName"]);
        }

        if (row.Table.Columns.Contains("IsReferenced"))
        {
            DBHelper.ReadField(out _cacheForValueIsReferenced, row["IsReferenced"]);
            _cacheAvailableIsReferenced = true;
        }

        // Settings stay as raw text until CheckLoadSettings parses them. Load does not reset
        // _values or _metaKeywords, so lazily loaded copies survive a Reload.
        DBHelper.ReadField(out _rawSettings, row["Settings"]);
        DBHelper.ReadField(out string ds, row["DynamicSettings"]);
        DynamicSettings = LoadDynamicSettings(ds);
        // The language comes from this page's own attribute without inheritance, falling back to
        // the current culture when it is empty.
        _language2 = getLanguageAsAttribute();
    }

    public override bool IsEmpty
    {
        // Pages get a positive ID only after their first insert, so zero or less means unsaved.
        get { return _id <= 0; }
    }

    public int ID
    {
        get { return _id; }
    }

    int IArticleLike.PageID
    {
        get { return _id; }
    }

    string IArticleLike.TypeName
    {
        get { return "Page"; }
    }

    public PageType Type
    {
        get { return _type; }
        set { _type = value; }
    }

    public bool IsActive
    {
        get { return _isActive; }
        set { _isActive = value; }
    }

    public DateTime ActiveBegin
    {
        get { return _activeBegin; }
        set { _activeBegin = value; }
    }

    public DateTime ActiveEnd
    {
        get { return _activeEnd; }
        set { _activeEnd = value; }
    }

    public bool IsVisible
    {
        get { return _isVisible; }
        set { _isVisible = value; }
    }

    public bool HideInTree
    {
        get { return _hideInTree; }
        set { _hideInTree = value; }
    }

    public string Name
    {
        get { return _name; }
        // Every assigned name passes through SanitizePageName, so the stored name can differ from
        // the one set.
        set { _name = WebPageValueCalculationController.SanitizePageName(value); }
    }

    public bool HasUrl
    {
        get { return !string.IsNullOrEmpty(_targetUrl); }
    }

    /// <summary>
    ///     Checks the RowSettings field, and if there is data in it, initializes it (data partition v3).
    /// </summary>
    protected void CheckLoadSettings()
    {
        // Mode change from v3 to v4
        if (!string.IsNullOrEmpty(_rawSettings))
        {
            // The field is cleared before parsing, so a nested CheckLoadSettings during the load
            // finds it empty and the text is parsed at most once. Store later writes the Settings
            // column from StoreValues, so the parsed values are persisted on the next store.
            string tempRawSettings = _rawSettings;
            _rawSettings = null; // Delete content w/o storing back
            LoadValues(tempRawSettings);
        }
    }

    protected override void Store(DataRow row, StoreInformation storeInformation)
    {
        base.Store(row, storeInformation);
        // Object IDs over 250 characters are replaced by a new GUID and then given the project
        // folder prefix again.
        if (_objectID.Length > 250)
        {
            _objectID = Guid.NewGuid().ToString();
            correctObjectIDPrefix(this);
        }

        row["UniqueStoreID"] = DBHelper.WriteField(Guid.NewGuid()); //Always update this field

        row["ParentPageIDs"] = _parentPageIDs;
        // A parent ID of 0 is written as NULL rather than 0.
        row["ParentPageID"] = _parentPageID == 0 ? DBNull.Value : DBHelper.WriteField(_parentPageID);
        row["ProjectFolderID"] = DBHelper.WriteField(_projectFolderID);
        row["BuildState"] = DBHelper.WriteField((int)OutputBuildState);
        row["PreviewBuildState"] = DBHelper.WriteField((int)PreviewBuildState);
        row["PreviewDelayedBuildState"] = DBHelper.WriteField((int)PreviewDelayedBuildState);
        row["Type"] = DBHelper.WriteField(_type);
        row["Position"] = DBHelper.WriteField(_orderPosition);
        row["ObjectID"] = DBHelper.WriteField(_objectID);
        // Creation date and creator are filled only when missing, so the first store stamps them
        // and later stores keep them; modify date and last editor are renewed on every store and
        // the current editor is cleared.
        if (_createDate <= DateTime.MinValue)
        {
            _createDate = DateTime.Now;
        }

        if (string.IsNullOrEmpty(_creatorName))
        {
            _creatorName = WebProject.SettingsGeneral.CurrentUserSamName;
        }

        row["DateCreated"] = DBHelper.WriteField(_createDate);
        _modifyDate = DateTime.Now;
        row["DateChanged"] = DBHelper.WriteField(_modifyDate);
        row["Creator"] = DBHelper.WriteField(_creatorName);
        _lastEditorName = WebProject.SettingsGeneral.CurrentUserSamName;
        row["LastEditor"] = DBHelper.WriteField(WebProject.SettingsGeneral.CurrentUserSamName);
        _currentEditorName = string.Empty;
        row["CurrentEditor"] = DBHelper.WriteField(_currentEditorName);
        row["Active"] = DBHelper.WriteField(_isActive);
        row["ActiveBegin"] = DBHelper.WriteField(_activeBegin);
        row["ActiveEnd"] = DBHelper.WriteField(_activeEnd);
        row["Visible"] = DBHelper.WriteField(_isVisible);
        row["HideInTree"] = DBHelper.WriteField(_hideInTree);
        row["Name"] = DBHelper.WriteField(_name);
        row["Title"] = DBHelper.WriteField(_title);
        row["Description"] = DBHelper.WriteField(_description);
        row["FileName"] = DBHelper.WriteField(_fileName);
        row["FileType"] = DBHelper.WriteField(_fileType);
        row["Folder"] = DBHelper.WriteField(_folderName);
        row["RootFolder"] = DBHelper.WriteField(_rootFolderName);
        row["TargetUrl"] = DBHelper.WriteField(_targetUrl);
        row["TargetTarget"] = DBHelper.WriteField(_targetTarget);
        row["Template"] = DBHelper.WriteField(_templateFile);
        row["ProjectFolderTemplatePageID"] = DBHelper.WriteField(_projectFolderTemplatePageID);
        row["ProjectFolderAddNewArticleOnNewPage"] = DBHelper.WriteField(_projectFolderAddNewArticleOnNewPage);
        row["AlwaysBuild"] = DBHelper.WriteField(_alwaysBuild);
        row["ExpirationDate"] = DBHelper.WriteField(_expirationDate);
        row["ResponsibleUserSamName"] = DBHelper.WriteField(_responsibleUserSamName);
        row["ResponsibleUserSamName2"] = DBHelper.WriteField(_responsibleUserSamName2);
        row["Remarks"] = DBHelper.WriteField(_remarks);
        row["SeoKeywords"] = DBHelper.WriteField(_seoKeywords);
        row["SitemapFlag"] = DBHelper.WriteField(_sitemapFlag);
        row["Settings"] = DBHelper.WriteField(StoreValues());
        row["DynamicSettings"] = DBHelper.WriteField(StoreDynamicSettings(DynamicSettings));
    }

    public override void Store(StoreInformation storeInformation)
    {
        if (WebProject?.ReadOnlyMode == ReadOnlyMode.Writable)
        {
            // Runs only on writable projects, and sanitizes the values before anything else.
            new WebPageValueCalculationController(WebProject).Sanitize(new()
                {
                    CalculationContext = WebPageValueCalculationContext.Object,
                    ElementToEdit = this,
                }
            );
            // For a new page this derives the root folder, project folder and object ID prefix
            // from the parent without storing; since the page is still empty it skips the
            // ParentPageIDs update.
            if (IsEmpty)
            {
                RecalculateFolders(false, false, storeInformation);
            }

            // Captured before the insert assigns an ID; only the AfterStore check for normal pages
            // receives it.
            bool isNew = IsEmpty;
            base.Store(storeInformation);
            correctObjectIDPrefix(this);
            if (_type == PageType.ProjectFolder)
            {
                if (storeInformation?.MustCheckDependencies ?? true)
                {
                    WebProject.DependencyManager.CheckDependencies(this as WebProjectFolder, DependencyCheckMode.BeforeStore, storeInformation);
                }
            }
            else
            {
                if (storeInformation?.MustCheckDependencies ?? true)
                {
                    WebProject.DependencyManager.CheckDependencies(this, DependencyCheckMode.BeforeStore, storeInformation);
                }
            }

            // For a new page the query on ID 0 finds no stored page, and Update writes the
            // generated ID back into _id through the ref parameter; storeFieldValues and
            // storeMetaKeywords then use that ID.
            using (IAdoNetUpdater up = WebProject.DataQuerier?.CreateUpdater())
            {
                up?.Open(new DataCacheInformation("Page"), $"SELECT * FROM [Page] WHERE [ID]={_id}");
                DataRow row = up?.CheckGetOrAddNewRow();
                Store(row, storeInformation);
                up?.Update(ref _id, "Page");
                storeFieldValues();
                storeMetaKeywords();
                if (_type == PageType.ProjectFolder)
                {
                    // Only project folders persist their language as an attribute.
                    setLanguageAsAttribute(_language2);
                }
            }

            // If both the parent and the project folder changed, the recalculation runs twice. The
            // initial IDs are not reset here, so later stores on the same instance repeat it until
            // the page is loaded again.
            if (_parentPageID != _initialParentPageID)
            {
                RecalculateFolders(true, false, storeInformation);
            }

            if (_projectFolderID != _initialProjectFolderID)
            {
                RecalculateFolders(true, false, storeInformation);
            }

            if (Type == PageType.ProjectFolder)
            {
                if (storeInformation?.MustCheckDependencies ?? true)
                {
                    WebProject.DependencyManager.CheckDependencies(this as WebProjectFolder, DependencyCheckMode.AfterStore, storeInformation);
                }
            }
            else
            {
                if (storeInformation?.MustCheckDependencies ?? true)
                {
                    WebProject.DependencyManager.CheckDependencies(this, DependencyCheckMode.AfterStore, storeInformation, isNew);
                }
            }

            // Both the project and the page's project folder are flagged as needing a rebuild
            // after any stored change.
            WebProject.BuildStateModified = true;
            WebProjectFolder projectFolder = ProjectFolder;
            if (!projectFolder.IsNullOrEmpty())
            {
                projectFolder.BuildStateModified = true;
            }

            // Announce url rewriting fac
            new UrlRewritingPageChangeController(WebProject).NotifyPageStored(this);

            // Informs the cached attribute controller that data changed outside it.
            CachedWebAttributeControllerFactory.Get(WebProject).NotifySomethingOutsideChanged();
        }
    }

    public void StoreDynamicSettingsToDB()
    {
        // Writes only the DynamicSettings column, without the sanitizing, read-only check,
        // timestamps or dependency checks that Store performs.
        WebProject.DataQuerier?.ExecuteNonQuery(
            "UPDATE [Page] SET [DynamicSettings]=@DS WHERE [ID]=@ID",
            WebProject.DataQuerier.CreateParameterCollection(
                WebProject.DataQuerier.CreateParameter("@DS", StoreDynamicSettings(DynamicSettings)),
                WebProject.DataQuerier.CreateParameter("@ID", ID)
            ),
            new DataCacheInformation("Page")
        );
    }

    private void doStoreOrderPosition(StoreInformation storeInformation)
    {
        if (IsEmpty)
        {
            throw new ZpRuntimeBusinessLogicException("This function should only be called for non-empty objects.");
        }

        // A full Store runs first, then the position dependency checks and a separate update that
        // writes Position together with a new UniqueStoreID in 32-digit GUID form.
        Store(storeInformation);

        if (Type == PageType.ProjectFolder)
        {
            if (storeInformation?.MustCheckDependencies ?? true)
            {
                WebProject.DependencyManager.CheckDependenciesPosition(this as WebProjectFolder, DependencyCheckMode.BeforeStore, storeInformation);
            }
        }
        else
        {
            if (storeInformation?.MustCheckDependencies ?? true)
            {
                WebProject.DependencyManager.CheckDependenciesPosition(this, DependencyCheckMode.BeforeStore, storeInformation);
            }
        }

        WebProject?.DataQuerier?.ExecuteNonQuery(
            $"UPDATE [Page] SET [UniqueStoreID]=@U, [Position]={_orderPosition} WHERE [ID]={_id}"
            , WebProject.DataQuerier.CreateParameterCollection(WebProject.DataQuerier.CreateParameter("@U", Guid.NewGuid().ToString("N")))
            , new DataCacheInformation("Page")
        );

        if (Type == PageType.ProjectFolder)
        {
            if (storeInformation?.MustCheckDependencies ?? true)
            {
                WebProject.DependencyManager.CheckDependenciesPosition(this as WebProjectFolder, DependencyCheckMode.AfterStore, storeInformation);
            }
        }
        else
        {
            if (storeInformation?.MustCheckDependencies ?? true)
            {
                WebProject.DependencyManager.CheckDependenciesPosition(this, DependencyCheckMode.AfterStore, storeInformation);
            }
        }

        WebProject.BuildStateModified = true;
        // The null-conditional assignment is skipped when the page has no project folder.
        ProjectFolder?.BuildStateModified = true;
    }

    public override void Delete(StoreInformation storeInformation)
    {
        WebProject project = WebProject;
        if (project != null && project.ReadOnlyMode == ReadOnlyMode.Writable)
        {
            // For an empty page only the base deletion runs. Otherwise dependent data is removed
            // in a fixed order: attributes, permissions, articles, paragraph columns, paragraphs,
            // containers, then child pages recursively, and only then the page row between the
            // dependency checks.
            base.Delete(storeInformation);
            if (!IsEmpty)
            {
                // Cancellation is checked before each item; a cancel part way through leaves the
                // items already deleted removed.
                storeInformation?.Cancelable?.CheckThrowCancel();
                foreach (WebAttribute current in Attributes)
                {
                    storeInformation?.Cancelable?.CheckThrowCancel();
                    current.Delete(storeInformation);
                }

                foreach (WebPagePermission perm in Permissions)
                {
                    storeInformation?.Cancelable?.CheckThrowCancel();
                    perm.Delete(storeInformation);
                }

                foreach (WebArticle article in WebProject.PageManager.GetArticles(this, PageActiveMode.All))
                {
                    storeInformation?.Cancelable?.CheckThrowCancel();
                    article.Delete(storeInformation);
                }

                foreach (WebParagraphColumn column in WebProject.ParagraphColumnManager.GetParagraphColumnsForPage(ID))
                {
                    storeInformation?.Cancelable?.CheckThrowCancel();
                    column.Delete(storeInformation);
                }

                foreach (WebParagraph paragraph in WebProject.ParagraphManager.BruteGetParagraphsForPage(ID))
                {
                    storeInformation?.Cancelable?.CheckThrowCancel();
                    paragraph.Delete(storeInformation);
                }

                foreach (WebContainer container in WebProject.ContainerManager.GetContainersForPage(ID))
                {
                    storeInformation?.Cancelable?.CheckThrowCancel();
                    container.Delete(storeInformation);
                }

                foreach (WebPage child in _pageManager.GetPageChildPages(this, PageActiveMode.All, PageVisibleMode.All))
                {
                    storeInformation?.Cancelable?.CheckThrowCancel();
                    child.Delete(storeInformation);
                }

                storeInformation?.Cancelable?.CheckThrowCancel();
                if (Type == PageType.ProjectFolder)
                {
                    if (storeInformation?.MustCheckDependencies ?? true)
                    {
                        WebProject.DependencyManager.CheckDependencies(this as WebProjectFolder, DependencyCheckMode.BeforeDelete, storeInformation);
                    }
                }
                else
                {
                    if (storeInformation?.MustCheckDependencies ?? true)
                    {
                        WebProject.DependencyManager.CheckDependencies(this, DependencyCheckMode.BeforeDelete, storeInformation);
                    }
                }

                storeInformation?.Cancelable?.CheckThrowCancel();
                WebProject.DataQuerier?.ExecuteNonQuery(
                    @"DELETE
                    FROM [Page]
                    WHERE [ID]=@ID",
                    WebProject.DataQuerier.CreateParameterCollection(WebProject.DataQuerier.CreateParameter("@ID", ID))
                    , new DataCacheInformation("Page"));

                storeInformation?.Cancelable?.CheckThrowCancel();
                if (Type == PageType.ProjectFolder)
                {
                    if (storeInformation?.MustCheckDependencies ?? true)
                    {
                        WebProject.DependencyManager.CheckDependencies(this as WebProjectFolder, DependencyCheckMode.AfterDelete, storeInformation);
                    }
                }
                else
                {
                    if (storeInformation?.MustCheckDependencies ?? true)
                    {
                        WebProject.DependencyManager.CheckDependencies(this, DependencyCheckMode.AfterDelete, storeInformation);
                    }
                }

                // Announce url rewriting fac
                new UrlRewritingPageChangeController(WebProject).NotifyPageDeleted(this);

                CachedWebAttributeControllerFactory.Get(WebProject).NotifySomethingOutsideChanged();
            }
        }
    }

    public override bool Validate(bool throwOnInvalid = true)
    {
        if (!base.Validate(throwOnInvalid))
        {
            return false;
        }

        // The active range is only checked when both dates are valid for DateTimeHelper, and the
        // checks run in order, so the first failure decides the exception or false.
        if (DateTimeHelper.IsDateValid(_activeBegin) && DateTimeHelper.IsDateValid(_activeEnd) && ActiveBegin > ActiveEnd)
        {
            if (throwOnInvalid)
            {
                throw new ValidationException(Resources.InvalidActiveStartEnd);
            }

            return false;
        }

        // The object ID must not be used by any other page, with this page's ID excluded, and must
        // be well formed.
        if (!string.IsNullOrEmpty(_objectID) && _pageManager.IsPageObjectIDInUse(_objectID, ID))
        {
            if (throwOnInvalid)
            {
                throw new ValidationException(Resources.ObjectIDInUse);
            }

            return false;
        }

        if (!string.IsNullOrEmpty(_objectID) && !ProducerStringHelper.IsValidObjectID(_objectID))
        {
            if (throwOnInvalid)
            {
                throw new ValidationException(Resources.InvalidObjectID);
            }

            return false;
        }

        // Validates the trimmed FolderName, with '/' allowed as a separator.
        if (!string.IsNullOrEmpty(FolderName) && !ProducerStringHelper.IsValidDirectoryName(FolderName, '/'))
        {
            if (throwOnInvalid)
            {
                throw new ValidationException(Resources.InvalidFolderName);
            }

            return false;
        }

        if (!string.IsNullOrEmpty(FileName))
        {
            if (!ProducerStringHelper.IsValidFileName(FileName))
            {
                if (throwOnInvalid)
                {
                    throw new ValidationException(Resources.InvalidFileName);
                }

                return false;
            }

            // The path uniqueness check only runs when a file name is set.
            if (_pageManager.HasOtherPagesWithSamePath(this))
            {
                if (throwOnInvalid)
                {
                    throw new ValidationException(Resources.FileExists);
                }

                return false;
            }
        }

        return true;
    }

    public WebAttribute GetAttributeByName(string name)
    {
        // Without a mode the lookup includes inherited attributes from parent pages.
        return GetAttributeByName(name, AttributeSearchMode.SearchInheritance);
    }

    protected WebAttribute GetAttributeByName(string name, AttributeSearchMode searchMode)
    {
        return WebProject?.AttributeManager.GetAttributeByName(this, name, searchMode);
    }

    public void CopyAndStoreDeepFrom(
        WebPage sourcePage,
        WebPage newParentPage,
        StoreInformation storeInformation,
        Action<WebPage> afterCloneAction = null,
        Action<WebPage> beforeStoreAction = null,
        bool copyChildPages = true,
        IProgress progress = null)
    {
        // The first pass copies and stores the tree; the second stores each copy again and
        // recalculates its folders; the final Reload picks up what both passes wrote.
        doCopyAndStoreDeepFrom(sourcePage, newParentPage, progress, storeInformation, afterCloneAction, beforeStoreAction, copyChildPages);
        doCopyAndStoreDeepFromPost(progress, storeInformation, copyChildPages);
        Reload();
    }

    public void RecalculateFolders(bool childrenToo, bool store, StoreInformation storeInformation)
    {
        // Skipped for pages without a parent or folder. Otherwise it recomputes the root folder,
        // adopts the parent's project folder when that is positive, and corrects the object ID
        // prefix.
        WebPage p = ParentPageOrProjectFolder;
        if (!p.IsNullOrEmpty())
        {
            bool changed = false;
            string rf = calculateRootFolderFromParentPage(p);
            if (rf != _rootFolderName)
            {
                _rootFolderName = rf;
                changed = true;
            }

            if (_projectFolderID != p._projectFolderID && p._projectFolderID > 0)
            {
                _projectFolderID = p._projectFolderID;
                changed = true;
            }

            if (correctObjectIDPrefix(this))
            {
                changed = true;
            }

            // Only stores when asked to and something changed; both operands are always evaluated,
            // which gives the same result as &&.
            if (store & changed)
            {
                Store(storeInformation);
            }
        }

        if (!IsEmpty)
        {
            // Recalculate parents
            string ppID = HierarchyHelper.RecalculateParentHierarchyIDs(this);
            // Only stored pages get their ParentPageIDs column updated, and an empty result leaves
            // the column as it is.
            if (!string.IsNullOrEmpty(ppID))
            {
                WebProject.DataQuerier?.ExecuteNonQuery(
                    $"UPDATE [Page] SET [ParentPageIDs]=@IDs WHERE [ID]={ID}",
                    WebProject.DataQuerier.CreateParameterCollection(WebProject.DataQuerier.CreateParameter("@IDs", ppID)),
                    new DataCacheInformation("Page"));
            }
        }

        if (childrenToo)
        {
            foreach (WebPage current in _pageManager.GetPageChildPages(this, PageActiveMode.All, PageVisibleMode.All))
            {
                // Descendants always recurse with store set to true, so every changed page below
                // this one is persisted.
                current.RecalculateFolders(childrenToo: true, store: true, storeInformation);
            }
        }
    }

    public void Reload()
    {
        // Does nothing for an unsaved page; otherwise the row is read again and every loaded field
        // is overwritten.
        if (!IsEmpty)
        {
            DataRow row = WebProject?.DataQuerier?.ExecuteRow(
                @"SELECT *
                FROM [Page]
                WHERE [ID]=@ID",
                WebProject.DataQuerier.CreateParameterCollection(
                    WebProject.DataQuerier.CreateParameter("@ID", _id)),
                new DataCacheInformation("Page"));
            Load(row);
        }
    }

    private WebAttribute GetInheritedAttribute(string index, bool allowNull = false)
    {
        // Unless allowNull is set, a missing attribute becomes a new blank attribute on this page,
        // so GetInheritedAttributeValue returns its Value instead of failing.
        WebAttribute att = GetAttributeByName(index, AttributeSearchMode.SearchInheritance);
        if (allowNull && att == null)
        {
            return null;
        }

        return att ?? new WebAttribute(this);
    }

    public string GetInheritedAttributeValue(string index)
    {
        return GetInheritedAttribute(index)?.Value;
    }

    public string GetUserReadableName()
    {
        return GetUserReadableName(withTypePrefix: true);
    }

    private string GetUserReadableName(bool withTypePrefix)
    {
        // With the prefix the result is the type's enum description followed by the name in „“
        // quotes; without it a null name gives an empty string.
        string n = withTypePrefix
            ? StringHelper.GetEnumDescription(Type, true) + " „" + Name + "“"
            : Name ?? "";
        return n;
    }

    public void ResetID()
    {
        // Makes the page empty again so the next Store inserts a new row.
        _id = 0;
    }

    public void StoreModifyDate(DateTime modifyDate)
    {
        _pageManager.StorePageModifyDate(this, modifyDate);
    }

    public IEnumerable<WebAsset> GetReferredAssets()
    {
        // Gathers the target URL, every attribute value from the deep attribute list and the page
        // template file contents into one text, which is then scanned for asset references.
        StringBuilder sb = new();
        sb.AppendLine(_targetUrl);

        foreach (WebAttribute att in WebProject.AttributeManager.GetAllAttributesDeep(this))
        {
            sb.AppendLine(att.Value);
        }

        Layout layout = WebProject.GetLayout(false);
        foreach (string s in PageTemplateHtmlFileHelper.GetPageTemplateFileContents(this, layout))
        {
            sb.AppendLine(s);
        }

        WebAssetCollection coll = new();
        WebArticleImageController.GetReferedAssets(WebProject, ref coll, sb.ToString(), WebArticleImageController.AssetGetMode.All);
        return coll;
    }

    private static string calculateRootFolderFromParentPage(WebPage parentPage)
    {
        // The parent's root folder plus its folder name; a parent without folder name passes its
        // root on unchanged.
        if (parentPage == null || parentPage.IsNullOrEmpty())
        {
            return null;
        }

        string f = parentPage.RootFolderName;
        if (string.IsNullOrEmpty(parentPage.FolderName))
        {
            return f;
        }

        f = ZspPathHelper.CombineVirtual(f, parentPage.FolderName);
        // One leading slash is removed from a doubled one, so "//news" becomes "/news".
        return f?.StartsWith("//") == true ? f.Remove(0, 1) : f;
    }

    public override void CopyFrom(WebObjectBase source, StoreInformation storeInformation)
    {
        // Copies every field including ID and page manager, so the target stands for the same row
        // until ResetID is called. Keyword sets and value dictionaries are copied into new
        // instances so later edits do not reach the source.
        base.CopyFrom(source, storeInformation);
        if (this != source)
        {
            if (source is WebPage p)
            {
                _pageManager = p._pageManager;
                _uniqueStoreID = p._uniqueStoreID;
                _id = p._id;
                _projectFolderID = p._projectFolderID;
                _parentPageID = p._parentPageID;
                _parentPageIDs = p._parentPageIDs;
                _initialParentPageID = p._initialParentPageID;
                _initialProjectFolderID = p._initialProjectFolderID;
                OutputBuildState = p.OutputBuildState;
                PreviewBuildState = p.PreviewBuildState;
                PreviewDelayedBuildState = p.PreviewDelayedBuildState;
                _type = p._type;
                _orderPosition = p._orderPosition;
                _objectID = p._objectID;
                _createDate = p._createDate;
                _modifyDate = p._modifyDate;
                _creatorName = p._creatorName;
                _lastEditorName = p._lastEditorName;
                _currentEditorName = p._currentEditorName;
                _isActive = p._isActive;
                _activeBegin = p._activeBegin;
                _activeEnd = p._activeEnd;
                _isVisible = p._isVisible;
                _hideInTree = p._hideInTree;
                _name = p._name;
                _title = p._title;
                _description = p._description;
                _fileName = p._fileName;
                _fileType = p._fileType;
                _folderName = p._folderName;
                _rootFolderName = p._rootFolderName;
                _targetUrl = p._targetUrl;
                _targetTarget = p._targetTarget;
                _targetNoFollow = p._targetNoFollow;
                _templateFile = p._templateFile;
                _projectFolderTemplatePageID = p._projectFolderTemplatePageID;
                _projectFolderAddNewArticleOnNewPage = p._projectFolderAddNewArticleOnNewPage;
                _alwaysBuild = p._alwaysBuild;
                _expirationDate = p._expirationDate;
                _responsibleUserSamName = p._responsibleUserSamName;
                _responsibleUserSamName2 = p._responsibleUserSamName2;
                _remarks = p._remarks;
                _seoKeywords = p._seoKeywords;
                SitemapFlag = p.SitemapFlag;
                _cacheAvailableIsReferenced = p._cacheAvailableIsReferenced;
                _rawSettings = p._rawSettings;
                _cacheForValueIsReferenced = p._cacheForValueIsReferenced;
                _cacheForValueTreePath = p._cacheForValueTreePath;
                _cacheForValueProjectFolderName = p._cacheForValueProjectFolderName;
                PrecalculatedChildCount = p.PrecalculatedChildCount;
                DontCachePageItems = p.DontCachePageItems;
                HashSet<string> m = new();
                foreach (string l in p._metaKeywords ?? new HashSet<string>())
                {
                    m.Add(l);
                }

                _metaKeywords = m;

                m = new HashSet<string>();
                foreach (string l in p._initialMetaKeywords ?? new HashSet<string>())
                {
                    m.Add(l);
                }

                _initialMetaKeywords = m;
                _values = p._values == null ? null : new(p._values);
                _initialValues = p._initialValues == null ? null : new(p._initialValues);
                DynamicSettings = new(p.DynamicSettings);
            }
        }
    }

    private void doCopyAndStoreDeepFrom(
        WebPage sourcePage,
        WebPage newParentPage,
        IProgress progress,
        StoreInformation storeInformation,
        Action<WebPage> afterCloneAction,
        Action<WebPage> beforeStoreAction,
        bool copyChildPages)
    {
        ArgumentNullException.ThrowIfNull(sourcePage);
        ArgumentNullException.ThrowIfNull(newParentPage);
        progress?.OnProgress(null, EventArgs.Empty);

        // Clone Data
        CopyFrom(sourcePage, storeInformation);
        // The callback sees the copy while it still carries the source's ID and parent.
        afterCloneAction?.Invoke(this);

        // Set special values
        ResetID();
        // Clearing the parent also clears the project folder ID, which the next line sets from the
        // new parent with the same rule as the ParentPage setter.
        ParentPage = null;
        _projectFolderID = newParentPage is WebProjectFolder || newParentPage.IsProjectFolder ? newParentPage.ID : newParentPage._projectFolderID;
        // Generated from the name while the ID is still 0.
        ObjectID = _pageManager?.GeneratePageObjectID(Name, ID);
        CreateDate = DateTime.Now;
        CreatorName = WebProject.SettingsGeneral.CurrentUserSamName;

        // Store new update1
        beforeStoreAction?.Invoke(this);
        // This first store inserts the copy without a parent, which gives it the ID that the
        // permissions, attributes, containers and child copies below refer to.
        Store(storeInformation);

        // Copy permissions
        foreach (WebPagePermission perm in sourcePage.Permissions)
        {
            // Reuses the permission objects read from the source page; pointing them at the new
            // page ID and resetting their ID makes Store insert them for the copy.
            perm.PageID = ID;
            perm.ResetID();
            perm.Store(storeInformation);
        }

        // Copy attributes
        foreach (WebAttribute attribute in sourcePage.Attributes)
        {
            attribute.PageID = ID;
            // As with permissions, attributes have their ID reset so Store inserts new rows rather
            // than moving the source page's attributes.
            attribute.ResetID();
            attribute.Store(storeInformation);
        }

        // Copy containers (contain paragraphs which contain articles)
        PageCloneController.CopyContainers(sourcePage, this, storeInformation);

        // Copy childpages recursively
        if (copyChildPages)
        {
            // Each child of the source is copied beneath this copy with the same callbacks;
            // progress is reported as each page starts.
            foreach (WebPage childPage in _pageManager?.GetPageChildPages(sourcePage, PageActiveMode.All, PageVisibleMode.All)
                                         ?? new WebPageCollection())
            {
                WebPage newChildPage = _pageManager?.FactorNewPage();
                newChildPage?.doCopyAndStoreDeepFrom(childPage, this, progress, storeInformation, afterCloneAction, beforeStoreAction, copyChildPages: true);
            }
        }

        // The parent is attached only now, and the second store writes it together with the
        // recalculated folders.
        ParentPage = newParentPage;
        beforeStoreAction?.Invoke(this);
        Store(storeInformation);

        // Copy images if copied across web projects
        if (!sourcePage.WebProject.BaseFolderPath.EqualsNoCase(WebProject.BaseFolderPath))
        {
            new UsedAssetsOnPageDeterminationController(sourcePage.WebProject)
                .GetUsedAssets(sourcePage, new Cancelable((a) =>
                    {
                        progress?.OnProgress(this, EventArgs.Empty);
                        return CancelMode.Continue;
                    }
                ))
                .ForEach(delegate(WebAsset asset)
                {
                    if (asset is WebImageAsset a && WebProject.AssetManager.GetAssetByObjectID(asset.ObjectID) == null)
                    {
                        importImageAsset(a, WebProject);
                    }
                });
        }

        _pageManager?.PropagatePageFolders(storeInformation, _parentPageID);

        Reload();
    }

    private static void importImageAsset(WebImageAsset sourceImageAsset, WebProject destinationWebProject)
    {
        // The category is created if needed; the new asset keeps the source's object ID, which is
        // what the lookup before this call checks.
        WebAssetCategory c = BranchesContentImportExport.ReadWrite.ReadModelExtensions.ImageAssetModelExtensions.EnsureCategory(destinationWebProject, sourceImageAsset.CategoryName);
        WebImageAsset destinationImageAsset = new(destinationWebProject)
            {
                Name = sourceImageAsset.Name,
                ObjectID = sourceImageAsset.ObjectID,
                OrderPosition = sourceImageAsset.OrderPosition,
                CategoryID = c.ID,
                UICategoryName = BranchesContentImportExport.ReadWrite.ReadModelExtensions.ImageAssetModelExtensions.NormalizeCategoryName(sourceImageAsset.UICategoryName),
                Description = sourceImageAsset.Description,
            }
        ;
        destinationImageAsset.SetVisualOutputFileName(ImageFileVersion.ContentCopy, sourceImageAsset.GetVisualOutputFileName(ImageFileVersion.ContentCopy));
        destinationImageAsset.SetVisualOutputFileName(ImageFileVersion.WorkingCopy, sourceImageAsset.GetVisualOutputFileName(ImageFileVersion.WorkingCopy));
        destinationImageAsset.SetFileName(ImageFileVersion.Original, sourceImageAsset.GetFileName(ImageFileVersion.Original));
        destinationImageAsset.SetFileName(ImageFileVersion.WorkingCopy, sourceImageAsset.GetFileName(ImageFileVersion.WorkingCopy));
        // Both the original and the working-copy files are copied, replacing any file already at
        // the destination path.
        File.Copy(sourceImageAsset.GetFilePath(ImageFileVersion.Original), destinationImageAsset.GetFilePath(ImageFileVersion.Original), overwrite: true);
        File.Copy(sourceImageAsset.GetFilePath(ImageFileVersion.WorkingCopy), destinationImageAsset.GetFilePath(ImageFileVersion.WorkingCopy), overwrite: true);
        sourceImageAsset.DynamicSettings?.ForEach(cm => destinationImageAsset.DynamicSettings?[cm.Key] = cm.Value);
        destinationImageAsset.Store();
    }

    private void doCopyAndStoreDeepFromPost(IProgress progress, StoreInformation storeInformation, bool copyChildPages)
    {
        progress?.OnProgress(null, EventArgs.Empty);
        // Stores the copy again, recalculates its folders with storing, propagates folders from
        // the parent and reloads, then repeats for the children that the first pass created under
        // this copy.
        Store(storeInformation);
        RecalculateFolders(childrenToo: false, store: true, storeInformation);
        _pageManager?.PropagatePageFolders(storeInformation, _parentPageID);
        Reload();

        if (copyChildPages)
        {
            foreach (WebPage childPage in _pageManager?.GetPageChildPages(this, PageActiveMode.All, PageVisibleMode.All)
                                         ?? new WebPageCollection())
            {
                childPage?.doCopyAndStoreDeepFromPost(progress, storeInformation, copyChildPages);
            }
        }
    }

    private static bool correctObjectIDPrefix(WebPage page)
    {
        if (page.Type != PageType.ProjectFolder)
        {
            // Project folders are never changed. For other pages everything up to the last '$' is
            // stripped and the project folder's object ID plus '$' is put in front. Example:
            // folder "shop" and object ID "old$item" give "shop$item"; without a folder the result
            // is "$item".
            int i = page.ObjectID?.LastIndexOf('$') ?? -1;
            if (i >= 0)
            {
                string s = page.ObjectID;
                s = s.Remove(0, i + 1);
                page.ObjectID = s;
            }

            string prefix = (page.ProjectFolder == null ? string.Empty : page.ProjectFolder.ObjectID) + "$" + page.ObjectID;
            if (page.ObjectID != prefix)
            {
                page.ObjectID = prefix;
                // The page manager may alter the prefixed ID to keep it unique among pages other
                // than this one; a change is reported as true.
                page.ObjectID = page._pageManager.MakePageObjectIDUnique(page.ObjectID, page.ID);
                return true;
            }
        }

        return false;
    }

    private void checkLoadMetaKeywords()
    {
        // The first access queries the distinct keywords and copies them into the baseline, so
        // later assignments can be compared against it.
        if (_metaKeywords == null)
        {
            DataTable table = WebProject.DataQuerier?.ExecuteTable(
                @"SELECT DISTINCT [IndexKeyword]
                        FROM [PageIndexKeyword]
                        WHERE [PageID]=@ID",
                WebProject.DataQuerier.CreateParameterCollection(WebProject.DataQuerier.CreateParameter("@ID", _id)),
                new DataCacheInformation("PageIndexKeyword"));
            _metaKeywords = new();
            if (table != null)
            {
                foreach (DataRow row in table.Rows)
                {
                    DBHelper.ReadField(out string s, row["IndexKeyword"]);
                    _metaKeywords.Add(s);
                }
            }

            HashSet<string> m = new();
            foreach (string s in _metaKeywords)
            {
                m.Add(s);
            }

            _initialMetaKeywords = m;
        }
    }

    private void storeMetaKeywords()
    {
        if (_metaKeywords != null)
        {
            // Nothing happens when keywords were never loaded. If all keywords were removed, one
            // statement deletes every row for this page; otherwise only the difference is written.
            // Example: baseline {a, b}, current {b, c} inserts c and deletes a.
            if (_metaKeywords.Count <= 0 && _initialMetaKeywords is { Count: > 0 })
            {
                WebProject.DataQuerier?.ExecuteNonQuery(
                    @"DELETE FROM [PageIndexKeyword]
                    WHERE [PageID]=@ID",
                    WebProject.DataQuerier.CreateParameterCollection(WebProject.DataQuerier.CreateParameter("@ID", ID)),
                    new DataCacheInformation("PageIndexKeyword"));
            }
            else
            {
                _initialMetaKeywords ??= new();
                HashSet<string> kwsToBeAdded = _metaKeywords.Except(_initialMetaKeywords).ToHashSet();
                HashSet<string> kwsToBeRemoved = _initialMetaKeywords.Except(_metaKeywords).ToHashSet();
                if (kwsToBeAdded.Any() && containsNonEmptyKeywords(kwsToBeAdded))
                {
                    using (IAdoNetUpdater up = WebProject.DataQuerier?.CreateUpdater())
                    {
                        // The table is opened through a one-row query and only new rows are added
                        // to it, one per non-blank keyword.
                        up?.Open(new DataCacheInformation("PageIndexKeyword"), "SELECT TOP 1 *\r\n                            FROM [PageIndexKeyword] ");
                        foreach (string keyword in kwsToBeAdded)
                        {
                            if (up != null && !string.IsNullOrEmpty(keyword) && keyword.Trim().Length > 0)
                            {
                                DataRow r = up.AddNewRow();
                                r["IndexKeyword"] = DBHelper.WriteField(keyword);
                                r["PageID"] = DBHelper.WriteField(_id);
                            }
                        }

                        up?.Update(IdentityControl.AllowIdentity);
                    }
                }

                if (kwsToBeRemoved.Any() && containsNonEmptyKeywords(kwsToBeRemoved))
                {
                    foreach (string keyword in kwsToBeRemoved)
                    {
                        WebProject.DataQuerier?.ExecuteNonQuery(
                            @"DELETE FROM [PageIndexKeyword]
                        WHERE [PageID]=@ID AND [IndexKeyword]=@Keyword",
                            WebProject.DataQuerier.CreateParameterCollection(
                                WebProject.DataQuerier.CreateParameter("@ID", ID),
                                WebProject.DataQuerier.CreateParameter("@Keyword", keyword)),
                            new DataCacheInformation("PageIndexKeyword"));
                    }
                }
            }
        }
    }

    private static bool containsNonEmptyKeywords(HashSet<string> keywords)
    {
        // True when at least one keyword is neither empty nor whitespace.
        return keywords != null && !keywords.None() && keywords.Any(keyword => !string.IsNullOrEmpty(keyword) && keyword.Trim().Length > 0);
    }

    private static string calculateFallBackLanguage2()
    {
        // Depends on the current thread culture. Example: culture "de-CH" gives "de".
        return System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName.ToLowerInvariant();
    }

    public override void LoadValues(XmlNode root)
    {
        base.LoadValues(root);
        // Only TargetNoFollow is read back here; Language2, although written by StoreValues, is
        // taken from the page attribute in Load.
        if (root.SelectSingleNode("page")?.Attributes != null)
        {
            XmlHelper.ReadAttribute(out _targetNoFollow, root.SelectSingleNode("page")?.Attributes["TargetNoFollow"]);
        }
    }

    public override void StoreValues(XmlElement root)
    {
        // Pending raw settings are parsed first, otherwise their values would be lost because
        // Store overwrites the Settings column with this output.
        CheckLoadSettings();
        base.StoreValues(root);
        if (root?.OwnerDocument != null)
        {
            XmlElement pageNode = root.OwnerDocument.CreateElement("page");
            root.AppendChild(pageNode);
            pageNode.SetAttribute("Language2", _language2);
            pageNode.SetAttribute("TargetNoFollow", _targetNoFollow.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }
    }

    /// <summary>
    ///     Clones a new object instance of the page.
    /// </summary>
    public virtual object Clone(StoreInformation storeInformation)
    {
        // The clone shares the page manager and, through CopyFrom, the ID, so it stands for the
        // same stored page.
        WebPage clone = new(_pageManager);
        clone.CopyFrom(this, storeInformation);
        return clone;
    }

    public WebContainerCollection GetContainers()
    {
        return WebProject?.ContainerManager.GetContainersForPage(ID) ?? new WebContainerCollection();
    }

    public WebContainerCollection GetContainers(string areaName)
    {
        return WebProject?.ContainerManager.GetContainersForPageAndArea(ID, areaName) ?? new WebContainerCollection();
    }

    private StringObjectDictionary loadFieldValues(bool withInherited)
    {
        // Either this page's own attributes or the cumulated effective ones including inherited;
        // attributes without a name are skipped and a later attribute with the same name
        // overwrites an earlier one.
        List<WebAttribute> atts = !withInherited ? WebProject?.AttributeManager.GetAttributes(this) : WebProject?.AttributeManager.GetAllCumulatedEffectiveAttributes(this);
        StringObjectDictionary values = new();
        atts?.ForEach(delegate(WebAttribute a)
        {
            if (a.Name != null)
            {
                values[a.Name] = a.Value;
            }
        });
        return values;
    }

    private void storeFieldValues()
    {
        // Each current value is written as a calculated "Layout" attribute using invariant-culture
        // text, and keys present in the baseline but no longer in the values are deleted. Example:
        // baseline {color, size}, current {color} writes color and deletes size.
        if (_values != null)
        {
            foreach (string key in _values.Keys)
            {
                WebProject?.AttributeManager.SetPageAttribute(
                    this, key, Convert.ToString(_values[key], System.Globalization.CultureInfo.InvariantCulture), "Layout", null, isCalculated: true);
            }
        }

        if (_initialValues != null)
        {
            _initialValues.Keys.Cast<string>().Except(_values?.Keys.Cast<string>() ?? Array.Empty<string>()).ForEach(deleteAttributeValue);
        }
    }

    IArticleStyleLike IDynamicDialogPartProvider.ArticleStyle
    {
        get { return PageTemplateFileManager.GetPageTemplateInfo(this)?.PageStyle; }
    }

    WebArticle IDynamicDialogPartProvider.Article
    {
        get { return null; }
    }

    bool IDynamicDialogPartProvider.IsNew
    {
        // A page counts as new until it has been inserted and has a positive ID.
        get { return ID <= 0; }
    }

    /// <summary>
    ///     ID of the page template to use, for pages inside the folder.
    /// </summary>
    public int ProjectFolderTemplatePageID
    {
        get { return _projectFolderTemplatePageID; }
        set { _projectFolderTemplatePageID = value; }
    }

    /// <summary>
    ///     Whether new pages inside the folder get a default article.
    /// </summary>
    public bool ProjectFolderAddNewArticleOnNewPage
    {
        get { return _projectFolderAddNewArticleOnNewPage; }
        set { _projectFolderAddNewArticleOnNewPage = value; }
    }

    private void setLanguageAsAttribute(string l2)
    {
        // The language is trimmed and lower-cased; null is stored as an empty string.
        this.SetAttribute(MetaContentLanguageAttributeName, l2?.Trim().ToLowerInvariant() ?? string.Empty);
    }

    private string getLanguageAsAttribute()
    {
        var value = GetAttributeByName(MetaContentLanguageAttributeName, AttributeSearchMode.DoNotSearchInheritance)?.Value;
        return string.IsNullOrEmpty(value) ? calculateFallBackLanguage2() : value;
    }

    string ICssProps.CssClass
    {
        get { return DynamicSettings?["cssClass"]; }
        set
        {
            if (DynamicSettings is null)
            {
                return;
            }

            DynamicSettings["cssClass"] = value;
        }
    }

    string ICssProps.InlineCss
    {
        get { return DynamicSettings?["inlineCss"]; }
        set
        {
            if (DynamicSettings is null)
            {
                return;
            }

            DynamicSettings["inlineCss"] = value;
        }
    }

    public bool HasChildren()
    {
        // Counts children regardless of active and visible state.
        return PageManager.HasPageChildren(ID, PageActiveMode.All, PageVisibleMode.All);
    }

    private void deleteAttributeValue(string key)
    {
        // Called by storeFieldValues for each key dropped from the values since they were loaded.
        WebProject.AttributeManager.DeletePageAttribute(this, key);
    }
}
