/*
 * Holds a page item's data as one row of the [PageItem] table: where it sits (page, paragraph,
 * paragraph column, area, order position), its inheritance links, activity window, style, RSS flag
 * and a string-keyed dynamic settings bag. Load copies a DataRow into the fields and rejects a row
 * of another item type. Store(StoreInformation) opens an updater on the item's row, has the
 * protected Store(DataRow, ...) write every column, then takes the generated ID back into _id.
 * Store and Delete run dependency checks around the database work that can mark the owning page
 * dirty, and in batch mode only the batch's first and last items run them. Related page,
 * paragraph, column and inherited item are looked up by stored ID on each access, and subclasses
 * supply assets, cloning, the Values dictionary and the style behind name defaults.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Diagnostics;
using System.Runtime.InteropServices;
using NorvoFen.RuntimeBase.ThreadPooling;
using NorvoFen.RuntimeBusinessLogic.BatchProcessing;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Rendering.Rss;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.Dependencies;
using NorvoFen.RuntimeBusinessLogic.Webbing.Misc;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Inheritance.Helper;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.Deletion;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Webbing.Styles;
using NorvoFen.RuntimeBusinessLogic.Webbing.UserManagement;
using NorvoFen.CommonInterfaces;
using Ralvenor.VoyagerLibrary.Common;
using ICloneableExtended = Ralvenor.EnterpriseLibrary.Common.ICloneableExtended;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Base;
using Ralvenor.VoyagerLibrary.Data.Caching;
using Ralvenor.VoyagerLibrary.Data.Common;
using Ralvenor.VoyagerLibrary.Tools;
using NorvoFen.RuntimeBase.Model;
using ZetaAsync;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Common
{
	/// <summary>
	/// Comparison and equality are keyed on the database ID first and the order position second, so
	/// two instances loaded from the same row are equal.
	/// </summary>
	[ComVisible(true)]
	[DebuggerDisplay("ID = {_id}, para = 'ID: {Paragraph.ID}, order: {Paragraph.OrderPosition}', col = 'ID: {ParagraphColumn.ID}, order: {ParagraphColumn.OrderPosition}', order = {OrderPosition}, name = {_name}, type = {_type}, page ID = {_pageID}")]
	public abstract class WebPageItem:
		WebEntityBase,
		IUniqueStoreID,
		IOrderPosition,
		ICloneableExtended,
		IComparable,
		IEquatable<WebPageItem>,
		IComparable<WebPageItem>,
		ISimpleNameValueStorage,
		IBatchProcessingAwareItem

	{
		#region Members

		private bool												_useInheritanceFromParent;//flag, tato webová stránka (inherited element) má převzít obsah od jejího nadřízeného 
		private bool												_useInheritanceToChildren;//flag, tato webová stránka (inherited element) má rozdat obsah od jejího nadřízeného do stránek, v kterých je tato webová stránka položka referencována (zděděnou přes atribut InheritedFromPageItemrID)
		/// <summary>
		/// ID of the item this one inherits from; 0 means none, and Store writes 0 as DBNull.
		/// </summary>
		private int													_inheritedFromPageItemID;
		/// <summary>
		/// CopyFrom fills this with the source item's own ID, so a copy of a copy points at its
		/// direct source.
		/// </summary>
		private int													_wasCopiedFromPageItemID;
		/// <summary>
		/// Database identity; a value of 0 or less makes IsEmpty true, and Store receives the
		/// generated value through updater.Update(ref _id).
		/// </summary>
		private int													_id;
		private bool												_rssFlag;
		private PageItemType										_type;
		/// <summary>
		/// Only Load sets this field, while each Store and StoreOrderPosition writes a new Guid
		/// into the row, so the field holds the value from the last load.
		/// </summary>
		private string												_uniqueStoreID;
		private int													_pageID;
		private string												_areaName;
		private string												_index;

		private int													_orderPosition;
		private string												_name;
		private string												_objectID;
		private int													_paragraphID;
		private int													_paragraphColumnID;
		/// <summary>
		/// Both dates start at construction time; Store overwrites the modify date and Load
		/// overwrites both.
		/// </summary>
		private DateTime											_modifyDate = DateTime.Now;
		private DateTime											_createDate = DateTime.Now;
		private string												_creatorName;
		private string												_modifyName;
		/// <summary>
		/// New items are active unless changed before storing.
		/// </summary>
		private bool												_isActive = true;
		private bool												_dontCache;
		private bool												_alwaysBuild;
		private DateTime											_activeBegin;
		private DateTime											_activeEnd;
		private string												_styleName;
		private PageItemMetaInfo									_metaInfo;
		/// <summary>
		/// Holds keys such as "name-align" and "name-level"; it is serialized into the
		/// DynamicSettings column on Store and rebuilt by Load.
		/// </summary>
		private StringStringDictionary								_dynamicSettings = new StringStringDictionary();

		/// <summary>
		/// When set and active, Store runs its before-store check only on the batch's first item
		/// and its after-store check only on the last.
		/// </summary>
		private BatchProcessingGuard								_batchProcessingGuard;

		#endregion

		#region Abstract Methods

		public abstract WebAssetCollection															GetReferredAssets						(StoreInformation				storeInformation);
		public abstract WebAssetCollection															GetReferredFileAndImageAssets			(StoreInformation				storeInformation);
		/// <summary>
		/// Supplies the style whose "_nameAlign" and "_nameLevel" defaults NameAlign and NameLevel
		/// fall back to; a null result sends them to "left" and "h2".
		/// </summary>
		protected abstract WebStyleBase																GetElementStyle							();
		public abstract object																		Clone									(StoreInformation				storeInformation);

		#endregion

		#region Constructor

		/// <summary>
		/// Leaves PageID at 0, so the item belongs to no page until PageID or Page is set.
		/// </summary>
		protected WebPageItem																			(PageItemType					type,
																										 WebProject						webProject):
			base(webProject)
		{
			_type																						= type;
			// Must be true before storing, because the protected Store(DataRow, ...) and
			// StoreOrderPosition throw otherwise.
			AllowStore																					= true;
		}

		/// <summary>
		/// Reads parentPage.WebProject and parentPage.ID, so a null page throws here.
		/// </summary>
		protected WebPageItem																			(PageItemType					type,
																										 WebPage						parentPage)
			: base(parentPage.WebProject)
		{
			_type																						= type;
			_pageID																						= parentPage.ID;
			AllowStore																					= true;
		}

		#endregion

		#region Public Properties

		public override bool IsEmpty
		{
			// True until the first Store assigns a database ID.
			get { return _id <= 0; }
		}

		public string StyleName
		{
			get																							{ return _styleName; }
			set																							{ _styleName = value; }
		}

		public PageItemMetaInfo MetaInfo
		{
			get																							{ return _metaInfo; }
			set																							{ _metaInfo = value; }
		}

		public WebPage Page
		{
			// Each read looks the page up through PageManager; the setter keeps only the ID, and
			// null becomes 0.
			get																							{ return WebProject.PageManager.GetPageByID(_pageID); }
			set																							{ _pageID = value == null ? 0 : value.ID; }
		}

		public WebParagraph Paragraph
		{
			// Resolved through ParagraphManager on each read; setting null stores 0, which Store
			// writes as DBNull.
			get { return WebProject.ParagraphManager.GetParagraphByID(_paragraphID); }
			set { _paragraphID = value == null ? 0 : value.ID; }
		}

		public WebParagraphColumn ParagraphColumn
		{
			// Same ID-only pattern as Paragraph, using ParagraphColumnManager.
			get { return WebProject.ParagraphColumnManager.GetParagraphColumnByID(_paragraphColumnID); }
			set { _paragraphColumnID = value == null ? 0 : value.ID; }
		}

		/// <summary>
		/// Loads the page item of the given ID from [PageItem]; only articles are built (the
		/// database page item stands only in the older generation).
		/// </summary>
		private WebPageItem getPageItemByID(int id)
		{
			// Reads through the "PageItem" data cache, the same cache key used by every write in
			// this class.
			DataRow row = WebProject.DataQuerier.ExecuteRow(@"SELECT * FROM [PageItem] WHERE [ID]=@ID",
				WebProject.DataQuerier.CreateParameterCollection(WebProject.DataQuerier.CreateParameter("@ID", id)),
				new DataCacheInformation("PageItem"));
			// A missing row or a row of any other type yields null, so InheritedFromPageItem only
			// ever returns an article.
			if (row == null || ConvertHelper.ToInt32(row["Type"]) != (int)PageItemType.Article)
				return null;
			var item = new Articles.WebArticle(WebProject);
			item.Load(row);
			return item;
		}

		/// <summary>
		/// A changed, moved or deleted page item makes its page dirty (the dependency manager's
		/// checks take the newer page content entities).
		/// </summary>
		private void checkDependencies(DependencyCheckMode checkMode, StoreInformation storeInformation)
		{
			// After a delete the page is not looked up at all, and BeforeStore is filtered next,
			// so only AfterStore and BeforeDelete mark the page dirty.
			var page = checkMode == DependencyCheckMode.AfterDelete ? null : Page;
			if (page != null && checkMode != DependencyCheckMode.BeforeStore)
				WebProject.DependencyManager.SetPageDirty(page, storeInformation,
					"Page item " + ID + " " + checkMode + ".", WebDependencyManager.MenuCacheRelevance.DoesNotAffectMenuCache);
		}

		public WebPageItem InheritedFromPageItem
		{
			// Runs a query on every read; when the ID is 0 no row matches and the result is null.
			get																							{ return getPageItemByID(_inheritedFromPageItemID); }
			set																							{ _inheritedFromPageItemID = value == null ? 0 : value.ID; }
		}

		public int InheritedFromPageItemID
		{
			get																							{ return _inheritedFromPageItemID; }
			set																							{ _inheritedFromPageItemID = value; }
		}

		public int WasCopiedFromPageItemID
		{
			get																							{ return _wasCopiedFromPageItemID; }
			set																							{ _wasCopiedFromPageItemID = value; }
		}

		public bool UseInheritanceFromParent
		{
			get																							{ return _useInheritanceFromParent; }
			set																							{ _useInheritanceFromParent = value; }
		}

		public bool UseInheritanceToChildren
		{
			get																							{ return _useInheritanceToChildren; }
			set																							{ _useInheritanceToChildren = value; }
		}

		/// <summary>
		/// True for items with no inheritance data at all or for an inheritance root; false for
		/// ghosts, whether real or unghosted.
		/// </summary>
		public bool IsNormalOrEntailRootArticle
		{
			get																							{ return !HasAnyInheritanceValues || IsEntailRootArticle; }
		}

		public bool HasAnyInheritanceValues
		{
			// Any one of the three stored inheritance values counts, so an unghosted copy with
			// only InheritedFromPageItemID set still has inheritance values.
			get																							{ return UseInheritanceFromParent || UseInheritanceToChildren || (InheritedFromPageItemID > 0); }
		}

		public bool IsEntailRootArticle
		{
			// Hands content down and inherits from nothing: for example, UseInheritanceToChildren
			// true with InheritedFromPageItemID 0.
			get																							{ return _useInheritanceToChildren && _inheritedFromPageItemID <= 0; }
		}

		public bool IsRealGhostArticle
		{
			// Has a source item and still takes its content from it.
			get																							{ return _inheritedFromPageItemID > 0 && _useInheritanceFromParent; }
		}

		public bool IsUnghostedGhostArticle
		{
			// Keeps the link to its source item but no longer takes content from it.
			get																							{ return _inheritedFromPageItemID > 0 && !_useInheritanceFromParent; }
		}

		public string Index
		{
			get																							{ return _index; }
			set																							{ _index = value; }
		}

		public PageItemType Type
		{
			get																							{ return _type; }
		}

		public string TypeUserReadableName
		{
			// Uses the enum's description for the item type, the same text GetUserReadableName
			// puts before the name.
			get																							{ return _type.GetEnumDescription(); }
		}

		public int ID
		{
			get																							{ return _id; }
			// Only derived types can set it; Store and Load also write the field directly.
			protected set																				{ _id = value; }
		}

		/// <summary>
		/// ID webové stránky, na které je položka umístěna
		/// </summary>
		public int PageID
		{
			get																							{ return _pageID; }
			set																							{ _pageID = value; }
		}

		public int ParagraphID
		{
			get																							{ return _paragraphID; }
			set																							{ _paragraphID = value; }
		}

		public int ParagraphColumnID
		{
			get																							{ return _paragraphColumnID; }
			set																							{ _paragraphColumnID = value; }
		}

		/// <summary>
		/// Název boxu, ve kterém je daná webová položka vyskládána na stránce.
		/// </summary>
		public string AreaName
		{
			get																							{ return _areaName; }
			set																							{ _areaName = value; }
		}

		public string AreaNameIntelligent
		{
			// Shows the area name without its prefix; see BeautifyAreaName.
			get																							{ return BeautifyAreaName(_areaName); }
		}

		public string Name
		{
			get																							{ return _name; }
			set																							{ _name = value; }
		}

		public string NameIntelligent
		{
			// Falls back to ObjectID when the name is null or empty; a name made only of spaces
			// trims to an empty string instead.
			get																							{ return String.IsNullOrEmpty(_name) ? ObjectID : _name.Trim(); }
		}

		public string NameAlign
		{
			get
			{
				// Lookup order is the item's own setting, then the element style's "_nameAlign"
				// default, then "left"; setting an empty string brings back the fallbacks.
				var nameAlign																			= DynamicSettings["name-align"];
				if (string.IsNullOrEmpty(nameAlign))
				{
					WebStyleBase elementStyle															= GetElementStyle();
					if (elementStyle == null)
						return "left";

					nameAlign																			= elementStyle.GetDefault("_nameAlign");

					return !String.IsNullOrEmpty(nameAlign) ? nameAlign : "left";
				}

				return nameAlign;
			}
			set																							{ DynamicSettings["name-align"] = value; }
		}

		public bool HasNameLevel
		{
			// Looks only at the item's own setting, so this is false even when the style supplies
			// a default level.
			get																							{ return !String.IsNullOrEmpty(DynamicSettings["name-level"]); }
		}

		public string NameLevel
		{
			get
			{
				// Same order as NameAlign: own setting, then the style's "_nameLevel", then "h2".
				string nameLevel																		= DynamicSettings["name-level"];
				if (string.IsNullOrEmpty(nameLevel))
				{
					WebStyleBase elementStyle															= GetElementStyle();
					if (elementStyle == null)
						return "h2";

					nameLevel																			= elementStyle.GetDefault("_nameLevel");

					return !String.IsNullOrEmpty(nameLevel) ? nameLevel : "h2";
				}

				return nameLevel;
			}
			set																							{ DynamicSettings["name-level"] = value; }
		}

		public string ObjectID
		{
			get																							{ return _objectID; }
			set																							{ _objectID = value; }
		}

		public DateTime CreateDate
		{
			get																							{ return _createDate; }
			set																							{ _createDate = value; }
		}

		public DateTime ModifyDate
		{
			// Has no setter; Store sets it to the current time and Load reads it from the row.
			get																							{ return _modifyDate; }
		}

		public string CreatorName
		{
			get																							{ return _creatorName; }
			set																							{ _creatorName = value; }
		}

		public string ModifyName
		{
			get																							{ return _modifyName; }
			set																							{ _modifyName = value; }
		}

		public WebUser Creator
		{
			// Looks the user up by the stored creator name, inactive users included.
			get																							{ return WebProject.UserManager.GetUserBySamName(_creatorName, UserRetrieveActiveMode.ActiveAndInactive); }
		}

		public string LastEditorName { get; set; }

		public bool IsActive
		{
			get																					{ return _isActive; }
			set																					{ _isActive = value; }
		}

		public bool DontCache
		{
			get																					{ return _dontCache; }
			set																					{ _dontCache = value; }
		}

		public bool AlwaysBuild
		{
			get																					{ return _alwaysBuild; }
			set																					{ _alwaysBuild = value; }
		}

		public DateTime ActiveBegin
		{
			get																					{ return _activeBegin; }
			set																					{ _activeBegin = value; }
		}

		public DateTime ActiveEnd
		{
			get																					{ return _activeEnd; }
			set																					{ _activeEnd = value; }
		}

		public StringStringDictionary															DynamicSettings
		{
			get																						{ return _dynamicSettings; }
		}

		public bool IsBatchProcessing
		{
			// A guard that exists but is inactive counts as not batch processing.
			get																						{ return _batchProcessingGuard != null && _batchProcessingGuard.IsActive; }
		}

		public bool RssFlag
		{
			get																					{ return _rssFlag; }
			set																					{ _rssFlag = value; }
		}

		#endregion

		#region 'Ugly' CLS Complient interfaces

		/// <summary>
		/// Checked by checkAllowStore before any row is written.
		/// </summary>
		public bool AllowStore																	{ get; set; }

		#endregion

		#region Batch Processing Properties

		public BatchProcessingGuard																BatchProcessingGuard
		{
			get																					{ return _batchProcessingGuard; }
			set																					{ _batchProcessingGuard = value; }
		}

		#endregion

		#region CLS Complient interfaces

		public int CompareTo(object other)
		{
			// An argument that is not a WebPageItem is passed on as null, which compares as -1.
			return CompareTo(other as WebPageItem);
		}

		/// <summary>
		/// Items with the same ID compare equal, whatever their position. Otherwise they are
		/// ordered by OrderPosition, then by ID. Two unsaved items (ID 0) are therefore always equal, and
		/// null sorts after every item.
		/// </summary>
		public int CompareTo(WebPageItem other)
		{
			if (other == null)
				return -1;

			// Matching IDs decide equality before positions are looked at, so an item compares
			// equal to any copy of itself with the same ID.
			var compareResult														= _id.CompareTo(other._id);
			if (compareResult == 0)
				return 0;

			var positionResult														= _orderPosition.CompareTo(other._orderPosition);

			// Example: ID 5 at position 1 against ID 3 at position 2 gives -1 from the positions;
			// at equal positions the IDs decide, so 5 against 3 gives 1.
			return positionResult != 0 ? positionResult : compareResult;
		}

		/// <summary>
		/// Equality follows CompareTo: same ID.
		/// GetHashCode is not overridden here.
		/// </summary>
		public bool Equals(WebPageItem other)
		{
			// For example, two items that both have ID 0 are equal even when their positions
			// differ.
			return CompareTo(other) == 0;
		}
		#endregion

		#region Ugly Cross Language Interfaces

		public abstract StringObjectDictionary Values { get; }

		public int OrderPosition
		{
			get																						{ return _orderPosition; }
			set																						{ _orderPosition = value; }
		}

		#endregion

		#region IUniqueStoreID Members

		public string UniqueStoreID
		{
			get																						{ return _uniqueStoreID; }
		}

		#endregion

		#region Store(StoreInformation)

		public override void Store(StoreInformation storeInformation)
		{
			// In a read-only project Store does nothing and raises no error.
			if (!WebProject.IsReadOnly)
			{
				// Without batch processing the check always runs; with it, only the first item
				// runs it.
				if (!IsBatchProcessing || BatchProcessingGuard.IsProcessingFirstItem)
				{
					if (storeInformation == null || storeInformation.MustCheckDependencies)
						checkDependencies(DependencyCheckMode.BeforeStore, storeInformation);
				}

				// Base Store()
				base.Store(storeInformation);

				// Store()
				using (var updater															= WebProject.DataQuerier.CreateUpdater())
				{
					// The ID is formatted straight into the SQL as an integer to select this
					// item's row.
					updater.Open															(new DataCacheInformation("PageItem"),
																							string.Format("SELECT * FROM [PageItem]  WHERE [ID]={0}", _id));

					var row																	= updater.CheckGetOrAddNewRow();

					// Fills the row through the protected overload, which also checks AllowStore
					// and normalizes ObjectID.
					Store																	(row, storeInformation);

					// Passing _id by reference lets a newly inserted row give its generated ID
					// back to this instance.
					updater.Update															(ref _id, "PageItem");
				}

				// Mirrors the before-store gate: without batch processing the check always runs,
				// with it only the last item runs it.
				if (!IsBatchProcessing || BatchProcessingGuard.IsProcessingLastItem)
				{
					if (storeInformation == null || storeInformation.MustCheckDependencies)
						checkDependencies(DependencyCheckMode.AfterStore, storeInformation);
				}
			}
		}

		#endregion

		#region Store(DataRow,StoreInformation)

		/// <summary>
		/// Uloží objekt instance do dataset/tabulky.
		/// </summary>
		/// <param name="row">DataRow nebo neplatná reference, pokud je datový řádek je dosud součástí DataTable nebo DataSet.</param>
		/// <param name="storeInformation">Store information.</param>
		protected override void Store(DataRow row, StoreInformation storeInformation)
		{
			// Throws before the base row is written or any field changes.
			checkAllowStore();

			base.Store(row, storeInformation);

			// The modify date and user are always taken from the current time and user, replacing
			// any copied values.
			_modifyDate																	= DateTime.Now;									// Always update modification date!
			_modifyName																	= WebProject.SettingsGeneral.CurrentUserSamName;// Always update modification user!

			// ObjectID is normalized: null becomes empty and is trimmed, so "  intro " is stored
			// as "intro".
			if (String.IsNullOrEmpty(_objectID))
				_objectID																= String.Empty;
			_objectID																	= _objectID.Trim();

			// An empty result or one longer than 250 characters is replaced by a new Guid string.
			if (String.IsNullOrEmpty(_objectID))
				_objectID																= Guid.NewGuid().ToString();
			if (_objectID.Length > 250)
				_objectID																= Guid.NewGuid().ToString();

			row["Type"]																	= DBHelper.WriteField(	(int)Type);
			// A new Guid is written on every store; the field is not updated, so it only changes
			// on reload.
			row["UniqueStoreID"]														= DBHelper.WriteField(	Guid.NewGuid());
			row["PageID"]																= DBHelper.WriteField(	_pageID);
			// Zero IDs for paragraph, paragraph column, inherited item and copy source are written
			// as DBNull; PageID is written as is, even when 0.
			row["ParagraphID"]															= DBHelper.WriteField(	_paragraphID,				NullBehaviour.DBNullOnZero);
			row["ParagraphColumnID"]													= DBHelper.WriteField(	_paragraphColumnID,			NullBehaviour.DBNullOnZero);
			row["InheritedFromPageItemID"]												= DBHelper.WriteField(	_inheritedFromPageItemID,	NullBehaviour.DBNullOnZero);
			row["UseInheritanceFromParent"]												= DBHelper.WriteField(	_useInheritanceFromParent);
			row["UseInheritanceToChildren"]												= DBHelper.WriteField(	_useInheritanceToChildren);
			row["WasCopiedFromPageItemID"]												= DBHelper.WriteField(	_wasCopiedFromPageItemID,	NullBehaviour.DBNullOnZero);
			row["Area"]																	= DBHelper.WriteField(	_areaName);
			row["Position"]																= DBHelper.WriteField(	_orderPosition);
			row["ObjectID"]																= DBHelper.WriteField(	_objectID);
			row["DateModified"]															= DBHelper.WriteField(	_modifyDate);
			row["DateCreated"]															= DBHelper.WriteField(	_createDate);
			row["UserNameModified"]														= DBHelper.WriteField(	_modifyName);
			row["Creator"]																= DBHelper.WriteField(	_creatorName);
			row["Active"]																= DBHelper.WriteField(	_isActive);
			row["DontCache"]															= DBHelper.WriteField(	_dontCache);
			row["AlwaysBuild"]															= DBHelper.WriteField(	_alwaysBuild);
			row["ActiveBegin"]															= DBHelper.WriteField(	_activeBegin);
			row["ActiveEnd"]															= DBHelper.WriteField(	_activeEnd);
			row["Style"]																= DBHelper.WriteField(	_styleName);
			// The meta info enum is stored as its integer value and cast back in Load.
			row["MetaInfo"]																= DBHelper.WriteField(	(int)_metaInfo);
			row["DynamicSettings"]														= DBHelper.WriteField(	StoreDynamicSettings(_dynamicSettings));
			row["Name"]																	= DBHelper.WriteField(	_name);
			row["Index"]																= DBHelper.WriteField(	_index);
			row["RssFlag"]																= DBHelper.WriteField(	_rssFlag);

			// Marks the project, and the page's folder when there is one, as needing a rebuild.
			WebProject.BuildStateModified												= true;

			// Page is a manager lookup, so this line resolves the page twice.
			if (Page != null && Page.ProjectFolder != null)
				Page.ProjectFolder.BuildStateModified									= true;
		}

		private void checkAllowStore()
		{
			if (!AllowStore)
				throw new Exception("Element is not allowed to be stored.");
		}

		/// <summary>
		/// Writes only the DynamicSettings column of the existing row; it checks neither AllowStore
		/// nor read-only mode, runs no dependency checks and leaves ModifyDate untouched.
		/// </summary>
		public void StoreDynamicSettings()
		{
			var querier																	= WebProject.DataQuerier;
			var command																	=	@"UPDATE [PageItem]
				SET 
				[DynamicSettings]=@DynamicSettings
				WHERE [ID]=@ID";
			// An empty serialized string is written as DBNull.
			var parameters																= WebProject.DataQuerier.CreateParameterCollection(
				WebProject.DataQuerier.CreateParameter("DynamicSettings", StoreDynamicSettings(_dynamicSettings), NullBehaviour.DBNullOnEmptyString),
				WebProject.DataQuerier.CreateParameter("ID", _id));

			querier.ExecuteNonQuery(command, parameters, new DataCacheInformation("PageItem"));
		}

		#endregion

		#region Load()

		/// <summary>
		/// The base row is loaded first, then the type is checked.
		/// </summary>
		public override void Load(DataRow row)
		{
			base.Load(row);

			int iType;
			DBHelper.ReadField(out iType,				row["Type"]);
			var type													= (PageItemType)iType;

			// A type mismatch throws before any of this class's fields change, though base.Load
			// has already run.
			if (_type != type)
				throw new Exception(string.Format("The type of the row to load ('{0}') differs from the object's type ('{1}').", type, _type));

			DBHelper.ReadField(out _id,					row["ID"]);
			DBHelper.ReadField(out _uniqueStoreID,		row["UniqueStoreID"]);
			DBHelper.ReadField(out _pageID,				row["PageID"]);
			DBHelper.ReadField(out _areaName,			row["Area"]);
			DBHelper.ReadField(out _orderPosition,		row["Position"]);
			DBHelper.ReadField(out _name,				row["Name"]);
			DBHelper.ReadField(out _objectID,			row["ObjectID"]);

			DBHelper.ReadField(out _paragraphID,			row["ParagraphID"]);
			DBHelper.ReadField(out _paragraphColumnID,		row["ParagraphColumnID"]);
			DBHelper.ReadField(out _inheritedFromPageItemID,row["InheritedFromPageItemID"]);
			DBHelper.ReadField(out _useInheritanceFromParent,row["UseInheritanceFromParent"]);
			DBHelper.ReadField(out _useInheritanceToChildren,row["UseInheritanceToChildren"]);
			DBHelper.ReadField(out _wasCopiedFromPageItemID,row["WasCopiedFromPageItemID"]);

			DBHelper.ReadField(out _modifyDate,			row["DateModified"]);
			DBHelper.ReadField(out _createDate,			row["DateCreated"]);
			DBHelper.ReadField(out _modifyName,			row["UserNameModified"]);
			DBHelper.ReadField(out _creatorName,		row["Creator"]);
			DBHelper.ReadField(out _isActive,			row["Active"]);
			DBHelper.ReadField(out _dontCache,			row["DontCache"]);
			DBHelper.ReadField(out _alwaysBuild,		row["AlwaysBuild"]);
			DBHelper.ReadField(out _activeBegin,		row["ActiveBegin"]);
			DBHelper.ReadField(out _activeEnd,			row["ActiveEnd"]);
			DBHelper.ReadField(out _styleName,			row["Style"]);
			int metaInfo;
			DBHelper.ReadField(out metaInfo,			row["MetaInfo"]);
			// Cast straight to the enum without checking that the value is defined.
			_metaInfo																	= (PageItemMetaInfo)metaInfo;
			DBHelper.ReadField(out _index,				row["Index"]);

			string dynamicSettings;
			DBHelper.ReadField(out dynamicSettings,		row["DynamicSettings"]);
			// Replaces the whole dictionary rather than merging into the current one.
			_dynamicSettings															= LoadDynamicSettings(dynamicSettings);

			DBHelper.ReadField(out _rssFlag,			row["RssFlag"]);
		}

		#endregion

		#region Delete()

		public override void Delete(StoreInformation storeInformation)
		{
			if (!WebProject.IsReadOnly)
			{
				// Resolved before the row is removed and handed to CheckDeleteEmptyColumn at the
				// end.
				var paragraphColumn
															= ParagraphColumn;

				// Dependency Check
				if (storeInformation == null || storeInformation.MustCheckDependencies)
					checkDependencies(DependencyCheckMode.BeforeDelete, storeInformation);

				// Base Delete()
				base.Delete(storeInformation);

				// Delete()
				var querier												= WebProject.DataQuerier;
				// Deletes only this item's row; _id keeps its value afterwards.
				var command												= "DELETE FROM [PageItem] WHERE [ID]=@ID";
				var parameters											= WebProject.DataQuerier.CreateParameterCollection(
																						WebProject.DataQuerier.CreateParameter("@ID", _id));
				querier.ExecuteNonQuery									(command,
																						parameters,
																						new DataCacheInformation("PageItem"));

				// The after-delete check is made, but checkDependencies takes no page in this
				// mode.
				if (storeInformation == null || storeInformation.MustCheckDependencies)
					checkDependencies(DependencyCheckMode.AfterDelete, storeInformation);

				// Runs whether or not dependency checks were requested, letting the deletion
				// controller deal with the column the item sat in.
				PageContent.ParagraphColumns.Deletion.ParagraphColumnDeletionController.CheckDeleteEmptyColumn			(paragraphColumn);
			}
		}

		#endregion

		#region Copy()

		/// <summary>
		/// Clones all fields of the source (CopyFrom records the source ID as
		/// WasCopiedFromPageItemID), moves the copy to newPage and stores it as a new row; the
		/// paragraph and column IDs stay those of the source.
		/// </summary>
		public void CopyAndStoreDeepFrom(WebPageItem sourcePageItem, WebPage newPage, StoreInformation storeInformation)
		{
			CopyFrom																(sourcePageItem, storeInformation);

			_pageID																	= newPage.ID;
			// Resetting the ID makes the following Store insert a row instead of updating the
			// source's row.
			_id																		= 0;
			// A new ObjectID is generated from the name, with -1 passed as the second argument.
			_objectID																= WebProject.ArticleManager.GenerateArticleObjectID(_name, -1);
			_createDate																= DateTime.Now;
			// Creator and creation date become the current user and time instead of the source's.
			_creatorName															= WebProject.SettingsGeneral.CurrentUserSamName;

			Store																	(storeInformation);
		}

		#endregion

		#region CalcExcerpt()

		/// <summary>
		/// Returns the name plus a trailing space; a null name gives a single space.
		/// </summary>
		public virtual string													CalcExcerpt								()
		{
			var result															= string.Empty;

			result																+= Name + @" ";

			return result;
		}

		#endregion

		#region Update()

		/// <summary>
		/// Left empty here; derived types can recalculate stored values.
		/// </summary>
		public virtual void UpdateCalculatedFields(StoreInformation storeInformation)
		{
		}

		#endregion

		#region ResetID()

		public void																ResetID									()
		{
			// The next Store then inserts a new row.
			_id																	= 0;
		}

		#endregion

		#region ResetObjectID()

		/// <summary>
		/// Reset <see cref="ObjectID"/> attribute of PageItem.
		/// </summary>
		public void																ResetObjectID							()
		{
			// Store replaces a null ObjectID with a new Guid.
			_objectID															= null;
		}

		#endregion

		#region GetUserReadableName()

		public string GetUserReadableName()
		{
			return GetUserReadableName(true);
		}

		/// <summary>
		/// With the prefix the result looks like "&lt;type description&gt; '&lt;Name&gt;'"; without
		/// it, only the name.
		/// </summary>
		public virtual string GetUserReadableName(bool withTypePrefix)
		{
			return
				withTypePrefix
					? string.Format("{0} '{1}'", Type.GetEnumDescription(), Name)
					: string.Format("{0}", Name);
		}

		#endregion

		#region GetAbsoluteOutputSiblingIndex

		public int GetAbsoluteOutputSiblingIndex()
		{
			// Returns this item's zero-based position among the active article IDs of its page;
			// for example, with IDs 7, 12, 9 and _id 9 the result is 2.
			var pageItemIDs														= WebProject.PageManager.GetActiveArticleIDs(PageID);

			var index															= 0;
			foreach (var pageItemID in pageItemIDs)
			{
				if (pageItemID == _id)
					return index;
				index++;
			}

			// Thrown when this item's ID is not in the page's active article list.
			throw new Exception();
		}

		#endregion

		#region FillRssFlagFromStyle()

		public void FillRssFlagFromStyle(bool includeInFeed)
		{
			// Maps the project's RSS option and the caller's mark to the flag; any other option
			// value throws.
			switch (WebProject.SettingsGeneral.RssGenerationOption)
			{
			case ProjectRssGenerationOption.DoNotGenerateRssFeed:
				_rssFlag														= false;
				break;

			case ProjectRssGenerationOption.GenerateRssFeedForAllItemsExceptTheMarkedArticles:
				// In this mode the mark excludes the item, so a marked item gets false.
				_rssFlag														= !includeInFeed;
				break;

			case ProjectRssGenerationOption.GenerateRssFeedForNoItemsExceptTheMarkedArticles:
				_rssFlag														= includeInFeed;
				break;

			default:
				throw new ArgumentOutOfRangeException();
			}
		}
		#endregion

		#region BeautifyAreaName

		/// <summary>
		/// Drops everything up to and including the first " - " and trims: "Main - Left column "
		/// becomes "Left column", "Sidebar " becomes "Sidebar"; null or empty is returned
		/// unchanged.
		/// </summary>
		public static string BeautifyAreaName(string name)
		{
			if (String.IsNullOrEmpty(name))
				return name;

			var idxSeparator												= name.IndexOf(" - ", StringComparison.Ordinal);
			if (idxSeparator < 0)
				return name.Trim();

			var result														= name.Substring(idxSeparator + " - ".Length);

			return result.Trim();
		}

		#endregion

		internal void AssingDynamicSettings(StringStringDictionary dynamicSettings)
		{
			// Copies the given dictionary, so later changes to the caller's dictionary do not
			// reach this item.
			_dynamicSettings													= new StringStringDictionary(dynamicSettings);
		}

		#region ICopyableFrom Members

		/// <summary>
		/// The base copy always runs; copying from itself or from a source that is not a
		/// WebPageItem stops after it.
		/// </summary>
		public override void CopyFrom(WebObjectBase source, StoreInformation storeInformation)
		{
			base.CopyFrom															(source, storeInformation);
			if (ReferenceEquals(source, this))
				return;

			var webPageItem															= source as WebPageItem;
			if (webPageItem == null)
				return;

			// -1. Type
			_type																	= webPageItem._type;
			// Copies the ID too, so a copy overwrites the same row unless the caller resets the
			// ID, as CopyAndStoreDeepFrom does.
			RssFlag																	= webPageItem.RssFlag;

			// 0. Internal Stuff
			_id																		= webPageItem._id;
			_pageID																	= webPageItem._pageID;
			_areaName																= webPageItem._areaName;
			_orderPosition															= webPageItem._orderPosition;
			_name																	= webPageItem._name;
			_objectID																= webPageItem._objectID;
			_paragraphID															= webPageItem._paragraphID;
			_paragraphColumnID														= webPageItem._paragraphColumnID;

			_inheritedFromPageItemID												= webPageItem._inheritedFromPageItemID;
			_useInheritanceFromParent												= webPageItem._useInheritanceFromParent;
			_useInheritanceToChildren												= webPageItem._useInheritanceToChildren;
			_wasCopiedFromPageItemID												= webPageItem._id;// Tohle je záměrně _id, nikoliv _wasCopiedFromPageItemID, jedná se o originální ID!

			_modifyDate																= webPageItem._modifyDate;
			_modifyName																= webPageItem._modifyName;
			_createDate																= webPageItem._createDate;
			_creatorName															= webPageItem._creatorName;
			_isActive																= webPageItem._isActive;
			_dontCache																= webPageItem._dontCache;
			_alwaysBuild															= webPageItem._alwaysBuild;
			_activeBegin															= webPageItem._activeBegin;
			_activeEnd																= webPageItem._activeEnd;
			_styleName																= webPageItem._styleName;
			_metaInfo																= webPageItem._metaInfo;
			_index																	= webPageItem._index;
			// A new dictionary, so the two items do not share settings.
			_dynamicSettings														= new StringStringDictionary(webPageItem._dynamicSettings);
		}

		#endregion

		#region IOrderPosition Members

		/// <summary>
		/// Update a (relatively likely cheap) single property.
		/// </summary>
		/// <param name="threadPoolManager"></param>
		/// <param name="postExecuteCallback"></param>
		/// <param name="asynchronousMode"></param>
		/// <param name="storeInformation"></param>
		public virtual void StoreOrderPosition(ZetaAsync.OrderPositionStoreInformation information)
		{
			// Writes only Position and a new UniqueStoreID to the existing row inside
			// OrderPositionHelper.SafeStoreOrderPosition, skipping the full column write, the
			// read-only check, the batch guard and the ModifyDate update.
			var storeInformation = information.StoreInformation as StoreInformation;
			// Checked before the helper runs, so a disallowed item throws without touching the
			// database.
			checkAllowStore();

			OrderPositionHelper.SafeStoreOrderPosition(	information,
															delegate
															{
																// Only stored items qualify, because the update
																// opens the existing row by ID.
																if (IsEmpty)
																	throw new Exception("This function should only be called for non-empty objects.");
																if (IsEmpty)
																{
																	Store(storeInformation);
																}
																else
																{
																	if (storeInformation == null || storeInformation.MustCheckDependencies)
																		checkDependencies(DependencyCheckMode.BeforeStore, storeInformation);

																	using (var updater										= WebProject.DataQuerier.CreateUpdater())
																	{
																		updater.Open										(new DataCacheInformation("PageItem"), string.Format("SELECT * FROM [PageItem] WHERE [ID]={0}", _id));

																		// Uses the row the updater opened, without adding a
																		// new one.
																		var row												= updater.Row;

																		row["UniqueStoreID"]								= DBHelper.WriteField(	Guid.NewGuid());
																		row["Position"]										= DBHelper.WriteField(	_orderPosition);

																		// The ID is not read back here, since the row
																		// already exists.
																		updater.Update										(IdentityControl.UpdateDependentValues);
																	}

																	if (storeInformation == null || storeInformation.MustCheckDependencies)
																		checkDependencies(DependencyCheckMode.AfterStore, storeInformation);
																}
															});
		}

		#endregion
	}
}
