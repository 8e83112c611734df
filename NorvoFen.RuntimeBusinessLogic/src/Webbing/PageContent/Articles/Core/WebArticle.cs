/*
 * Represents one article row of the PageItem table. It loads the row from a DataRow, writes it
 * back through a transaction updater, deletes it and copies it, and it rebuilds the search index
 * and excerpt from the article style and field values before each store. Parent page, container,
 * paragraph and column are kept only as integer IDs and resolved through the project's managers on
 * each property read. Presentation settings live in the DynamicSettings string dictionary, with
 * fallbacks to style defaults, while content fields live in a separate dictionary serialized as
 * XML. Store and Delete return early in read-only mode and otherwise wrap their database work
 * between Before and After dependency checks unless the StoreInformation turns them off.
 */
using LiteDB;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Xml;
using ZetaAsync;
using NorvoFen.CommonInterfaces;
using NorvoFen.Data;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Base;
using NorvoFen.Data.Abstract;
using Ralvenor.VoyagerLibrary.Data.Caching;
using NorvoFen.RuntimeBase;
using NorvoFen.RuntimeBase.App;
using NorvoFen.RuntimeBase.Model;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.Common;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions;
using NorvoFen.RuntimeBusinessLogic.Properties;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Rendering.Rss;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.Dependencies;
using NorvoFen.RuntimeBusinessLogic.Webbing.Editing;
using NorvoFen.RuntimeBusinessLogic.Webbing.Misc;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Indexing;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Symlinks.Helper;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Containers.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns.Deletion;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Symlinks.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using Ralvenor.VoyagerLibrary.Common;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Core
{
    /// <summary>
    /// The debugger display reads Container, Paragraph and ParagraphColumn through their lookup
    /// properties, so showing an article in the debugger runs manager lookups for each of them.
    /// </summary>
    [ComVisible(true)]
    [DebuggerDisplay("ID = {_id}, " +
                     "cont = 'ID: {Container.ID}, order: {Container.OrderPosition}', " +
                     "para = 'ID: {Paragraph.ID}, order: {Paragraph.OrderPosition}', " +
                     "col = 'ID: {ParagraphColumn.ID}, order: {ParagraphColumn.OrderPosition}', " +
                     "order = {OrderPosition}, " +
                     "name = {_name}, " +
                     "page ID = {_pageID}")]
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
            ICssProps,
            IEditingModeCapable,
            ISymlinkableEntity
    {
        private DateTime _activeBegin;
        private DateTime _activeEnd;
        private bool _alwaysBuild;
        private string _areaName;
        private string _creatorName;
        /// <summary>
        /// Database key. A value of zero or less means the article has not been stored yet (see
        /// IsEmpty), and Store passes this field by reference to the updater so the stored key can
        /// be written back here.
        /// </summary>
        private int _id;
        private string _index;
        private string _modifyName;
        private string _name;
        private string _objectID;
        private string _previousSelf;
        private string _editingOwnerUnique;
        private int _orderPosition;
        /// <summary>
        /// The parent IDs are what gets persisted. The Page, Container, Paragraph and
        /// ParagraphColumn properties resolve them on every read, and zero means no parent.
        /// </summary>
        private int _pageID;
        private int _paragraphColumnID;
        private int _paragraphID;
        private int _containerID;
        private bool _rssFlag;
        private string _styleName;
        private string _uniqueStoreID;
        private string _excerpt;
        private string _itemTemplateName;
        /// <summary>
        /// A style pinned through the internal ArticleStyle setter. While it is null, GetStyle
        /// looks the style up by StyleName on every call.
        /// </summary>
        private IArticleStyleLike _style;
        /// <summary>
        /// Symlink data: a positive _targetArticleID makes this article a symlink, and
        /// _wasCopiedFromArticleID receives the source article's ID in copyInheritanceValues.
        /// </summary>
        private int _wasCopiedFromArticleID;
        private int _targetArticleID;

        /// <summary>
        /// Free-form presentation settings under keys such as name-align, name-level, name-color,
        /// cssClass, inlineCss and groupID. They are serialized into the DynamicSettings column on
        /// store and replaced as a whole on Load, CopyFrom and AssignDynamicSettings.
        /// </summary>
        public StringStringDictionary DynamicSettings { get; private set; } =
            new StringStringDictionary();

        /// <summary>
        /// Creates an article with no parent IDs. AllowStore has only a getter, so it can be set
        /// only in a constructor, and both constructors set it to true.
        /// </summary>
        public WebArticle(WebProject project)
            : base(project)
        {
            AllowStore = true;
        }

        /// <summary>
        /// Only the page ID is taken from the parent; the container, paragraph and column IDs stay
        /// zero until assigned.
        /// </summary>
        public WebArticle(WebPage parentPage)
            : base(parentPage.WebProject)
        {
            _pageID = parentPage.ID;
            AllowStore = true;
        }

        /// <summary>
        /// Reload returns early for an empty article, and StoreOrderPosition throws for one.
        /// </summary>
        public override bool IsEmpty => _id <= 0;

        public string StyleName
        {
            get
            {
                return _styleName;
            }
            set
            {
                _styleName = value;
            }
        }

        public ArticleEditorType EditorType { get; set; }

        /// <summary>
        /// The parent page item.
        /// </summary>
        [JsonIgnore]
        public WebPage Page
        {
            get
            {
                // No page reference is kept; each read asks the page manager again with the
                // current _pageID.
                return WebProject.PageManager.GetPageByID(_pageID);
            }

            set
            {
                // Null stores 0. Store writes PageID as that plain value, while the other three
                // parent IDs are written as DBNull when zero or less.
                _pageID = (value == null ? 0 : value.ID);
            }
        }

        /// <summary>
        /// The parent container item.
        /// </summary>
        [JsonIgnore]
        public WebContainer Container
        {
            get
            {
                return WebProject.ContainerManager.GetContainerByID(_containerID);
            }

            set
            {
                // Null clears the link to 0, which Store writes to ContainerID as DBNull.
                _containerID = (value == null ? 0 : value.ID);
            }
        }

        /// <summary>
        /// The parent paragraph item.
        /// </summary>
        [JsonIgnore]
        public WebParagraph Paragraph
        {
            get
            {
                return WebProject.ParagraphManager.GetParagraphByID(_paragraphID);
            }

            set
            {
                // Null clears the link to 0, which Store writes to ParagraphID as DBNull.
                _paragraphID = (value == null ? 0 : value.ID);
            }
        }

        /// <summary>
        /// The paragraph column item.
        /// </summary>
        [JsonIgnore]
        public WebParagraphColumn ParagraphColumn
        {
            get
            {
                return WebProject.ParagraphColumnManager.GetParagraphColumnByID(
                    _paragraphColumnID);
            }

            set
            {
                // Null clears the link to 0, which Store writes to ParagraphColumnID as DBNull.
                _paragraphColumnID = (value == null ? 0 : value.ID);
            }
        }

        /// <summary>
        /// The index data for this article. This is not necessarily the same
        /// as the value being generated from the IndexCreator class because a layout may have
        /// a handmade one: Performance! <see cref="WebArticleIndexCreator"/>
        /// </summary>
        public string Index
        {
            get
            {
                return _index;
            }

            set
            {
                _index = value;
            }
        }

        /// <summary>
        /// Read-only here; the value changes only through Load, Store's write-back, CopyFrom, SetID
        /// and ResetID.
        /// </summary>
        public int ID => _id;

        [JsonIgnore]
        string IArticleLike.TypeName => "Article";

        /// <summary>
        /// Style and StyleSafe both go through GetStyle, so they follow the same
        /// pinned-style-or-lookup rule.
        /// </summary>
        IArticleStyleLike IArticleLike.Style => GetStyle();

        IArticleStyleLike IArticleLike.StyleSafe => GetStyle();

        public int PageID { get { return _pageID; } set { _pageID = value; } }
        public int ContainerID { get { return _containerID; } set { _containerID = value; } }
        public int ParagraphID { get { return _paragraphID; } set { _paragraphID = value; } }
        public int ParagraphColumnID { get { return _paragraphColumnID; } set { _paragraphColumnID = value; } }

        public string AreaName { get { return _areaName; } set { _areaName = value; } }
        /// <summary>
        /// For example, the area name "2 - Main column" yields "Main column".
        /// </summary>
        public string AreaNameIntelligent => BeautifyAreaName(_areaName);

        public string Name { get { return _name; } set { _name = value; } }


        /// <summary>
        /// Each read builds a new object from the name getters, so Align, Color and Level include
        /// style defaults. Reading it and assigning it back therefore stores those defaults as
        /// explicit DynamicSettings entries. Assigning null sets all four to null.
        /// </summary>
        public HeadlineInformation HeadlineInformation
        {
            get
            {
                return new HeadlineInformation()
                {
                    Align = this.NameAlign,
                    Color = this.NameColor,
                    Level = this.NameLevel,
                    Text = this.Name,
                };
            }

            set
            {
                this.NameAlign = value?.Align;
                this.NameColor = value?.Color;
                this.NameLevel = value?.Level;
                this.Name = value?.Text;
            }
        }

        /// <summary>
        /// Falls back to ObjectID only when the name is null or empty. A whitespace-only name is
        /// trimmed to an empty string and is not replaced.
        /// </summary>
        public string NameIntelligent
        {
            get
            {
                if (!string.IsNullOrEmpty(_name))
                    return _name.Trim();
                return ObjectID;
            }
        }

        public string NameAlign
        {
            get
            {
                // Only a null lookup result triggers the style default. An explicitly stored empty
                // string is returned as it is, unlike NameLevel and NameColor, which also fall
                // back on an empty value.
                string result = this.DynamicSettings["name-align"];
                if (result == null)
                {
                    var style = this.ArticleStyle;
                    if (style == null)
                        return string.Empty;
                    // GetStyle returns WebArticleStyle, so this cast matches whatever ArticleStyle
                    // resolved.
                    result = StyleDefaultHelper.GetDefault((WebArticleStyle)style, "_nameAlign");
                    if (!string.IsNullOrEmpty(result))
                        return result;
                    return string.Empty;
                }
                return result;
            }

            set
            {
                var ds = this.DynamicSettings;
                if (ds == null)
                    return;
                ds["name-align"] = value;
            }
        }


        public string CssClass
        {
            // Returns null when the key is absent; there is no style fallback for the CSS class or
            // the inline CSS.
            get => this.DynamicSettings?["cssClass"];

            set
            {
                var ds = this.DynamicSettings;
                if (ds == null)
                    return;
                ds["cssClass"] = value;
            }
        }


        public string InlineCss
        {
            get => this.DynamicSettings?["inlineCss"];

            set
            {
                var ds = this.DynamicSettings;
                if (ds == null)
                    return;
                ds["inlineCss"] = value;
            }
        }

        public string NameLevel
        {
            get
            {
                // A null or empty entry falls back first to the style's _nameLevel default and
                // then to "h2", so this getter never returns an empty value.
                string result = this.DynamicSettings["name-level"];
                if (string.IsNullOrEmpty(result))
                {
                    var style = this.ArticleStyle;
                    if (style == null)
                        return "h2";
                    result = StyleDefaultHelper.GetDefault((WebArticleStyle)style, "_nameLevel");
                    if (!string.IsNullOrEmpty(result))
                        return result;
                    return "h2";
                }
                return result;
            }

            set
            {
                this.DynamicSettings["name-level"] = value;
            }
        }

        public string NameColor
        {
            get
            {
                // Falls back to the style default and finally to an empty string when neither the
                // settings nor the style give a color.
                string result = this.DynamicSettings["name-color"];
                if (string.IsNullOrEmpty(result))
                {
                    var style = this.ArticleStyle;
                    if (style == null)
                        return "";
                    result = StyleDefaultHelper.GetDefault((WebArticleStyle)style, "_nameColor");
                    if (!string.IsNullOrEmpty(result))
                        return result;
                    return "";
                }
                return result;
            }

            set
            {
                this.DynamicSettings["name-color"] = value;
            }
        }

        public string GroupID
        {
            get
            {
                // Kept only in DynamicSettings and has no default value.
                return this.DynamicSettings["groupID"];
            }

            set
            {
                this.DynamicSettings["groupID"] = value;
            }
        }
        public string ObjectID { get { return _objectID; } set { _objectID = value; } }

        /// <summary>
        /// Editing mode: The way the article is being edited in preview.
        /// </summary>
        public EditingMode EditingMode { get; set; }

        public string PreviousSelf
        {
            get
            {
                return _previousSelf;
            }
            set
            {
                _previousSelf = value;
            }
        }

        public string EditingOwnerUnique { get { return _editingOwnerUnique; } set { _editingOwnerUnique = value; } }

        /// <summary>
        /// Starts as the construction time. Load overwrites it from DateCreated, and
        /// CopyAndStoreDeepFrom resets it to the current time.
        /// </summary>
        public DateTime CreateDate { get { return _createDate; } set { _createDate = value; } }
        private DateTime _createDate = DateTime.Now;

        /// <summary>
        /// Store(DataRow) sets the modify date to the current time on every write, so a value
        /// assigned here lasts only until the next store.
        /// </summary>
        public DateTime ModifyDate { get { return _modifyDate; } set { _modifyDate = value; } }
        private DateTime _modifyDate = DateTime.Now;

        public string CreatorName { get { return _creatorName; } set { _creatorName = value; } }

        /// <summary>
        /// New articles start active until Load or CopyFrom sets otherwise.
        /// </summary>
        public bool IsActive { get { return _isActive; } set { _isActive = value; } }
        private bool _isActive = true;

        // new for 2.0
        public bool AlwaysBuild { get { return _alwaysBuild; } set { _alwaysBuild = value; } }

        /// <summary>
        /// Validate rejects ActiveBegin later than ActiveEnd, but only when both dates pass
        /// DateTimeHelper.IsDateValid.
        /// </summary>
        public DateTime ActiveBegin { get { return _activeBegin; } set { _activeBegin = value; } }
        public DateTime ActiveEnd { get { return _activeEnd; } set { _activeEnd = value; } }
        public bool RssFlag { get { return _rssFlag; } set { _rssFlag = value; } }
        private bool AllowStore { get; }

        public int CompareTo(object other)
        {
            // A non-article argument becomes null, and CompareTo then returns -1 for it.
            return CompareTo(other as WebArticle);
        }

        public int CompareTo(WebArticle other)
        {
            // This article sorts before null.
            if (other == null)
                return -1;
            // Equal IDs count as equal even when positions differ; otherwise articles sort by
            // OrderPosition. Two different articles at the same position are ordered by ID.
            if (_id.CompareTo(other._id) == 0)
                return 0;
            // For example, (ID 5, position 1) comes before (ID 3, position 2). (ID 5, position 2)
            // against (ID 3, position 2) falls to the ID comparison, and ID 3 comes first.
            int result = _orderPosition.CompareTo(other._orderPosition);
            return result != 0 ? result : _id.CompareTo(other._id);
        }

        public bool Equals(WebArticle other)
        {
            // Equality therefore means the same ID, whatever the position or any other field; two
            // unsaved articles with ID 0 are equal.
            return (this.CompareTo(other) == 0);
        }

        public int OrderPosition { get { return _orderPosition; } set { _orderPosition = value; } }

        public string UniqueStoreID
        {
            get
            {
                // Store and StoreOrderPosition write a fresh GUID to the UniqueStoreID column
                // without updating this field, so it matches the database again only after Load or
                // Reload.
                return _uniqueStoreID;
            }

            set
            {
                _uniqueStoreID = value;
            }
        }

        /// <summary>
        /// Called first by Store(DataRow) and by StoreOrderPosition; it throws
        /// ZpRuntimeBusinessLogicException when AllowStore is false.
        /// </summary>
        private void checkAllowStore()
        {
            if (AllowStore)
                return;
            throw new ZpRuntimeBusinessLogicException("Element is not allowed to be stored.");
        }


        /// <summary>
        /// Delete :-)
        /// </summary>
        /// <param name="storeInformation"></param>
        public override void Delete(StoreInformation storeInformation)
        {
            // In a read-only project the delete silently does nothing: no dependency checks, no
            // row removal, no column cleanup.
            if (WebProject.ReadOnlyMode == ReadOnlyMode.ReadOnly)
                return;
            // The column is resolved here and handed to CheckDeleteEmptyColumn at the end, after
            // this article's row has been removed.
            var col = this.ParagraphColumn;

            // A null StoreInformation means the checks run. They are skipped only when a
            // StoreInformation is given with MustCheckDependencies set to false. The same rule is
            // used in Store and StoreOrderPosition.
            if (storeInformation == null || storeInformation.MustCheckDependencies)
            {
                WebProject.DependencyManager.CheckDependencies(this, DependencyCheckMode.BeforeDelete, storeInformation);
            }
            // The base deletion runs first, then the PageItem row is deleted by its ID.
            base.Delete(storeInformation);

            var dataQuerier = WebProject.DataQuerier;
            if (dataQuerier != null)
            {
                // Without a DataQuerier the row removal is skipped, but the AfterDelete check and
                // the column cleanup still run.
                var parameters = dataQuerier.CreateParameterCollection(dataQuerier.CreateParameter("@ID", _id));
                const string sql = "DELETE FROM [PageItem] WHERE [ID]=@ID";
                dataQuerier.ExecuteNonQuery(sql, parameters, new DataCacheInformation("PageItem"));
            }

            if (storeInformation == null || storeInformation.MustCheckDependencies)
            {
                WebProject.DependencyManager.CheckDependencies(this, DependencyCheckMode.AfterDelete, storeInformation);
            }

            // Maybe delete column, too.
            ParagraphColumnDeletionController.CheckDeleteEmptyColumn(col, storeInformation);

        }


        /// <summary>
        /// Copies another article and stores it, so it gets a new ID.
        /// </summary>
        /// <param name="sourceArticle"></param>
        /// <param name="destinationPage"></param>
        /// <param name="destinationColumn"></param>
        /// <param name="storeInformation"></param>
        /// <param name="asSymlink"></param>
        public void CopyAndStoreDeepFrom(WebArticle sourceArticle, WebPage destinationPage,
            WebParagraphColumn destinationColumn,
            StoreInformation storeInformation,
            bool asSymlink)
        {
            // CopyFrom also copies the source's ID and parents and records the source ID as the
            // copied-from ID. The lines below then replace the ID and parents, so Store's query by
            // ID 0 gets a new row instead of the source's.
            this.CopyFrom(sourceArticle, storeInformation);

            _pageID = destinationPage.ID;
            _id = 0;
            // A new object ID is generated from the name, so the copy does not reuse the source's
            // ObjectID, which Validate checks against other articles.
            _objectID = WebProject.ArticleManager.GenerateArticleObjectID(_name, -1);

            // With a destination column, the paragraph and container IDs come from that column.
            // Without one, all three IDs are cleared and the copy is attached only to the
            // destination page.
            if (destinationColumn != null)
            {
                _paragraphColumnID = destinationColumn.ID;
                _paragraphID = destinationColumn.ParagraphID;
                _containerID = destinationColumn.ContainerID;
            }
            else
            {
                _paragraphColumnID = 0;
                _paragraphID = 0;
                _containerID = 0;
            }

            // The creation date and creator are reset to the current time and user; Store(DataRow)
            // then sets the modify date and user.
            _createDate = DateTime.Now;
            _creatorName = WebProject.SettingsGeneral.CurrentUserSamName;

            // A symlink copy always points at the final target, never at another symlink. For
            // example, copying article 12, which targets 7, gives target 7, while copying a plain
            // article 12 gives target 12. When asSymlink is false, the target copied by CopyFrom
            // stays.
            if (asSymlink)
            {
                if (sourceArticle.IsSymlink)
                    _targetArticleID = sourceArticle._targetArticleID;
                else _targetArticleID = sourceArticle.ID;
            }

            // Store fills the default item template, recalculates the index and excerpt, runs the
            // dependency checks and writes the new key into _id.
            Store(storeInformation);

        }

        /// <summary>
        /// This function is here for CopyAndStoreDeepFrom() - Do not use it yourself.
        /// </summary>
        public void ResetID()
        {
            _id = 0;
        }
        /// <summary>
        /// This function is here for CopyAndStoreDeepFrom() - Do not use it yourself.
        /// </summary>
        public void SetID(int id)
        {
            _id = id;
        }

        /// <summary>
        /// With ObjectID null, the next Store(DataRow) assigns a new GUID string.
        /// </summary>
        public void ResetObjectID()
        {
            _objectID = null;
        }

        /// <summary>
        /// Returns true when RssFlag or AlwaysBuild changed, comparing them with the values saved
        /// at entry.
        /// </summary>
        public bool FillThingsFromStyle(WebArticleStyle style)
        {
            var bak = _rssFlag;
            var bak2 = _alwaysBuild;

            // Fill "AlwaysBuild" and "RSS" according to the project settings and the style settings.

            bool innerValue;
            // The project's RSS option decides how the style's IncludeArticleInRssFeed flag
            // counts. It is ignored (always false) when no feed is generated, inverted in the
            // all-except-marked mode and used as it is in the none-except-marked mode. Any other
            // option throws.
            switch (WebProject.SettingsGeneral.RssGenerationOption)
            {
                case ProjectRssGenerationOption.DoNotGenerateRssFeed:
                    innerValue = false;
                    break;
                case ProjectRssGenerationOption
                           .GenerateRssFeedForAllItemsExceptTheMarkedArticles:
                    innerValue = !style.IncludeArticleInRssFeed;
                    break;
                case ProjectRssGenerationOption
                           .GenerateRssFeedForNoItemsExceptTheMarkedArticles:
                    innerValue = style.IncludeArticleInRssFeed;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
            _rssFlag = innerValue;

            // AlwaysBuild can only be switched on here; a style with AlwaysBuildPage false leaves
            // the current value as it was.
            if (style != null)
            {
                if (style.AlwaysBuildPage)
                    _alwaysBuild = style.AlwaysBuildPage;
            }

            // For example, with RssFlag true on entry and the option DoNotGenerateRssFeed, RssFlag
            // becomes false and the method returns true even though AlwaysBuild stayed the same.
            return (bak != _rssFlag || (!(bak2 == _alwaysBuild)));
        }

        /// <summary>
        /// Removes the leading "x - " part from area names.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public static string BeautifyAreaName(string name)
        {
            // Null or empty input is returned unchanged; a name without the separator is only
            // trimmed.
            if (string.IsNullOrEmpty(name))
                return name;
            int i = name.IndexOf(" - ", StringComparison.Ordinal);
            if (i < 0)
                return name.Trim();
            // Only the first separator counts, so "1 - Top - Left" becomes "Top - Left".
            return name.Substring(i + " - ".Length).Trim();
        }

        internal void AssignDynamicSettings(StringStringDictionary dynamicSettings)
        {
            this.DynamicSettings = new StringStringDictionary(dynamicSettings);
        }

        /// <summary>
        /// Writes only the position and a new UniqueStoreID, not the whole row, so other in-memory
        /// changes stay unsaved. It throws for an article that has no positive ID.
        /// </summary>
        public void StoreOrderPosition(OrderPositionStoreInformation orderPositionStoreInformation)
        {
            checkAllowStore();
            OrderPositionHelper.SafeStoreOrderPosition(orderPositionStoreInformation, () =>
            {
                if (IsEmpty)
                    throw new ZpRuntimeBusinessLogicException(
                        "This function should only be called for non-empty objects.");
                var storeInformation =
                    (StoreInformation)orderPositionStoreInformation.StoreInformation;

                if (IsEmpty)
                {
                    Store(storeInformation);
                    return;
                }

                if (storeInformation == null || storeInformation.MustCheckDependencies)
                {
                    // This path uses the position-specific dependency checks rather than the full
                    // BeforeStore and AfterStore checks that Store runs.
                    WebProject.DependencyManager.CheckDependenciesPosition(this, DependencyCheckMode.BeforeStore,
                storeInformation);
                }
                var dataQuerier = WebProject.DataQuerier;
                if (dataQuerier != null)
                {
                    // The new GUID goes in as a parameter, while the position and ID are put into
                    // the SQL text as integers.
                    var parameters = dataQuerier.CreateParameterCollection(
                        dataQuerier.CreateParameter("@U", Guid.NewGuid().ToString("N")));
                    string sql = $"UPDATE [PageItem] SET [UniqueStoreID]=@U, [Position]={_orderPosition} WHERE [ID]={_id}";
                    dataQuerier.ExecuteNonQuery(sql, parameters, new DataCacheInformation("PageItem"));
                }

                if (storeInformation == null || storeInformation.MustCheckDependencies)
                {
                    WebProject.DependencyManager.CheckDependenciesPosition(this, DependencyCheckMode.AfterStore,
                storeInformation);
                }
            });
        }




        /// <summary>
        /// A dialog treats the article as new while it has no positive ID, which matches IsEmpty.
        /// </summary>
        bool IDynamicDialogPartProvider.IsNew => this.ID <= 0;




        #region Item Template

        public string ItemTemplateName
        {
            // new for 2.0: ItemTemplate
            get => _itemTemplateName;
            set => _itemTemplateName = value;
        }

        #endregion


        #region Path C
        /// <summary>
        /// The getter first calls applyArtificialDefaultValues, whose body is empty, and then
        /// returns the dictionary itself. Changing the returned dictionary changes the article's
        /// field values directly, and the setter keeps the given reference.
        /// </summary>
        public StringObjectDictionary Values
        {
            get
            {
                applyArtificialDefaultValues();
                return _values;
            }

            set
            {
                _values = value;
            }
        }

        /// <summary>
        /// The default excerpt is a summarized index which strips any HTML tags and other unimportant stuff.
        /// </summary>
        public string Excerpt
        {
            // Trimmed on read. Store recalculates the excerpt in updateCalculatedFields, so a
            // value set here lasts only until the next store.
            get
            {
                return _excerpt?.Trim();
            }

            set
            {
                _excerpt = value;
            }
        }

        /// <summary>
        /// Reload this object from the database
        /// </summary>
        public void Reload()
        {
            // An unsaved article has no row to reload.
            if (IsEmpty)
                return;
            const string sql = @"SELECT *
                    FROM [PageItem]
                    WHERE [ID]=@ID";

            var dataQuerier = WebProject.DataQuerier;
            // Without a DataQuerier the row is null, so Load performs only the base load and this
            // article's own fields stay as they were.
            var row =
                dataQuerier?.ExecuteRow(sql,
                dataQuerier.CreateParameterCollection(dataQuerier.CreateParameter("@ID", _id)),
                new DataCacheInformation("PageItem"));
            this.Load(row);
        }

        private void applyArtificialDefaultValues()
        {
            // Intentionally left empty. Note: If you want to use ArtificialDefaultValue, you should do 
            // it in the StyleAdapter and in StyleElement.
        }

        /// <summary>
        /// The internal setter pins a style object that GetStyle then prefers over the lookup by
        /// StyleName.
        /// </summary>
        public IArticleStyleLike ArticleStyle
        {
            get
            {
                return GetStyle();
            }

            internal set
            {
                _style = value;
            }
        }

        #region Variable Fields
        private StringObjectDictionary _values = new StringObjectDictionary();

        #endregion
        #endregion

        public WebArticle Article
        {
            get
            {
                return this;
            }
        }

        public override void Load(DataRow row)
        {
            // The base class loads first; a null row leaves all of this class's fields unchanged.
            base.Load(row);
            if (row == null)
                return;
            DBHelper.ReadField(out _id, row["ID"]);
            DBHelper.ReadField(out _uniqueStoreID, row["UniqueStoreID"]);
            DBHelper.ReadField(out _pageID, row["PageID"]);
            DBHelper.ReadField(out _areaName, row["Area"]);
            DBHelper.ReadField(out _orderPosition, row["Position"]);
            DBHelper.ReadField(out _name, row["Name"]);
            DBHelper.ReadField(out _objectID, row["ObjectID"]);
            // EditingMode.Normal is the default handed to the enum read.
            EditingMode = DBHelper.ReadFieldEnum(row["EditingMode"], EditingMode.Normal);
            DBHelper.ReadField(out _previousSelf, row["PreviousSelf"]);
            DBHelper.ReadField(out _editingOwnerUnique, row["EditingOwnerUnique"]);
            DBHelper.ReadField(out _containerID, row["ContainerID"]);
            DBHelper.ReadField(out _paragraphID, row["ParagraphID"]);
            DBHelper.ReadField(out _paragraphColumnID, row["ParagraphColumnID"]);

            loadSymlinkValues(row);

            DBHelper.ReadField(out _modifyDate, row["DateModified"]);
            DBHelper.ReadField(out _createDate, row["DateCreated"]);
            DBHelper.ReadField(out _modifyName, row["UserNameModified"]);
            DBHelper.ReadField(out _creatorName, row["Creator"]);
            DBHelper.ReadField(out _isActive, row["Active"]);
            DBHelper.ReadField(out _alwaysBuild, row["AlwaysBuild"]);
            DBHelper.ReadField(out _activeBegin, row["ActiveBegin"]);
            DBHelper.ReadField(out _activeEnd, row["ActiveEnd"]);
            DBHelper.ReadField(out _styleName, row["Style"]);
            int t;
            // MetaInfo holds the editor type as an integer, the same value Store writes back with
            // the opposite cast.
            DBHelper.ReadField(out t, row["MetaInfo"]);
            EditorType = (ArticleEditorType)t;
            DBHelper.ReadField(out _index, row["Index"]);
            string ds;
            DBHelper.ReadField(out ds, row["DynamicSettings"]);
            // The whole dictionary is replaced, so settings changed in memory before Load are
            // discarded.
            this.DynamicSettings = LoadDynamicSettings(ds);
            DBHelper.ReadField(out _rssFlag, row["RssFlag"]);
            // new for 2.0: ItemTemplate
            DBHelper.ReadField(out _itemTemplateName, row["ItemTemplate"]);
            // new for 2.0: Excerpt
            DBHelper.ReadField(out _excerpt, row["Excerpt"]);

            // Read "FieldValues" as XML and save it in _values (also part of 2.1).
            string fieldValues;
            // A null or empty FieldValues column leaves the in-memory field values as they were,
            // because loadFieldValues parses only non-empty XML.
            DBHelper.ReadField(out fieldValues, row["FieldValues"]);
            this.loadFieldValues(fieldValues);
        }




        public override void Store(StoreInformation storeInformation)
        {
            if (WebProject.ReadOnlyMode == ReadOnlyMode.ReadOnly)
                return;

            // Order matters. The item template and the recalculated index and excerpt are set
            // before the BeforeStore check, so the dependency checks and the row write both see
            // the final values.
            if (string.IsNullOrEmpty(_itemTemplateName))
            {
                this.SetDefaultItemTemplate();
            }
            updateCalculatedFields();

            if (storeInformation == null || storeInformation.MustCheckDependencies)
            {
                WebProject.DependencyManager.CheckDependencies(this, DependencyCheckMode.BeforeStore, storeInformation);
            }

            base.Store(storeInformation);
            var dataQuerier = WebProject.DataQuerier;
            // The updater opens the row selected by the current ID, which finds none for ID 0.
            // CheckGetOrAddNewRow then supplies a row to fill, and Update receives _id by
            // reference so the stored key can be written back.
            using (var transaction = dataQuerier?.CreateUpdater())
            {
                transaction?.Open(new DataCacheInformation("PageItem"), $"SELECT * FROM [PageItem]  WHERE [ID]={_id}");
                var row = transaction?.CheckGetOrAddNewRow();
                // This goes to the protected DataRow overload below, which runs checkAllowStore
                // and fills every column.
                Store(row, storeInformation);
                transaction?.Update(ref _id, "PageItem");
            }

            if (storeInformation == null || storeInformation.MustCheckDependencies)
            {
                WebProject.DependencyManager.CheckDependencies(this, DependencyCheckMode.AfterStore, storeInformation);
            }
        }

        protected override void Store(DataRow row, StoreInformation storeInformation)
        {
            checkAllowStore();
            base.Store(row, storeInformation);
            _modifyDate = DateTime.Now;
            _modifyName = WebProject.SettingsGeneral.CurrentUserSamName;

            // The ObjectID is normalized. Null or whitespace becomes a new GUID string, and so
            // does a value over 250 characters after trimming. For example, "  intro  " is stored
            // as "intro".
            if (string.IsNullOrEmpty(_objectID))
                _objectID = String.Empty;
            _objectID = _objectID.Trim();
            if (string.IsNullOrEmpty(_objectID))
                _objectID = Guid.NewGuid().ToString();
            if (_objectID.Length > 250)
                _objectID = Guid.NewGuid().ToString();

            // Every store writes a fresh GUID to UniqueStoreID, so each write leaves a new value
            // in that column.
            row["UniqueStoreID"] = DBHelper.WriteField(Guid.NewGuid());
            row["PageID"] = DBHelper.WriteField(_pageID);
            // Parent IDs of zero or less are written as DBNull rather than 0.
            row["ContainerID"] = DBHelper.WriteField(_containerID, NullBehaviour.DBNullIfLessThanOrEqualToZero);
            row["ParagraphID"] = DBHelper.WriteField(_paragraphID, NullBehaviour.DBNullIfLessThanOrEqualToZero);
            row["ParagraphColumnID"] = DBHelper.WriteField(_paragraphColumnID, NullBehaviour.DBNullIfLessThanOrEqualToZero);

            storeSymlinkValues(row);

            row["Area"] = DBHelper.WriteField(_areaName);
            row["Position"] = DBHelper.WriteField(_orderPosition);
            row["ObjectID"] = DBHelper.WriteField(_objectID);
            row["EditingMode"] = DBHelper.WriteFieldInteger((int)EditingMode);
            row["PreviousSelf"] = DBHelper.WriteField(_previousSelf);
            row["EditingOwnerUnique"] = DBHelper.WriteField(_editingOwnerUnique);
            row["DateModified"] = DBHelper.WriteField(_modifyDate);
            row["DateCreated"] = DBHelper.WriteField(_createDate);
            row["UserNameModified"] = DBHelper.WriteField(_modifyName);
            row["Creator"] = DBHelper.WriteField(_creatorName);
            row["Active"] = DBHelper.WriteField(_isActive);
            row["AlwaysBuild"] = DBHelper.WriteField(_alwaysBuild);
            row["ActiveBegin"] = DBHelper.WriteField(_activeBegin);
            row["ActiveEnd"] = DBHelper.WriteField(_activeEnd);
            row["Style"] = DBHelper.WriteField(_styleName);
            row["MetaInfo"] = DBHelper.WriteField((int)EditorType);
            row["DynamicSettings"] = DBHelper.WriteField(StoreDynamicSettings(this.DynamicSettings));
            row["Name"] = DBHelper.WriteField(_name);
            row["Index"] = DBHelper.WriteField(_index);
            row["RssFlag"] = DBHelper.WriteField(_rssFlag);
            // new for 2.0: ItemTemplate
            row["ItemTemplate"] = DBHelper.WriteField(_itemTemplateName);
            // new for 2.0: Excerpt
            row["Excerpt"] = DBHelper.WriteField(_excerpt);
            // new for 2.1
            row["FieldValues"] = DBHelper.WriteField(storeFieldValues());
            row["DontCache"] = DBHelper.WriteField(true);

            // Every article write marks the project as modified, and also the page's project
            // folder when the page and its folder resolve.
            WebProject.BuildStateModified = true;
            Page?.ProjectFolder?.BuildStateModified = true;
        }

        public override bool Validate(bool throwOnInvalid = true)
        {
            // The checks below run in order and stop at the first failure: date range, ObjectID
            // already in use (this article's ID is passed along), then ObjectID format. An empty
            // ObjectID skips both ObjectID checks.
            base.Validate(throwOnInvalid);

            if (DateTimeHelper.IsDateValid(ActiveBegin) && DateTimeHelper.IsDateValid(ActiveEnd))
                if (ActiveBegin > ActiveEnd)
                {
                    if (throwOnInvalid)
                        throw new ValidationException(Resources.InvalidActiveStartEnd);
                    return false;
                }

            if (!string.IsNullOrEmpty(ObjectID) && WebProject.ArticleManager.IsArticleObjectIDInUse(ObjectID, ID))
            {
                // The exception carries the object ID and this article's ID in its Data
                // dictionary.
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

            if (!string.IsNullOrEmpty(ObjectID) && !ProducerStringHelper.IsValidObjectID(ObjectID))
            {
                if (throwOnInvalid)
                    throw new ValidationException(Resources.InvalidObjectID);
                return false;
            }
            return true;
        }



        /// <summary>
        /// Returns the pinned style when one is set; otherwise it asks the style manager by
        /// StyleName on every call.
        /// </summary>
        public WebArticleStyle GetStyle()
        {
            if (_style == null)
                return WebProject.StyleManager.GetArticleStyleByName(StyleName);
            return (WebArticleStyle)_style;
        }

        /// <summary>
        /// Rebuilds Index and _excerpt from scratch before each store. Both start empty, and the
        /// name is added to the index only when WantIncludeInIndex allows it. The excerpt comes
        /// from the style's format-string field or, failing that, from the first real content
        /// field.
        /// </summary>
        private void updateCalculatedFields()
        {
            _excerpt = string.Empty;
            Index = string.Empty;
            var dokw = WebPageKeywordsHelper.WantIncludeInIndex(this);
            if (dokw)
                Index += Name + " ";
            // Looks up the style by name directly, so a style pinned through ArticleStyle is not
            // used here.
            var style = WebProject.StyleManager.GetArticleStyleByName(StyleName);
            bool foundExcerpt = false;
            if (style != null)
            {
                string formatStringFieldName = style.ArticleEditorTypeDetails.FormatStringFieldName;
                if (!string.IsNullOrEmpty(formatStringFieldName))
                {
                    // A style with a format-string field counts as having found the excerpt even
                    // when that field's value is empty, so the first-field fallback below is
                    // skipped.
                    _excerpt = ConvertHelper.ToString(_values[formatStringFieldName]);
                    if (!string.IsNullOrEmpty(_excerpt))
                        _excerpt = _excerpt.Trim();
                    foundExcerpt = true;
                }
                _excerpt = doTrimExcerpt(_excerpt);
            }

            // Image references inside string field values are added to the index; values that are
            // not strings reach the image index creator as null.
            if (dokw)
            {
                // Look for images in the index. We can't use the IndexCreator for images.
                foreach (string key in _values.Keys.ToArray())
                {
                    string tmp = new WebArticleImageIndexCreator(this).GenerateSingleImageIndex(_values[key] as string);
                    if (!string.IsNullOrEmpty(tmp))
                        Index += tmp + " ";
                }
            }

            // v1.3 Only use the first field for excerpt if not in new mode. New, if the first field def. is one of those.
            if (!foundExcerpt)
            {
                // With no style, or a style without field definitions, this fallback leaves the
                // excerpt empty.
                if ((style?.FieldDefinitions != null) && style.FieldDefinitions.Length > 0)
                {
                    var fid = style.GetFirstRealContentFieldDefinition();
                    if (fid != null)
                    {
                        if (!string.IsNullOrEmpty(fid.Name))
                        {
                            _excerpt = fid.FormatString(_values[fid.Name], WebProject);
                            if (!string.IsNullOrEmpty(_excerpt))
                                _excerpt = _excerpt.Trim();
                        }
                        _excerpt = doTrimExcerpt(_excerpt);
                    }

                    if (dokw && string.IsNullOrEmpty(style.ArticleEditorTypeDetails.FormatStringFieldName))
                    {
                        // Not if we found a lone string field.

                        var fds = style.GetFieldDefinitionsAllFlat().ToArray();
                        // Each field flagged IncludeInSearchIndex adds its data and a space. For
                        // example, name "News" with two indexed fields giving "a" and "b" yields
                        // the Index "News a b ".
                        foreach (var fd in fds)
                        {
                            if (fd == null)
                                continue;
                            if (fd.IncludeInSearchIndex)
                                Index += fd.ExtractIndexData(_values, WebProject) + " ";
                        }
                    }
                }
            }

            // A style without any field definitions builds the index with WebArticleIndexCreator
            // instead.
            if ((style != null) && ((style.FieldDefinitions == null || style.FieldDefinitions.Length <= 0) && dokw))
            {
                var entries = new WebArticleIndexCreator(this).GetValues();

                foreach (string entry in entries)
                {
                    Index += Convert.ToString(entry) + " ";
                }
            }
        }

        /// <summary>
        /// Null or empty input is returned unchanged. Otherwise HTML tags and entities are
        /// stripped, CR, LF and tab become spaces, runs of whitespace shrink to one space and the
        /// result is trimmed. For example, "A\r\n\tB" becomes "A B".
        /// </summary>
        private static string doTrimExcerpt(string excerpt)
        {
            if (!string.IsNullOrEmpty(excerpt))
            {
                excerpt = excerpt.StripHtmlTags() ?? string.Empty;
                excerpt = excerpt.StripHtmlEntities() ?? string.Empty;
                excerpt = excerpt.Replace('\r', ' ');
                excerpt = excerpt.Replace('\n', ' ');
                excerpt = excerpt.Replace('\t', ' ');
                excerpt = excerpt.Replace("  ", " ");
                excerpt = excerpt.Replace("  ", " ");
                var r = new Regex(@"\s{2,}", RegexOptions.IgnoreCase);
                excerpt = r.Replace(excerpt, " ");
                excerpt = r.Replace(excerpt, " ");
                excerpt = excerpt.Replace('\r', ' ');
                excerpt = excerpt.Replace('\n', ' ');
                excerpt = excerpt.Replace('\t', ' ');
                excerpt = excerpt.Replace("  ", " ");
                excerpt = excerpt.Replace("  ", " ");
                excerpt = excerpt.Trim();
            }
            return excerpt;
        }

        /// <summary>
        /// Joins the name, Index and every field value with trailing spaces. Values are not
        /// stripped of HTML, and a null value adds only a space.
        /// </summary>
        public string CalcExcerpt()
        {
            string index = string.Empty;
            index += Name + " ";
            index += Index + " ";
            return _values.Keys.Aggregate(index,
                (current, key) => current + _values[key] + " ");
        }

        public override void CopyFrom(WebObjectBase source, StoreInformation storeInformation)
        {
            base.CopyFrom(source, storeInformation);
            // Copying an article onto itself stops after the base copy.
            if (ReferenceEquals(source, this))
                return;
            var sourceArticle = source as WebArticle;
            if (sourceArticle != null)
            {
                this.RssFlag = sourceArticle.RssFlag;
                // The ID is copied as well, so the target ends up with the same identity as the
                // source; CopyAndStoreDeepFrom clears it afterwards to get a new row.
                _id = sourceArticle._id;
                _pageID = sourceArticle._pageID;
                _areaName = sourceArticle._areaName;
                _orderPosition = sourceArticle._orderPosition;
                _name = sourceArticle._name;
                _objectID = sourceArticle._objectID;
                this.EditingMode = sourceArticle.EditingMode;
                _previousSelf = sourceArticle._previousSelf;
                _editingOwnerUnique = sourceArticle._editingOwnerUnique;
                _containerID = sourceArticle._containerID;
                _paragraphID = sourceArticle._paragraphID;
                _paragraphColumnID = sourceArticle._paragraphColumnID;
                copyInheritanceValues(sourceArticle);
                _modifyDate = sourceArticle._modifyDate;
                _modifyName = sourceArticle._modifyName;
                _createDate = sourceArticle._createDate;
                _creatorName = sourceArticle._creatorName;
                _isActive = sourceArticle._isActive;
                _alwaysBuild = sourceArticle._alwaysBuild;
                _activeBegin = sourceArticle._activeBegin;
                _activeEnd = sourceArticle._activeEnd;
                _styleName = sourceArticle._styleName;
                this.EditorType = sourceArticle.EditorType;
                _index = sourceArticle._index;
                this.DynamicSettings = new StringStringDictionary(sourceArticle.DynamicSettings);
                _itemTemplateName = sourceArticle._itemTemplateName;
                _excerpt = sourceArticle._excerpt;
                this._values = new StringObjectDictionary(sourceArticle._values);
            }
        }

        public IEnumerable<WebAsset> GetReferredAssets()
        {
            var assetCollection = new WebAssetCollection();
            // Every field value is scanned with AssetGetMode.All and the results gather in one
            // collection; values that are not strings are passed as null.
            foreach (var key in this.Values.Keys)
            {
                string text = this.Values[key] as string;
                WebArticleImageController.GetReferedAssets(WebProject, ref assetCollection,
                    text, WebArticleImageController.AssetGetMode.All);
            }
            return assetCollection;
        }

        /// <summary>
        /// Reads XML of the form written by storeFieldValues: a fields root with one field element
        /// per entry, named by its name attribute. Invalid XML characters are cleaned before
        /// parsing.
        /// </summary>
        private void loadFieldValues(string values)
        {
            if (!string.IsNullOrEmpty(values))
            {
                // Besides the parse, the wrapper receives a message builder that reports the XML
                // length and this article's ID.
                NorvoFenXmlHelper.ProtectOutOfMemoryException(() =>
                {
                    var doc = new XmlDocument();
                    doc.LoadXml(values.CleanInvalidXmlCharacters());
                    var nodes = doc.SelectNodes("/fields/field");
                    if (nodes != null)
                    {
                        // Once the XML parses, the old dictionary is replaced even if it contains
                        // no field elements.
                        _values = new StringObjectDictionary();
                        foreach (XmlNode node in nodes)
                        {
                            if (node.Attributes != null)
                            {
                                // A field without a name attribute is stored under the empty key,
                                // and a later field with the same name overwrites the earlier one.
                                _values[node.Attributes["name"]?.Value ?? string.Empty] =
                                    ProducerStringHelper.CheckUnescapeForNestedCDataSection(node.InnerText);
                            }
                        }
                    }
                }, () => { return $"XML length {values.Length} for article with ID {ID}."; });
            }
        }

        /// <summary>
        /// Each value is turned into a string and wrapped in a CDATA section after nested CDATA
        /// markers are escaped. Values therefore come back from Load as strings, whatever type they
        /// had in memory.
        /// </summary>
        private string storeFieldValues()
        {
            var doc = XmlHelper.CreateDocument();
            var root = doc.CreateElement("fields");
            doc.AppendChild(root);
            // Iterates over a snapshot of the keys. An entry under the empty key is skipped and so
            // is lost on the next save and load.
            foreach (string key in _values.Keys.ToArray())
            {
                if (!string.IsNullOrEmpty(key))
                {
                    var element = doc.CreateElement("field");
                    element.SetAttribute("name", key);
                    element.AppendChild(doc.CreateCDataSection(ProducerStringHelper.CheckEscapeForNestedCDataSection(ConvertHelper.ToString(_values[key]))));
                    root.AppendChild(element);
                }
            }

            return doc.OuterXml;
        }

        internal void AssignValues(StringObjectDictionary values)
        {
            _values = new StringObjectDictionary(values);
        }

        #region Clone
        public WebArticle Clone(StoreInformation storeInformation, WebProject destinationWebProject)
        {
            // The clone belongs to the given project but keeps this article's ID and parent IDs
            // through CopyFrom. Its copied-from ID becomes this article's ID.
            var clone = new WebArticle(destinationWebProject);
            clone.CopyFrom(this, storeInformation);
            return clone;
        }

        #endregion

        public int WasCopiedFromArticleID { get => _wasCopiedFromArticleID;
            set => _wasCopiedFromArticleID = value;
        }

        /// <summary>
        /// A positive value makes this article a symlink; Store writes zero or less as DBNull.
        /// </summary>
        public int TargetArticleID { get => _targetArticleID;
            set => _targetArticleID = value;
        }

        /// <summary>
        /// If this is not 0, then this article is a symlink pointing to another article.
        /// </summary>
        public bool IsSymlink => _targetArticleID > 0;

        /// <summary>
        /// Check if this article is a target of a symlink, e.g. some other
        /// articles point to this article.
        /// </summary>
        public bool IsTarget => ArticleSymlinkHelper.AreArticlesPointingToArticle(WebProject,
            this.ID);

        #region ISymlinkableEntity

        /// <summary>
        /// An article that other articles point to is its own target; otherwise the helper resolves
        /// the effective target article.
        /// </summary>
        [JsonIgnore]
        ISymlinkableEntity ISymlinkableEntity.Target => IsTarget
            ? this
            : ArticleSymlinkHelper.GetEffectiveTargetArticle(this);

        int ISymlinkableEntity.ID => this.ID;
        int ISymlinkableEntity.WasCopiedFromEntityID => this.WasCopiedFromArticleID;
        int ISymlinkableEntity.TargetEntityID => this.TargetArticleID;
        SymlinkElementType ISymlinkableEntity.ElementType => SymlinkElementType.Article;
        /// <summary>
        /// An article's symlink parent is its paragraph column, and it has no symlink children.
        /// </summary>
        [JsonIgnore]
        ISymlinkableEntity ISymlinkableEntity.Parent => this.ParagraphColumn;
        [JsonIgnore]
        ISymlinkableEntity[] ISymlinkableEntity.Children => new ISymlinkableEntity[]{};

        #endregion

        /// <summary>
        /// Called by Load between the parent IDs and the date fields.
        /// </summary>
        private void loadSymlinkValues(DataRow row)
        {
            DBHelper.ReadField(out _targetArticleID, row["TargetPageItemID"]);
            DBHelper.ReadField(out _wasCopiedFromArticleID, row["WasCopiedFromPageItemID"]);
        }

        /// <summary>
        /// IDs of zero or less are written as DBNull, so "no link" is null in the database.
        /// </summary>
        private void storeSymlinkValues(DataRow row)
        {
            row["TargetPageItemID"] = DBHelper.WriteField(_targetArticleID,
                NullBehaviour.DBNullIfLessThanOrEqualToZero);
            row["WasCopiedFromPageItemID"] = DBHelper.WriteField(_wasCopiedFromArticleID,
                NullBehaviour.DBNullIfLessThanOrEqualToZero);
        }

        /// <summary>
        /// Keeps the source's symlink target and records the source's ID as the copied-from ID, so
        /// any copy made through CopyFrom or Clone remembers its origin.
        /// </summary>
        private void copyInheritanceValues(WebArticle other)
        {
            _targetArticleID = other._targetArticleID;
            _wasCopiedFromArticleID = other._id;
        }
    }
}
