using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Xml;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Caching;
using Ralvenor.VoyagerLibrary.Data.Common;
using ZetaAsync;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBase.App;
using NorvoFen.RuntimeBase.Model;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBase.ThreadPooling;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions;
using NorvoFen.RuntimeBusinessLogic.Properties;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Rendering.Rss;
using NorvoFen.RuntimeBusinessLogic.Webbing.Articles.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.Articles.Indexing;
using NorvoFen.RuntimeBusinessLogic.Webbing.Articles.Inheritance.Helper;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.Dependencies;
using NorvoFen.RuntimeBusinessLogic.Webbing.Editing;
using NorvoFen.RuntimeBusinessLogic.Webbing.Misc;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Paragraphs;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using WebArticleStyle = NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles.WebArticleStyle;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Articles.Core
{
    /// <summary>
    ///  This class represents an article element on a project page. It represents a database
    ///  entry in the PageItem table.
    /// </summary>
    /// <remarks>
    ///  Stores a list of various properties used during dynamic layouting.
    /// </remarks>
    [ComVisible(true)]
    [DebuggerDisplay("ID = {_id}, para = 'ID: {Paragraph.ID}, order: {Paragraph.OrderPosition}', col = 'ID: {ParagraphColumn.ID}, order: {ParagraphColumn.OrderPosition}', order = {OrderPosition}, name = {_name}, page ID = {_pageID}")]
    public sealed class WebArticle
        : WebEntityBase,
          IUniqueStoreID,
          IOrderPosition,
          IComparable,
          IEquatable<WebArticle>,
          IComparable<WebArticle>,
          ISimpleNameValueStorage,
          IDynamicDialogPartProvider,
          IArticleLike,
          IEditingModeCapable
    {
        StringObjectDictionary _values = new StringObjectDictionary();
        string _excerpt;
        string _itemTemplateName;
        IArticleStyleLike _style;
        DateTime _activeBegin;
        DateTime _activeEnd;
        bool _alwaysBuild;
        string _areaName;
        string _creatorName;
        ArticleEditorType _editorType;
        int _id;
        string _index;
        int _inheritedFromArticleID;
        string _modifyName;
        string _name;
        string _objectID;
        EditingMode _editingMode;
        string _previousSelf;
        string _editingOwnerUnique;
        int _orderPosition;
        int _pageID;
        int _paragraphColumnID;
        int _paragraphID;
        bool _rssFlag;
        string _styleName;
        string _uniqueStoreID;
        bool _useInheritanceFromParent;
        bool _useInheritanceToChildren;
        int _wasCopiedFromArticleID;
        /// <summary>
        /// Dates default to construction time. Load and CopyFrom overwrite them.
        /// </summary>
        DateTime _createDate = DateTime.Now;
        bool _isActive = true;
        DateTime _modifyDate = DateTime.Now;

        /* helper functions */

        void applyArtificialDefaultValues()
        {
        }

        /* properties */

        public IArticleStyleLike ArticleStyle
        {
            get => GetStyle();
            internal set => _style = value;
        }

        public WebArticle Article => this;

        /* db storage: loading */

        public override void Load(DataRow row)
        {
            /* web entity */
            base.Load(row);

            DBHelper.ReadField(out _id, row["ID"]);
            DBHelper.ReadField(out _uniqueStoreID, row["UniqueStoreID"]);
            DBHelper.ReadField(out _pageID, row["PageID"]);
            DBHelper.ReadField(out _areaName, row["Area"]);

            DBHelper.ReadField(out _orderPosition, row["Position"]);
            DBHelper.ReadField(out _name, row["Name"]);
            DBHelper.ReadField(out _objectID, row["ObjectID"]);

            _editingMode = DBHelper.ReadFieldEnum< EditingMode >(row["EditingMode"]);
            DBHelper.ReadField(out _previousSelf, row["PreviousSelf"]);
            DBHelper.ReadField(out _editingOwnerUnique, row["EditingOwnerUnique"]);

            DBHelper.ReadField(out _paragraphID, row["ParagraphID"]);
            DBHelper.ReadField(out _paragraphColumnID, row["ParagraphColumnID"]);

            DBHelper.ReadField(out _inheritedFromArticleID, row["InheritedFromPageItemID"]);
            DBHelper.ReadField(out _useInheritanceFromParent, row["UseInheritanceFromParent"]);
            DBHelper.ReadField(out _useInheritanceToChildren, row["UseInheritanceToChildren"]);
            DBHelper.ReadField(out _wasCopiedFromArticleID, row["WasCopiedFromPageItemID"]);

            DBHelper.ReadField(out _modifyDate, row["DateModified"]);
            DBHelper.ReadField(out _createDate, row["DateCreated"]);

            DBHelper.ReadField(out _modifyName, row["UserNameModified"]);
            DBHelper.ReadField(out _creatorName, row["Creator"]);

            DBHelper.ReadField(out _isActive, row["Active"]);
            DBHelper.ReadField(out _alwaysBuild, row["AlwaysBuild"]);
            DBHelper.ReadField(out _activeBegin, row["ActiveBegin"]);
            DBHelper.ReadField(out _activeEnd, row["ActiveEnd"]);

            DBHelper.ReadField(out _styleName, row["Style"]);

            /* web article */
            int metaInfoInt;
            DBHelper.ReadField(out metaInfoInt, row["MetaInfo"]);
            // The stored integer is cast straight to the enum, so a number with no named member is
            // kept as it is.
            _editorType = (ArticleEditorType) metaInfoInt;

            DBHelper.ReadField(out _index, row["Index"]);

            string dynamicSettingsString;
            DBHelper.ReadField(out dynamicSettingsString, row["DynamicSettings"]);
            // DynamicSettings is replaced by what is loaded here, while field values are only
            // replaced when the XML is non-empty.
            DynamicSettings = LoadDynamicSettings(dynamicSettingsString);

            DBHelper.ReadField(out _rssFlag, row["RssFlag"]);
            DBHelper.ReadField(out _itemTemplateName, row["ItemTemplate"]);
            DBHelper.ReadField(out _excerpt, row["Excerpt"]);

            string fieldValuesString;
            DBHelper.ReadField(out fieldValuesString, row["FieldValues"]);
            loadFieldValues(fieldValuesString);
        }

        /// <summary>
        ///  Constructor.
        /// </summary>
        /// <param name="webProject">parent project</param>
        public WebArticle(WebProject webProject)
            : base(webProject)
        {
            AllowStore = true;
        }

        /// <summary>
        ///  Constructor.
        /// </summary>
        /// <param name="parentPage">The parent page the article belongs to.</param>
        public WebArticle(WebPage parentPage)
            : base(parentPage.WebProject)
        {
            // The article is tied to the page by ID only. The page object is looked up again
            // through the project on each access of Page.
            _pageID = parentPage.ID;
            AllowStore = true;
        }

        /// <summary>
        ///  True, if there is no entry in the database for the actual element, that
        ///  is "not stored". When false, the element is stored in the database and
        ///  may be deleated or altered.
        /// </summary>
        public override bool IsEmpty => (_id <= 0);

        /// <summary>
        ///  Gets or sets the unique name of the style object to be used.
        /// </summary>
        public string StyleName
        {
            get => _styleName;
            set => _styleName = value;
        }

        /// <summary>
        ///  Gets or sets the detailed type of the article (lead text, 1-column etc.).
        /// </summary>
        public ArticleEditorType EditorType
        {
            get => _editorType;
            set => _editorType = value;
        }

        /// <summary>
        ///  Gets the parent page the article belongs to.
        /// </summary>
        public WebPage Page
        {
            get => WebProject.PageManager.GetPageByID(_pageID);
            // Assigning null stores 0, which refers to no page.
            set => _pageID = value?.ID ?? 0;
        }

        /// <summary>
        ///  Gets or sets the paragraph this article belong to.
        /// </summary>
        public WebParagraph Paragraph
        {
            get => WebProject.ParagraphManager.GetParagraphByID(_paragraphID);
            set => _paragraphID = value?.ID ?? 0;
        }

        /// <summary>
        ///  Gets or sets the paragraph column this article belongs to.
        /// </summary>
        public WebParagraphColumn ParagraphColumn
        {
            get => WebProject.ParagraphManager.GetParagraphColumnByID(_paragraphColumnID);
            set => _paragraphColumnID = value?.ID ?? 0;
        }

        /// <summary>
        ///  Returns the article item, that this article was inherited from.
        ///  This is just a perfomance optimization of the
        ///  'WebProject.ArticleManager.GetArticleByID(this.InheritedFromArticleID)'
        ///  expression, which is not checked during validation of this object.
        /// </summary>
        public WebArticle InheritedFromArticle => WebProject.ArticleManager.GetArticleByID(_inheritedFromArticleID);

        /// <summary>
        ///  Gets or sets, from which the article this article has been inherited.
        ///  Mainly used for the flavouring editor and site development system.
        /// </summary>
        public int InheritedFromArticleID
        {
            get => _inheritedFromArticleID;
            set => _inheritedFromArticleID = value;
        }

        /// <summary>
        ///  Stores the ID from the article from which this article
        ///  has been copied from. Loss of function after "make static" operation.
        /// </summary>
        public int WasCopiedFromArticleID
        {
            get => _wasCopiedFromArticleID;
            set => _wasCopiedFromArticleID = value;
        }

        /// <summary>
        ///  Gets or sets a value indicating whether this article should use
        ///  the content of the previous entail root article the same area.
        ///  This flag controls, whether we should use a ghost article.
        /// </summary>
        public bool UseInheritanceFromParent
        {
            get => _useInheritanceFromParent;
            set => _useInheritanceFromParent = value;
        }

        /// <summary>
        ///  Gets or sets a value indicating, whether changes of this article should affect
        ///  ghost articles of sub pages. This flag just controls, whether
        ///  we want to have an entail root article.
        /// </summary>
        public bool UseInheritanceToChildren
        {
            get => _useInheritanceToChildren;
            set => _useInheritanceToChildren = value;
        }

        /// <summary>
        ///  True, if the article has another inheritance modus than root and ghost,
        ///  flags, such as normal browsing article or entail root.
        /// </summary>
        public bool IsNormalOrEntailRootArticle => !HasAnyInheritanceValues || IsEntailRootArticle;

        /// <summary>
        ///  True, if the article has at least one inheritance-relevant flag set.
        /// </summary>
        public bool HasAnyInheritanceValues => UseInheritanceFromParent || UseInheritanceToChildren || (InheritedFromArticleID > 0);

        /// <summary>
        ///  Returns, whether this element has the 'entail root' role.
        /// </summary>
        public bool IsEntailRootArticle => _useInheritanceToChildren && !(_inheritedFromArticleID > 0);

        /// <summary>
        ///  Returns, whether this article ghost is working.
        /// </summary>
        public bool IsRealGhostArticle => (_inheritedFromArticleID > 0) && _useInheritanceFromParent;

        /// <summary>
        ///  Returns, whether this element is the result of an "unghost" operation or similar
        ///  activity.
        /// </summary>
        public bool IsUnghostedGhostArticle => (_inheritedFromArticleID > 0) && !_useInheritanceFromParent;

        /// <summary>
        ///  Returns, whether this element has the 'ghost article' role.
        /// </summary>
        public bool IsGhostArticle => IsRealGhostArticle || IsUnghostedGhostArticle;

        /// <summary>
        ///  Gets or sets the index string of the article
        ///  that is used for searching inside contents.
        /// </summary>
        public string Index
        {
            get => _index;
            set => _index = value;
        }

        /// <summary>
        ///  Gets the ID of the stored article.
        /// </summary>
        public int ID => _id;

        /// <summary>
        ///  Not a type name in this sense, just a slot where we can store
        ///  a unique article name
        /// </summary>
        string IArticleLike.TypeName => "Article";

        IArticleStyleLike IArticleLike.Style => GetStyle();

        /// <summary>
        ///  Gets or sets the parent page ID.
        /// </summary>
        public int PageID
        {
            get => _pageID;
            set => _pageID = value;
        }

        /// <summary>
        ///  Gets or sets the parent paragraph ID.
        /// </summary>
        public int ParagraphID
        {
            get => _paragraphID;
            set => _paragraphID = value;
        }

        public int ParagraphColumnID
        {
            get => _paragraphColumnID;
            set => _paragraphColumnID = value;
        }

        /// <summary>
        ///  Gets or sets the placeholder name for the in-document layouting, that
        ///  this element belongs to.
        /// </summary>
        public string AreaName
        {
            get => _areaName;
            set => _areaName = value;
        }

        /// <summary>
        ///  Gets the placeholder name that this element belongs to in a
        ///  beautified way.
        /// </summary>
        public string AreaNameIntelligent => BeautifyAreaName(_areaName);

        /// <summary>
        ///  Gets or sets the human-readable name of the element.
        /// </summary>
        public string Name
        {
            get => _name;
            set => _name = value;
        }

        /// <summary>
        ///  Gets the human-readable name of the element in a
        ///  beautified way.
        /// </summary>
        public string NameIntelligent
        {
            get
            {
                if (!String.IsNullOrEmpty(_name))
                    return _name.Trim();

                // With no name, ObjectID is used. The name is trimmed only when it is non-empty.
                return ObjectID;
            }
        }

        /// <summary>
        ///  Gets or sets the textual text alignment.
        /// </summary>
        public string NameAlign
        {
            get
            {
                // Only a missing entry (null) falls back to the style. An empty string stored in
                // the settings is returned as it is, whereas NameLevel and NameColor also fall
                // back on empty.
                string result = DynamicSettings[@"name-align"];

                if (result == null) {
                    var stylingDefault = ArticleStyle;

                    if (stylingDefault == null)
                        return String.Empty;

                    // The style must be a WebArticleStyle for this cast. A style of any other
                    // IArticleStyleLike type makes the cast throw.
                    result = StyleDefaultHelper.GetDefault((WebArticleStyle) stylingDefault,
                                                           @"_nameAlign");

                    if (!String.IsNullOrEmpty(result))
                        return result;

                    return String.Empty;
                }

                return result;
            }

            set => DynamicSettings[@"name-align"] = value;
        }

        /// <summary>
        ///  Gets or sets an entry with a cascading stylesheet class for
        ///  default handling.
        /// </summary>
        public string CssClass
        {
            get => DynamicSettings[@"cssClass"];
            set => DynamicSettings[@"cssClass"] = value;
        }

        /// <summary>
        ///  Gets or sets an inline cascading settings for default handling.
        /// </summary>
        public string InlineCss
        {
            get => DynamicSettings[@"inlineCss"];
            set => DynamicSettings[@"inlineCss"] = value;
        }

        /// <summary>
        ///  Gets or sets an entry with the textual name level for
        ///  default handling.
        /// </summary>
        public string NameLevel
        {
            get
            {
                string result = DynamicSettings[@"name-level"];

                if (String.IsNullOrEmpty(result)) {
                    var stylingDefault = ArticleStyle;

                    // Without a style or a style default, the name level is "h2".
                    if (stylingDefault == null)
                        return "h2";

                    result = StyleDefaultHelper.GetDefault((WebArticleStyle) stylingDefault,
                                                           @"_nameLevel");

                    if (!String.IsNullOrEmpty(result))
                        return result;

                    return "h2";
                }

                return result;
            }

            set => DynamicSettings[@"name-level"] = value;
        }

        /// <summary>
        ///  Gets or sets an entry with the textual name color for
        ///  default handling.
        /// </summary>
        public string NameColor
        {
            get
            {
                string result = DynamicSettings[@"name-color"];

                if (String.IsNullOrEmpty(result)) {
                    var stylingDefault = ArticleStyle;

                    if (stylingDefault == null)
                        return "";

                    result = StyleDefaultHelper.GetDefault((WebArticleStyle) stylingDefault,
                                                           @"_nameColor");
                    if (!String.IsNullOrEmpty(result))
                        return result;

                    return "";
                }

                return result;
            }

            set => DynamicSettings[@"name-color"] = value;
        }

        /// <summary>
        ///  Gets or sets an entry with a special group-ID that will
        ///  be used during iteration inside the paragraph rendering.
        /// </summary>
        public string GroupID
        {
            get => DynamicSettings[@"groupID"];
            set => DynamicSettings[@"groupID"] = value;
        }

        /// <summary>
        ///  Gets or sets an article object ID that can be used to have
        ///  a reference from the physical text to the linked articles.
        /// </summary>
        public string ObjectID
        {
            get => _objectID;
            set => _objectID = value;
        }

        /// <summary>
        ///  Returns the editing mode of the article.
        /// </summary>
        public EditingMode EditingMode
        {
            get => _editingMode;
            set => _editingMode = value;
        }

        /// <summary>
        ///  Returns the previous-self uniqueID of the article.
        /// </summary>
        public string PreviousSelf
        {
            get => _previousSelf;
            set => _previousSelf = value;
        }

        /// <summary>
        ///  Returns the editing own unique that is allowed to change the
        ///  textual content.
        /// </summary>
        public string EditingOwnerUnique
        {
            get => _editingOwnerUnique;
            set => _editingOwnerUnique = value;
        }

        /// <summary>
        ///  Gets or sets the date of the project's creation.
        /// </summary>
        public DateTime CreateDate
        {
            get => _createDate;
            set => _createDate = value;
        }

        /// <summary>
        ///  Gets or sets the date of the latest modification of this article.
        /// </summary>
        public DateTime ModifyDate
        {
            get => _modifyDate;
            set => _modifyDate = value;
        }

        /// <summary>
        ///  Gets or sets the name of the person that created this article.
        /// </summary>
        public string CreatorName
        {
            get => _creatorName;
            set => _creatorName = value;
        }

        /// <summary>
        ///  Gets or sets a value indicating whether this article shall be active,
        ///  that is editable and visible in the page.
        /// </summary>
        public bool IsActive
        {
            get => _isActive;
            set => _isActive = value;
        }

        /// <summary>
        ///  During offline building, set whether the article should always
        ///  be built, even if the article is up-to-date.
        /// </summary>
        public bool AlwaysBuild
        {
            get => _alwaysBuild;
            set => _alwaysBuild = value;
        }

        /// <summary>
        ///  Gets or sets the begin of the period that this article will
        ///  be active, that is editable and visible on the page.
        /// </summary>
        public DateTime ActiveBegin
        {
            get => _activeBegin;
            set => _activeBegin = value;
        }

        /// <summary>
        ///  Gets or sets the end of the period that this article will
        ///  be active, that is editable and visible on the page.
        /// </summary>
        public DateTime ActiveEnd
        {
            get => _activeEnd;
            set => _activeEnd = value;
        }

        /// <summary>
        ///  Gets or sets whether this article shall be included into
        ///  the RSS feed when it is generated for the page.
        /// </summary>
        public bool RssFlag
        {
            get => _rssFlag;
            set => _rssFlag = value;
        }

        bool AllowStore
        {
            get;
        }

        /* IComparable<WebArticle> implementation */

        /// <summary>
        ///  <see cref="System.IComparable.CompareTo"/>
        /// </summary>
        public int CompareTo(object other) => CompareTo(other as WebArticle);

        /// <summary>
        ///  <see cref="System.IComparable{T}.CompareTo"/>
        /// </summary>
        public int CompareTo(WebArticle other)
        {
            if (other == null)
                return -1;

            // Equal IDs always compare as 0. Otherwise articles are ordered by OrderPosition, so
            // two different articles at the same position also compare as 0 and Equals reports
            // them as equal. A null argument returns -1, which places this article before null.
            if (_id.CompareTo(other._id) == 0)
                return 0;

            return _orderPosition.CompareTo(other._orderPosition);
        }

        /// <summary>
        ///  <see cref="System.IEquatable{T}.Equals"/>
        /// </summary>
        public bool Equals(WebArticle other) => (CompareTo(other) == 0);

        /// <summary>
        ///  <see cref="ZetaAsync.IOrderPosition.OrderPosition"/>
        /// </summary>
        public int OrderPosition
        {
            get => _orderPosition;
            set => _orderPosition = value;
        }

        void IOrderPosition.StoreOrderPosition(object postExecuteCallback,
                                               AsynchronousMode asynchronousMode,
                                               object outputInformation)
            => StoreOrderPosition((ThreadQueueWorkItemCallbackParameters) postExecuteCallback,
                                  asynchronousMode,
                                  (StoreInformation) outputInformation);

        /// <summary>
        ///  <see cref="NorvoFen.RuntimeBase.Model.IUniqueStoreID.UniqueStoreID"/>
        /// </summary>
        public string UniqueStoreID
        {
            get => _uniqueStoreID;
            set => _uniqueStoreID = value;
        }

        void checkAllowStore()
        {
            if (!AllowStore)
                throw new Exception("Element is not allowed to be stored.");
        }

        /* db storage: deletion */

        /// <summary>
        ///  Deletes this artible from the database.
        /// </summary>
        public override void Delete(StoreInformation storeInformation)
        {
            // Outside read-write mode Delete and Store return silently without throwing, so
            // callers get no signal that nothing was written.
            if (WebProject.ReadOnlyMode != WebProject.RwMode.ReadWrite)
                return;

            // The column is looked up while the article's row still exists, because it is needed
            // after the delete to check whether the column has become empty.
            var paragraphColumn = ParagraphColumn;

            // Dependency checks run when no store information is given or when it asks for them.
            // Passing an object with MustCheckDependencies false skips both the before and after
            // checks.
            if (storeInformation == null || storeInformation.MustCheckDependencies)
                WebProject.DependencyManager.CheckDependencies(
                    this,
                    DependencyCheckMode.BeforeDelete,
                    storeInformation);

            base.Delete(storeInformation);

            WebProject.DataQuerier.ExecuteNonQuery(@"DELETE FROM [PageItem] WHERE [ID]=@ID",
                                                   WebProject.DataQuerier.CreateParameterCollection(
                                                       WebProject.DataQuerier.CreateParameter(@"@ID", _id)),
                                                   new DataCacheInformation(@"PageItem"));

            if (storeInformation == null || storeInformation.MustCheckDependencies)
                WebProject.DependencyManager.CheckDependencies(
                    this,
                    DependencyCheckMode.AfterDelete,
                    storeInformation);

            // notify the article propagation manager
            WebProject.InheritancePropagationManager.NotifyArticleChanged(this,
                                                                          InheritanceArticleNotifyMode.AfterDelete);

            // we may need to delete the column too
            ParagraphDeletionController.CheckDeleteEmptyColumn(paragraphColumn);
        }

        /// <summary>
        ///  Copies the specified article onto the given page as a new article
        ///  and stores it.
        /// </summary>
        public void CopyAndStoreDeepFrom(WebArticle sourceArticle, WebPage newPage, StoreInformation storeInformation)
        {
            // This must run first. The fields assigned after it replace the page, ID, object ID,
            // creation date and creator that CopyFrom took from the source.
            CopyFrom(sourceArticle, storeInformation);

            _pageID = newPage.ID;
            // CopyFrom brought over the source's ID as well, so it is zeroed here. With ID 0 the
            // select in Store finds no row and a new row is inserted instead of overwriting the
            // source.
            _id = 0;
            // A fresh object ID is generated because the copied one is still in use by the source,
            // and Validate rejects an object ID that another article already holds.
            _objectID = WebProject.ArticleManager.GenerateArticleObjectID(_name, -1);
            _createDate = DateTime.Now;
            _creatorName = WebProject.SettingsGeneral.CurrentUserSamName;

            Store(storeInformation);
        }

        /* db storage: storing */

        /// <summary>
        ///  Stores this article into the database.
        /// </summary>
        public override void Store(StoreInformation storeInformation)
        {
            if (WebProject.ReadOnlyMode != WebProject.RwMode.ReadWrite)
                return;

            // An article with no item template gets the default one before anything is written, so
            // the ItemTemplate column is not left empty on store.
            if (string.IsNullOrEmpty(_itemTemplateName))
                WebArticleExtensions.SetDefaultItemTemplate(this);

            // Excerpt and Index are rebuilt before the dependency check and before the row is
            // written, so the stored Excerpt and Index columns always match the current field
            // values and style.
            updateCalculatedFields();

            if (storeInformation == null || storeInformation.MustCheckDependencies)
                WebProject.DependencyManager.CheckDependencies(
                    this,
                    DependencyCheckMode.BeforeStore,
                    storeInformation);

            base.Store(storeInformation);

            using (var cmd = WebProject.DataQuerier.CreateUpdater()) {
                cmd.Open(new DataCacheInformation(@"PageItem"),
                         $@"SELECT * FROM [PageItem]  WHERE [ID]={_id}");

                // When _id is 0 the select returns no row, so a new row is added. Otherwise the
                // existing row is updated in place.
                var row = cmd.CheckGetOrAddNewRow();
                Store(row, storeInformation);
                // For a newly added row, Update passes the generated ID back through the ref
                // argument, so IsEmpty turns false after the first store.
                cmd.Update(ref _id, @"PageItem");
            }

            if (storeInformation == null || storeInformation.MustCheckDependencies)
                WebProject.DependencyManager.CheckDependencies(
                    this,
                    DependencyCheckMode.AfterStore,
                    storeInformation);
        }

        protected override void Store(DataRow row, StoreInformation storeInformation)
        {
            checkAllowStore();

            /* web entity */
            base.Store(row, storeInformation);

            // Modification date and user are overwritten on every row store. Values taken over by
            // CopyFrom therefore do not survive a store.
            _modifyDate = DateTime.Now;
            _modifyName = WebProject.SettingsGeneral.CurrentUserSamName;

            /* object ID */
            if (string.IsNullOrEmpty(_objectID))
                _objectID = string.Empty;

            _objectID = _objectID.Trim();

            if (string.IsNullOrEmpty(_objectID))
                _objectID = Guid.NewGuid().ToString();

            // object ids must not be larger than this value
            if (_objectID.Length > 250)
                _objectID = Guid.NewGuid().ToString();

            /* basic */
            // we need to re-issue our unique id when storing
            row["UniqueStoreID"] = DBHelper.WriteField(Guid.NewGuid());

            row["PageID"] = DBHelper.WriteField(_pageID);
            row["ParagraphID"] = DBHelper.WriteField(_paragraphID, NullBehaviour.LeaveNull);
            row["ParagraphColumnID"] = DBHelper.WriteField(_paragraphColumnID, NullBehaviour.LeaveNull);
            row["InheritedFromPageItemID"] = DBHelper.WriteField(_inheritedFromArticleID, NullBehaviour.LeaveNull);
            row["UseInheritanceFromParent"] = DBHelper.WriteField(_useInheritanceFromParent);
            row["UseInheritanceToChildren"] = DBHelper.WriteField(_useInheritanceToChildren);
            row["WasCopiedFromPageItemID"] =
                DBHelper.WriteField(_wasCopiedFromArticleID, NullBehaviour.LeaveNull);

            row["Area"] = DBHelper.WriteField(_areaName);
            row["Position"] = DBHelper.WriteField(_orderPosition);
            row["ObjectID"] = DBHelper.WriteField(_objectID);
            row["EditingMode"] = DBHelper.WriteFieldInteger((int) _editingMode);
            row["PreviousSelf"] = DBHelper.WriteField(_previousSelf);
            row["EditingOwnerUnique"] = DBHelper.WriteField(_editingOwnerUnique);

            /* dates */
            row["DateModified"] = DBHelper.WriteField(_modifyDate);
            row["DateCreated"] = DBHelper.WriteField(_createDate);

            /* user and creator name */
            row["UserNameModified"] = DBHelper.WriteField(_modifyName);
            row["Creator"] = DBHelper.WriteField(_creatorName);

            row["Active"] = DBHelper.WriteField(_isActive);
            row["AlwaysBuild"] = DBHelper.WriteField(_alwaysBuild);
            row["ActiveBegin"] = DBHelper.WriteField(_activeBegin);
            row["ActiveEnd"] = DBHelper.WriteField(_activeEnd);
            row["Style"] = DBHelper.WriteField(_styleName);

            /* web article */
            row["MetaInfo"] = DBHelper.WriteField((int) _editorType);
            row["DynamicSettings"] = DBHelper.WriteField(StoreDynamicSettings(DynamicSettings));
            row["Name"] = DBHelper.WriteField(_name);
            row["Index"] = DBHelper.WriteField(_index);
            row["RssFlag"] = DBHelper.WriteField(_rssFlag);
            row["ItemTemplate"] = DBHelper.WriteField(_itemTemplateName);
            row["Excerpt"] = DBHelper.WriteField(_excerpt);
            row["FieldValues"] = DBHelper.WriteField(storeFieldValues());

            // This column is written as true on every store, whatever the article's settings are.
            row["DontCache"] = DBHelper.WriteField(true);

            // Marks the project, and the page's folder when there is one, as changed so that the
            // next build picks up this article.
            WebProject.BuildStateModified = true;

            if (Page != null && Page.ProjectFolder != null)
                Page.ProjectFolder.BuildStateModified = true;
        }

        /* db storage: validation */

        /// <summary>
        ///  Validates the article's properties.
        /// </summary>
        /// <param name="throwOnInvalid">Set this to throw an exception</param>
        /// <returns>Returns whether the article is valid.</returns>
        /// <exception cref="Exception">If validation failed, this member will throw an exception.</exception>
        public override bool Validate(bool throwOnInvalid = true)
        {
            base.Validate(throwOnInvalid);

            // The order check only applies when both dates are valid. An equal begin and end pass.
            if (DateTimeHelper.IsDateValid(ActiveBegin) && DateTimeHelper.IsDateValid(ActiveEnd))
                if (ActiveBegin > ActiveEnd)
                {
                    if (throwOnInvalid)
                        throw new ValidationException(Resources.InvalidActiveStartEnd);

                    return false;
                }

            // Checks stop at the first failure. With throwOnInvalid false the result is false, and
            // later checks do not run.
            if (!string.IsNullOrEmpty(ObjectID))
                if (WebProject.ArticleManager.IsArticleObjectIDInUse(ObjectID, ID))
                {
                    if (throwOnInvalid)
                        throw new ValidationException(Resources.ObjectIDInUse)
                              {
                                  Data =
                                  {
                                      ["My object ID"] = ObjectID,
                                      ["My ID"] = ID
                                  }
                              };

                    return false;
                }

            if (!string.IsNullOrEmpty(ObjectID))
                if (!ProducerStringHelper.IsValidObjectID(ObjectID))
                {
                    if (throwOnInvalid)
                        throw new ValidationException(Resources.InvalidObjectID);

                    return false;
                }

            // nothing bad found
            return true;
        }

        /// <summary>
        ///  Fetches the style object that is refered to inside the style name.
        /// </summary>
        /// <returns>Returns the article style object.</returns>
        public WebArticleStyle GetStyle()
        {
            // A style assigned through ArticleStyle takes precedence over the name lookup. Only
            // when none is assigned is the style resolved from StyleName on each call.
            if (_style == null)
                return WebProject.StyleManager.GetArticleStyleByName(StyleName);

            return (WebArticleStyle) _style;
        }

        /* helper functions */

        void updateCalculatedFields()
        {
            // Both derived fields start empty. With no style found, Index holds at most the name
            // followed by a space, and the excerpt stays empty.
            _excerpt = string.Empty;
            Index = string.Empty;

            bool wantIndexer = WebPageKeywordsHelper.WantIncludeInIndex(this);

            // Index entries are each followed by a space. For example, name "News" and one indexed
            // field "Hello" give "News Hello ".
            if (wantIndexer)
                Index += Name + " ";

            var style = WebProject.StyleManager.GetArticleStyleByName(StyleName);
            bool foundFormatString = false;

            if (style != null) {
                // When the style names a format-string field, the excerpt is that field's raw
                // value. The first-field fallback and the per-field indexing below are then both
                // skipped.
                string formatStringFieldName = style.ArticleEditorTypeDetails.FormatStringFieldName;

                if (!string.IsNullOrEmpty(formatStringFieldName)) {
                    _excerpt = ConvertHelper.ToString(_values[formatStringFieldName]);

                    if (!string.IsNullOrEmpty(_excerpt))
                        _excerpt = _excerpt.Trim();

                    foundFormatString = true;
                }

                _excerpt = doTrimExcerpt(_excerpt);
            }

            if (!foundFormatString)
                if (style?.FieldDefinitions != null && style.FieldDefinitions.Length > 0) {
                    // Without a format-string field, the excerpt comes from the field at position
                    // 0, formatted by its own field definition.
                    var excerptFieldDefinition = style.GetFieldByPosition(0);

                    if (excerptFieldDefinition != null) {
                        if (!String.IsNullOrEmpty(excerptFieldDefinition.Name)) {
                            _excerpt =
                                excerptFieldDefinition
                                    .FormatString(_values[excerptFieldDefinition.Name], WebProject);

                            if (!string.IsNullOrEmpty(_excerpt))
                                _excerpt = _excerpt.Trim();
                        }

                        _excerpt = doTrimExcerpt(_excerpt);
                    }

                    // Per-field indexing only includes fields flagged for the search index, and
                    // only when the style has no format-string field.
                    if (wantIndexer && String.IsNullOrEmpty(style.ArticleEditorTypeDetails.FormatStringFieldName))
                        for (int i = 0; i <= style.FieldDefinitions.Length; i++) {
                            var fieldDefinition = style.GetFieldByPosition(i);

                            if (!String.IsNullOrEmpty(fieldDefinition?.Name) && fieldDefinition.IncludeInSearchIndex)
                                Index += fieldDefinition.FormatString(_values[fieldDefinition.Name], WebProject) + " ";
                        }
                }

            // Styles without field definitions are indexed through WebArticleIndexCreator instead
            // of through per-field indexing.
            if ((style != null && (style.FieldDefinitions == null || style.FieldDefinitions.Length == 0)) &&
                wantIndexer) {
                var articleIndexing = new WebArticleIndexCreator(this);

                foreach (string value in articleIndexing.GetValues())
                    Index += ConvertHelper.ToString(value) + " ";
            }
        }

        static string doTrimExcerpt(string excerpt)
        {
            if (!string.IsNullOrEmpty(excerpt)) {
                // Tags and entities are removed before whitespace is collapsed, so gaps left by
                // removed tags are collapsed as well. For example "<p>a\r\n\tb</p>" becomes "a b".
                excerpt = ProducerStringHelper.StripHtmlTags(excerpt);
                excerpt = ProducerStringHelper.StripHtmlEntities(excerpt);
                excerpt = excerpt.Replace('\r', ' ');
                excerpt = excerpt.Replace('\n', ' ');
                excerpt = excerpt.Replace('\t', ' ');
                excerpt = excerpt.Replace(@"  ", @" ");
                excerpt = excerpt.Replace(@"  ", @" ");

                // Any run of two or more whitespace characters becomes one space. The literal
                // replacements around it collapse further pairs of spaces.
                var gapRegex = new Regex(@"\s{2,}", RegexOptions.IgnoreCase);
                excerpt = gapRegex.Replace(excerpt, @" ");
                excerpt = gapRegex.Replace(excerpt, @" ");
                excerpt = excerpt.Replace('\r', ' ');
                excerpt = excerpt.Replace('\n', ' ');
                excerpt = excerpt.Replace('\t', ' ');
                excerpt = excerpt.Replace(@"  ", @" ");
                excerpt = excerpt.Replace(@"  ", @" ");
                excerpt = excerpt.Trim();
            }
            return excerpt;
        }

        /// <summary>
        ///  Calculates an excerpt for the article.
        /// </summary>
        /// <returns></returns>
        public string CalcExcerpt()
        {
            // Produces the name, the index and every field value, each followed by a space. For
            // example name "N", index "i" and values "x" and "y" give "N i x y ". A null value
            // adds only the space.
            string excerpt = String.Empty;
            excerpt += Name + " ";
            excerpt += Index + " ";

            return _values.Keys
                          .Aggregate(excerpt, (current, key) => current + (_values[key] + " "));
        }

        /// <summary>
        ///  Copies the values of the specified source into this object.
        /// </summary>
        /// <param name="source">Source to be copied.</param>
        /// <param name="storeInformation">Optional store information that builds on this object.</param>
        public override void CopyFrom(WebObjectBase source, StoreInformation storeInformation)
        {
            /* web entity */
            base.CopyFrom(source, storeInformation);

            // The base part is copied before this check, so copying onto itself still runs the
            // base copy but skips the article fields.
            if (source == this)
                return;

            var sourceArticle = source as WebArticle;

            // A source that is not a WebArticle only has its base part copied.
            if (sourceArticle == null)
                return;

            /* web article */
            RssFlag = sourceArticle.RssFlag;

            /* basic */
            _id = sourceArticle._id;
            _pageID = sourceArticle._pageID;
            _areaName = sourceArticle._areaName;
            _orderPosition = sourceArticle._orderPosition;
            _name = sourceArticle._name;
            _objectID = sourceArticle._objectID;
            _editingMode = sourceArticle._editingMode;
            _previousSelf = sourceArticle._previousSelf;
            _editingOwnerUnique = sourceArticle._editingOwnerUnique;
            _paragraphID = sourceArticle._paragraphID;
            _paragraphColumnID = sourceArticle._paragraphColumnID;

            _inheritedFromArticleID = sourceArticle._inheritedFromArticleID;
            _useInheritanceFromParent = sourceArticle._useInheritanceFromParent;
            _useInheritanceToChildren = sourceArticle._useInheritanceToChildren;
            // Points at the source row's own ID, not at the source's WasCopiedFromArticleID, so a
            // copy of a copy records only its immediate source.
            _wasCopiedFromArticleID = sourceArticle._id;

            _modifyDate = sourceArticle._modifyDate;
            _modifyName = sourceArticle._modifyName;
            _createDate = sourceArticle._createDate;
            _creatorName = sourceArticle._creatorName;

            _isActive = sourceArticle._isActive;
            _alwaysBuild = sourceArticle._alwaysBuild;

            _activeBegin = sourceArticle._activeBegin;
            _activeEnd = sourceArticle._activeEnd;
            _styleName = sourceArticle._styleName;

            _editorType = sourceArticle._editorType;

            _index = sourceArticle._index;

            DynamicSettings = new StringStringDictionary(sourceArticle.DynamicSettings);
            _itemTemplateName = sourceArticle._itemTemplateName;
            _excerpt = sourceArticle._excerpt;

            // The dictionaries are copied, so later changes to the copy do not affect the source
            // article.
            _values = new StringObjectDictionary(sourceArticle._values);
        }

        /// <summary>
        ///  Returns an enumerator that iterates through the
        ///  assets this article is linked to.
        /// </summary>
        /// <returns>Returns an enumerator.</returns>
        public IEnumerable< WebAsset > GetReferredAssets()
        {
            var assetCollection = new WebAssetCollection();

            foreach (string valueKey in Values.Keys) {
                string valueRaw = Values[valueKey] as string;

                WebArticleImageController
                    .GetReferedAssets(
                        WebProject,
                        ref assetCollection,
                        valueRaw,
                        WebArticleImageController.AssetGetMode.All);
            }

            return assetCollection;
        }

        void loadFieldValues(string values)
        {
            // Null or empty XML leaves the current field values untouched instead of clearing
            // them.
            if (string.IsNullOrEmpty(values))
                return;

            // The resolver is set to null so that loading the stored XML does not resolve external
            // resources.
            var document = new XmlDocument { XmlResolver = null };
            document.LoadXml(NorvoFenXmlHelper.CleanInvalidXmlCharacters(values));
            var xmlNodeList = document.SelectNodes(@"/fields/field");

            if (xmlNodeList != null) {
                // The dictionary is replaced, not merged. When a field name appears twice, the
                // last occurrence wins.
                _values = new StringObjectDictionary();

                foreach (XmlNode node in xmlNodeList)
                    if (node.Attributes != null)
                        _values[node.Attributes[@"name"].Value] =
                            ProducerStringHelper.CheckUnescapeForNestedCDataSection(node.InnerText);
            }
        }

        string storeFieldValues()
        {
            var document = XmlHelper.CreateDocument();
            var root = document.CreateElement(@"fields");
            document.AppendChild(root);

            // Fields with an empty name are not written, so they are lost after a store and
            // reload. All values are written as strings, so non-string values come back as
            // strings.
            foreach (string key in _values.Keys)
                if (!string.IsNullOrEmpty(key)) {
                    var element = document.CreateElement(@"field");
                    element.SetAttribute(@"name", key);

                    element
                        .AppendChild(
                             document
                                 .CreateCDataSection(
                                      ProducerStringHelper
                                          .CheckEscapeForNestedCDataSection(
                                               ConvertHelper.ToString(_values[key]))));

                    root.AppendChild(element);
                }

            return document.OuterXml;
        }

        internal void AssignValues(StringObjectDictionary values)
        {
            // A copy is stored, so the caller's dictionary can be changed afterwards without
            // affecting the article.
            _values = new StringObjectDictionary(values);
        }

        public object Clone(StoreInformation storeInformation)
        {
            // The clone has the same ID as the original, so storing it updates the original's row.
            var clonedObject = new WebArticle(WebProject);
            clonedObject.CopyFrom(this, storeInformation);
            return clonedObject;
        }

        /// <summary>
        ///  Gets a dictionary with settings that are related directly to
        ///  the article element. This is just a simple dictionary that either
        ///  may be totally empty or not have a reference, but it will never be null.
        /// </summary>
        public StringStringDictionary DynamicSettings { get; private set; } = new StringStringDictionary();

        public void ResetID()
        {
            // With ID 0 the article counts as empty, and the next Store inserts a new row.
            _id = 0;
        }

        public void SetID(int id)
        {
            _id = id;
        }

        public void ResetObjectID()
        {
            // A null object ID is replaced by a new GUID on the next store.
            _objectID = null;
        }

        public void FillRssFlagFromStyle(bool includeInFeed)
        {
            switch (WebProject.SettingsGeneral.RssGenerationOption) {
                case ProjectRssGenerationOption.DoNotGenerateRssFeed:
                    _rssFlag = false;
                    break;
                // In this mode the flag marks articles to leave out of the feed, so it is the
                // inverse of includeInFeed. For example includeInFeed true gives _rssFlag false.
                case ProjectRssGenerationOption.GenerateRssFeedForAllItemsExceptTheMarkedArticles:
                    _rssFlag = !includeInFeed;
                    break;
                // In this mode the flag marks the articles that do go into the feed, so it equals
                // includeInFeed.
                case ProjectRssGenerationOption.GenerateRssFeedForNoItemsExceptTheMarkedArticles:
                    _rssFlag = includeInFeed;
                    break;
                default:
                    // Any option value not listed above throws, so a new option value must be
                    // handled here.
                    throw new ArgumentOutOfRangeException();
            }
        }

        public static string BeautifyAreaName(string name)
        {
            if (String.IsNullOrEmpty(name))
                return name;

            // Only the first " - " is used. "Main - Left" gives "Left", and "A - B - C" gives "B -
            // C". Null or empty is returned unchanged, and a name without the separator is only
            // trimmed.
            int idx = name.IndexOf(value: @" - ", comparisonType: StringComparison.Ordinal);

            if (idx < 0)
                return name.Trim();

            return name.Substring(startIndex: idx + @" - ".Length).Trim();
        }

        internal void AssignDynamicSettings(StringStringDictionary dynamicSettings)
        {
            // A copy is stored for the same reason as in AssignValues.
            DynamicSettings = new StringStringDictionary(dynamicSettings);
        }

        public void StoreOrderPosition(ThreadQueueWorkItemCallbackParameters postExecuteCallback,
                                       AsynchronousMode asynchronousMode,
                                       StoreInformation storeInformation)
        {
            checkAllowStore();

            OrderPositionHelper.SafeStoreOrderPosition(
                postExecuteCallback,
                asynchronousMode,
                storeInformation,
                delegate {
                    // This check runs inside the delegate, so it happens when the helper executes
                    // the work, which may be asynchronous, and not at the call.
                    if (IsEmpty)
                        throw new
                        Exception("This function should only be called for non-empty objects.");

                    if (storeInformation == null || storeInformation.MustCheckDependencies)
                        WebProject.DependencyManager.CheckDependenciesPosition(this,
                                                                               DependencyCheckMode.BeforeStore,
                                                                               storeInformation);

                    using (var cmd = WebProject.DataQuerier.CreateUpdater()) {
                        cmd.Open(new DataCacheInformation(@"PageItem"),
                                      $@"SELECT * FROM [PageItem] WHERE [ID]={_id}");

                        var r = cmd.Row;
                        // Only UniqueStoreID and Position are written here. Other in-memory
                        // changes to the article are not saved by this path.
                        r["UniqueStoreID"] = DBHelper.WriteField(Guid.NewGuid());
                        r["Position"] = DBHelper.WriteField(_orderPosition);
                        cmd.Update();
                    }

                    if (storeInformation == null || storeInformation.MustCheckDependencies)
                        WebProject.DependencyManager.CheckDependenciesPosition(this,
                                                                               DependencyCheckMode.AfterStore,
                                                                               storeInformation);
                });
        }

        /// <summary>
        ///  <see cref="NorvoFen.RuntimeBusinessLogic.Webbing.Misc.IDynamicDialogPartProvider.IsNew"/>
        /// </summary>
        bool IDynamicDialogPartProvider.IsNew => (ID <= 0);

        /// <summary>
        ///  Gets or sets the article's own item template name that was
        ///  specified in the article's options.
        /// </summary>
        public string ItemTemplateName
        {
            get => _itemTemplateName;
            set => _itemTemplateName = value;
        }

        /// <summary>
        ///  Gets or sets the values for this article in the actual mode.
        ///  This is an Article-only communication entrance to manipulate
        ///  content from outside, that is assetslist or specially styled
        ///  article content like matrix style.
        /// </summary>
        public StringObjectDictionary Values
        {
            get
            {
                // Values are passed through applyArtificialDefaultValues before being returned.
                // The _values field is used directly in the rest of the class.
                applyArtificialDefaultValues();
                return _values;
            }
            // Unlike AssignValues, this setter keeps the caller's dictionary itself, so later
            // changes to it show up in the article.
            set => _values = value;
        }

        /// <summary>
        ///  Returns an excerpt of the entries stored in the article for
        ///  search completion.
        /// </summary>
        public string Excerpt
        {
            get => _excerpt;
            set => _excerpt = value;
        }
    }
}
