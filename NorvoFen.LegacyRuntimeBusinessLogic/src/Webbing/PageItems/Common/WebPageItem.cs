/*
 * Base for every kind of page item that is stored as one row of the [PageItem] table. It keeps the
 * item's links to its page, paragraph, column and inheritance source as plain IDs, and resolves
 * them to objects through the project's managers on each access. Store runs the dependency checks
 * before and after the write, fills the row through an updater and marks the build state as
 * changed. Load reads the same columns back and rejects a row of another item type. Delete,
 * CopyFrom and CopyAndStoreDeepFrom reuse these steps, and StoreOrderPosition rewrites only the
 * position column.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Runtime.InteropServices;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Base;
using Ralvenor.VoyagerLibrary.Data.Caching;
using Ralvenor.VoyagerLibrary.Data.Common;
using Ralvenor.VoyagerLibrary.Tools;
using ZetaAsync;
using NorvoFen.CommonInterfaces;
using NorvoFen.LegacyRuntimeBase.Model;
using NorvoFen.LegacyRuntimeBase.ThreadPooling;
using NorvoFen.LegacyRuntimeBusinessLogic.BatchProcessing;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Rss;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Assets;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Base;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Dependencies;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Misc;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Inheritance;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Inheritance.Helper;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Paragraphs;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Styles;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.UserManagement;
using ICloneableExtended = Ralvenor.EnterpriseLibrary.Common.ICloneableExtended;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Common
{
	[ComVisible(true)]
	[DebuggerDisplay("ID = {_id}, para = 'ID: {Paragraph.ID}, order: {Paragraph.OrderPosition}', col = 'ID: {ParagraphColumn.ID}, order: {ParagraphColumn.OrderPosition}', order = {OrderPosition}, name = {_name}, type = {_type}, page ID = {_pageID}")]
	public abstract class WebPageItem : WebEntityBase, IUniqueStoreID, IOrderPosition, ICloneableExtended, IComparable, IEquatable<WebPageItem>, IComparable<WebPageItem>, ISimpleNameValueStorage, IBatchProcessingAwareItem
	{
		#region fields
		private DateTime _activeBegin;
		private DateTime _activeEnd;
		private bool _alwaysBuild;
		private string _areaName;
		private BatchProcessingGuard _batchProcessingGuard;
		private string _creatorName;
		/// <summary>
		/// Both dates start at construction time; Load, CopyFrom and Store later overwrite them.
		/// </summary>
		private DateTime _createDate = DateTime.Now;
		private bool _dontCache;
		private StringStringDictionary _dynamicSettings = new StringStringDictionary();
		private int _id;
		private string _index;
		private int _inheritedFromPageItemID;
		/// <summary>
		/// New items are active unless changed; the flag is written to the Active column.
		/// </summary>
		private bool _isActive = true;
		private PageItemMetaInfo _metaInfo;
		private DateTime _modifyDate = DateTime.Now;
		private string _modifyName;
		private string _name;
		private string _objectID;
		private int _orderPosition;
		private int _pageID;
		private int _paragraphColumnID;
		private int _paragraphID;
		private bool _rssFlag;
		private string _styleName;
		private PageItemType _type;
		private string _uniqueStoreID;
		private bool _useInheritanceFromParent;
		private bool _useInheritanceToChildren;
		private int _wasCopiedFromPageItemID;
		#endregion

		/// <summary>
		/// Creates an item not yet bound to a page; the page ID stays 0 until PageID or Page is
		/// set. AllowStore starts true, so Store works unless a caller turns it off.
		/// </summary>
		protected WebPageItem(PageItemType type, WebProject webProject)
			: base(webProject)
		{
			this._type = type;
			this.AllowStore = true;
		}

		/// <summary>
		/// Binds the item to the given page's ID and project at construction; parentPage must not
		/// be null because its project is read before the body runs.
		/// </summary>
		protected WebPageItem(PageItemType type, WebPage parentPage)
			: base(parentPage.WebProject)
		{
			this._type = type;
			this._pageID = parentPage.ID;
			this.AllowStore = true;
		}

		#region overridden properties
		public override bool IsEmpty
		{
			// An ID of zero or less means the item has no row yet; Store fills the ID from the
			// updater after the first insert.
			get { return this._id <= 0; }
		}
		#endregion

		#region properties
		public string StyleName
		{
			get { return this._styleName; }
			set { this._styleName = value; }
		}

		public PageItemMetaInfo MetaInfo
		{
			get { return this._metaInfo; }
			set { this._metaInfo = value; }
		}

		public WebPage Page
		{
			// Looked up through the page manager on every read, so the result follows the stored
			// ID rather than a cached object.
			get
			{
				return this.WebProject.PageManager.GetPageByID(this._pageID);
			}
			set
			{
				// Only the ID is kept; assigning null clears the link to 0.
				this._pageID = (value == null) ? 0 : value.ID;
			}
		}

		public WebParagraph Paragraph
		{
			get
			{
				return this.WebProject.ParagraphManager.GetParagraphByID(this._paragraphID);
			}
			set
			{
				// A 0 ID is written to the database as NULL by Store, so clearing the paragraph
				// stores no paragraph.
				this._paragraphID = (value == null) ? 0 : value.ID;
			}
		}

		public WebParagraphColumn ParagraphColumn
		{
			get
			{
				return this.WebProject.ParagraphManager.GetParagraphColumnByID(this._paragraphColumnID);
			}
			set
			{
				this._paragraphColumnID = (value == null) ? 0 : value.ID;
			}
		}

		public WebPageItem InheritedFromPageItem
		{
			get
			{
				// The lookup runs on every access; an ID of 0 means the item is not inherited.
				return this.WebProject.PageItemManager.GetPageItemByID(this._inheritedFromPageItemID);
			}
			set
			{
				this._inheritedFromPageItemID = (value == null) ? 0 : value.ID;
			}
		}

		public int InheritedFromPageItemID
		{
			get { return this._inheritedFromPageItemID; }
			set { this._inheritedFromPageItemID = value; }
		}

		public int WasCopiedFromPageItemID
		{
			get { return this._wasCopiedFromPageItemID; }
			set { this._wasCopiedFromPageItemID = value; }
		}

		public bool UseInheritanceFromParent
		{
			get { return this._useInheritanceFromParent; }
			set { this._useInheritanceFromParent = value; }
		}

		public bool UseInheritanceToChildren
		{
			get { return this._useInheritanceToChildren; }
			set { this._useInheritanceToChildren = value; }
		}

		public bool IsNormalOrEntailRootArticle
		{
			// True for items with no inheritance settings at all, and for the root that passes its
			// content down to children.
			get
			{
				return !this.HasAnyInheritanceValues || this.IsEntailRootArticle;
			}
		}

		public bool HasAnyInheritanceValues
		{
			get
			{
				// Any one of the three settings counts, so an item that only has
				// UseInheritanceToChildren set already has inheritance values.
				return this.UseInheritanceFromParent || this.UseInheritanceToChildren || this.InheritedFromPageItemID > 0;
			}
		}

		public bool IsEntailRootArticle
		{
			get
			{
				// A root pushes to children but is not inherited itself, for example
				// UseInheritanceToChildren = true with InheritedFromPageItemID = 0.
				return this._useInheritanceToChildren && this._inheritedFromPageItemID <= 0;
			}
		}

		public bool IsRealGhostArticle
		{
			get
			{
				// Inherited and still following its parent; with InheritedFromPageItemID = 7 and
				// UseInheritanceFromParent = true this is true.
				return this._inheritedFromPageItemID > 0 && this._useInheritanceFromParent;
			}
		}

		public bool IsUnghostedGhostArticle
		{
			get
			{
				// Inherited but no longer following its parent; with InheritedFromPageItemID = 7
				// and UseInheritanceFromParent = false this is true.
				return this._inheritedFromPageItemID > 0 && !this._useInheritanceFromParent;
			}
		}

		public string Index
		{
			get { return this._index; }
			set { this._index = value; }
		}

		public PageItemType Type
		{
			get { return this._type; }
		}

		public string TypeUserReadableName
		{
			get
			{
				return StringHelper.GetEnumDescription(this._type);
			}
		}

		public int ID
		{
			get { return this._id; }
			// Only subclasses can set the ID directly; Store, Load, CopyFrom and ResetID also
			// change it.
			protected set { this._id = value; }
		}

		public int PageID
		{
			get { return this._pageID; }
			set { this._pageID = value; }
		}

		public int ParagraphID
		{
			get { return this._paragraphID; }
			set { this._paragraphID = value; }
		}

		public int ParagraphColumnID
		{
			get { return this._paragraphColumnID; }
			set { this._paragraphColumnID = value; }
		}

		public string AreaName
		{
			get { return this._areaName; }
			set { this._areaName = value; }
		}

		public string AreaNameIntelligent
		{
			get
			{
				// Returns the part after the first " - " separator, trimmed; see BeautifyAreaName.
				return BeautifyAreaName(this._areaName);
			}
		}

		public string Name
		{
			get { return this._name; }
			set { this._name = value; }
		}

		public string NameIntelligent
		{
			get
			{
				// A name made only of spaces is not empty here, so it trims to an empty string
				// instead of falling back to ObjectID.
				if (!String.IsNullOrEmpty(this._name))
				{
					return this._name.Trim();
				}

				// Falls back to the ObjectID, which Store fills with a GUID when it is empty.
				return this.ObjectID;
			}
		}

		public string NameAlign
		{
			get
			{
				// The value is resolved in three steps: the item's own "name-align" setting, then
				// the style's "_nameAlign" default, then "left".
				string nameAlign = this.DynamicSettings["name-align"];

				if (String.IsNullOrEmpty(nameAlign))
				{
					WebStyleBase parent = this.GetElementStyle();

					if (parent == null)
					{
						// No element style is available, so the fixed default applies.
						return "left";
					}

					nameAlign = parent.GetDefault("_nameAlign");

					if (!String.IsNullOrEmpty(nameAlign))
					{
						return nameAlign;
					}

					return "left";
				}

				return nameAlign;
			}
			// Setting an empty value makes the getter fall back to the style default again.
			set { this.DynamicSettings["name-align"] = value; }
		}

		public bool HasNameLevel
		{
			// Only the item's own setting counts here; a heading level that comes from the style
			// does not make this true.
			get { return !String.IsNullOrEmpty(this.DynamicSettings["name-level"]); }
		}

		public string NameLevel
		{
			get
			{
				// Same three-step fallback as NameAlign: the item's setting, the style's
				// "_nameLevel" default, then "h2".
				string nameLevel = this.DynamicSettings["name-level"];

				if (String.IsNullOrEmpty(nameLevel))
				{
					WebStyleBase parent = this.GetElementStyle();

					if (parent == null)
					{
						return "h2";
					}

					nameLevel = parent.GetDefault("_nameLevel");

					if (!String.IsNullOrEmpty(nameLevel))
					{
						return nameLevel;
					}

					return "h2";
				}

				return nameLevel;
			}
			set { this.DynamicSettings["name-level"] = value; }
		}

		public string ObjectID
		{
			get { return this._objectID; }
			set { this._objectID = value; }
		}

		public DateTime CreateDate
		{
			get { return this._createDate; }
			set { this._createDate = value; }
		}

		public DateTime ModifyDate
		{
			// There is no setter; Store stamps this with the current time and Load reads it from
			// the row.
			get { return this._modifyDate; }
		}

		public string CreatorName
		{
			get { return this._creatorName; }
			set { this._creatorName = value; }
		}

		public string ModifyName
		{
			get { return this._modifyName; }
			set { this._modifyName = value; }
		}

		public WebUser Creator
		{
			// Inactive users are included, so a creator whose account was deactivated still
			// resolves.
			get { return this.WebProject.UserManager.GetUserBySamName(this._creatorName, UserRetrieveActiveMode.ActiveAndInactive); }
		}

		public string LastEditorName { get; set; }

		public bool IsActive
		{
			get { return this._isActive;}
			set { this._isActive = value; }
		}

		public bool DontCache
		{
			get { return this._dontCache; }
			set { this._dontCache = value; }
		}

		public bool AlwaysBuild
		{
			get { return this._alwaysBuild; }
			set { this._alwaysBuild = value; }
		}

		public DateTime ActiveBegin
		{
			get { return this._activeBegin; }
			set { this._activeBegin = value; }
		}

		public DateTime ActiveEnd
		{
			get { return this._activeEnd; }
			set { this._activeEnd = value; }
		}

		public StringStringDictionary DynamicSettings
		{
			// The dictionary is replaced by Load, CopyFrom and AssingDynamicSettings, so a
			// reference held by a caller can go stale after those calls.
			get { return this._dynamicSettings; }
		}

		#region IBatchProcessingAwareItem Members

		public bool IsBatchProcessing
		{
			// True only while a guard is attached and active; Store then limits its dependency
			// checks to the first and last item of the batch.
			get { return this._batchProcessingGuard != null && this._batchProcessingGuard.IsActive; }
		}

		#endregion

		public bool RssFlag
		{
			get { return this._rssFlag; }
			set { this._rssFlag = value; }
		}

		/// <summary>
		/// Store(DataRow) and StoreOrderPosition throw when this is false.
		/// </summary>
		public bool AllowStore { get; set; }

		public BatchProcessingGuard BatchProcessingGuard
		{
			get { return this._batchProcessingGuard; }
			set { this._batchProcessingGuard = value; }
		}
		#endregion

		#region IComparable Members

		/// <summary>
		/// Compares the current instance with another object of the same type.
		/// </summary>
		/// <param name="other">An object to compare with the current WebPageItem.</param>
		/// <returns>A 32-bit signed integer that indicates the relative order of the objects being compared.</returns>
		public int CompareTo(object other)
		{
			// Any argument that is not a WebPageItem becomes null and therefore compares as -1.
			return this.CompareTo(other as WebPageItem);
		}

		#endregion

		#region IComparable<WebPageItem> Members

		/// <summary>
		/// Compares the current instance with another object of the same type.
		/// </summary>
		/// <param name="other">An object to compare with the current WebPageItem.</param>
		/// <returns>A 32-bit signed integer that indicates the relative order of the objects being compared.</returns>
		public int CompareTo(WebPageItem other)
		{
			// A null item sorts after every item, because the current instance is reported as
			// smaller.
			if (other == null)
			{
				return -1;
			}

			// Items with the same ID count as equal whatever their positions are.
			int result = this._id.CompareTo(other._id);

			if (result == 0)
			{
				return 0;
			}

			// Different IDs are ordered by position, and the ID decides ties. For example, ID 3 at
			// position 1 against ID 2 at position 1: the positions are equal, so 3.CompareTo(2)
			// returns 1.
			int positionResult = this._orderPosition.CompareTo(other._orderPosition);
			return positionResult != 0 ? positionResult : result;
		}

		#endregion

		#region IEquatable<WebPageItem> Members

		public bool Equals(WebPageItem other)
		{
			// Equality therefore means the same ID, because CompareTo returns 0 only when the IDs
			// match.
			return this.CompareTo(other) == 0;
		}

		#endregion

		#region IOrderPosition Members

		/// <summary>
        /// Gets or sets the order position.
        /// </summary>
        /// <value>The order position.</value>
        public int OrderPosition
        {
            get { return this._orderPosition; }
            set
            {
                this._orderPosition = value;
            }
        }

        /// <summary>
        /// Unpacks the interface's information object and passes it on to the private overload.
        /// </summary>
        public void StoreOrderPosition(OrderPositionStoreInformation information) => StoreOrderPosition(information.PostExecuteCallback, information.AsynchronousMode, information.UserValue);

        private void StoreOrderPosition(object postExecuteCallback, AsynchronousMode asynchronousMode, object outputInformation)
        {
			// Hard casts: a callback or user value of another type throws InvalidCastException
			// here instead of being ignored.
			this.StoreOrderPosition((ThreadQueueWorkItemCallbackParameters) postExecuteCallback, asynchronousMode, (StoreInformation) outputInformation);
        }
		#endregion

		#region IUniqueStoreID Members

		public string UniqueStoreID
		{
			// Holds the value read by Load; each store writes a fresh GUID to the row without
			// updating this field.
			get { return this._uniqueStoreID; }
		}
		#endregion
		
		#region abstract methods
		public abstract WebAssetCollection GetReferredAssets(StoreInformation storeInformation);

		public abstract WebAssetCollection GetReferredFileAndImageAssets(StoreInformation storeInformation);
		
		/// <summary>
		/// Supplies the style whose defaults NameAlign and NameLevel fall back to; it may return
		/// null.
		/// </summary>
		protected abstract WebStyleBase GetElementStyle();

		public abstract object Clone(StoreInformation storeInformation);
		#endregion

		#region overridden methods
		public override void Store(StoreInformation storeInformation)
		{
			// In a read-only project, Store does nothing and raises no error.
			if (!this.WebProject.IsReadOnly)
			{
				// Outside a batch the checks always run; inside one, the BeforeStore check runs
				// only for the first item. A null storeInformation also means the checks run.
				if (!this.IsBatchProcessing || this.BatchProcessingGuard.IsProcessingFirstItem)
				{
					if (storeInformation == null || storeInformation.MustCheckDependencies)
					{
						this.WebProject.DependencyManager.CheckDependencies(this, DependencyCheckMode.BeforeStore, storeInformation);
					}
				}
				
				// The base entity is stored first, then this type's own row.
				base.Store(storeInformation);

				using (IAdoNetUpdater updater = this.WebProject.DataQuerier.CreateUpdater())
				{
					// The query selects the row with this item's ID; for an unsaved item with ID 0
					// the updater's CheckGetOrAddNewRow supplies the row to fill.
					updater.Open(new DataCacheInformation(new[] { "PageItem" }),
						String.Format("SELECT * FROM [PageItem]  WHERE [ID]={0}", this._id));

					DataRow row = updater.CheckGetOrAddNewRow();
					this.Store(row, storeInformation);
					// _id is passed by ref, so the ID the update yields is written back into this
					// item.
					updater.Update(ref this._id, "PageItem");
				}

				// The AfterStore check mirrors the BeforeStore check: within a batch it runs only
				// for the last item.
				if (!this.IsBatchProcessing || this.BatchProcessingGuard.IsProcessingLastItem)
				{
					if (storeInformation == null || storeInformation.MustCheckDependencies)
					{
						this.WebProject.DependencyManager.CheckDependencies(this, DependencyCheckMode.AfterStore, storeInformation);
					}
				}
			}
		}

		protected override void Store(DataRow row, StoreInformation storeInformation)
		{
			// Throws before anything is written when AllowStore is false.
			this.checkAllowStore();
			base.Store(row, storeInformation);
			// The modification stamp and user are set on the object itself, not only in the row.
			this._modifyDate = DateTime.Now;
			this._modifyName = this.WebProject.SettingsGeneral.CurrentUserSamName;

			// ObjectID is normalised: null becomes empty and is then trimmed. An empty result is
			// replaced by a new GUID, and so is any value longer than 250 characters.
			if (String.IsNullOrEmpty(this._objectID))
			{
				this._objectID = String.Empty;
			}

			this._objectID = this._objectID.Trim();

			if (String.IsNullOrEmpty(this._objectID))
			{
				this._objectID = Guid.NewGuid().ToString();
			}

			if (this._objectID.Length > 250)
			{
				this._objectID = Guid.NewGuid().ToString();
			}

			row["Type"] = DBHelper.WriteField((int) this.Type);
			// Each store writes a new GUID to UniqueStoreID, so the stored value changes with
			// every save.
			row["UniqueStoreID"] = DBHelper.WriteField(Guid.NewGuid());
			row["PageID"] = DBHelper.WriteField(this._pageID);
			// Zero IDs for the paragraph, column, inheritance source and copy source are written
			// as NULL, not as 0.
			row["ParagraphID"] = DBHelper.WriteField(this._paragraphID, NullBehaviour.ConvertZeroIntoDBNull);
			row["ParagraphColumnID"] = DBHelper.WriteField(this._paragraphColumnID, NullBehaviour.ConvertZeroIntoDBNull);
			row["InheritedFromPageItemID"] = DBHelper.WriteField(this._inheritedFromPageItemID, NullBehaviour.ConvertZeroIntoDBNull);
			row["UseInheritanceFromParent"] = DBHelper.WriteField(this._useInheritanceFromParent);
			row["UseInheritanceToChildren"] = DBHelper.WriteField(this._useInheritanceToChildren);
			row["WasCopiedFromPageItemID"] = DBHelper.WriteField(this._wasCopiedFromPageItemID, NullBehaviour.ConvertZeroIntoDBNull);
			row["Area"] = DBHelper.WriteField(this._areaName);
			row["Position"] = DBHelper.WriteField(this._orderPosition);
			row["ObjectID"] = DBHelper.WriteField(this._objectID);
			row["DateModified"] = DBHelper.WriteField(this._modifyDate);
			row["DateCreated"] = DBHelper.WriteField(this._createDate);
			row["UserNameModified"] = DBHelper.WriteField(this._modifyName);
			row["Creator"] = DBHelper.WriteField(this._creatorName);
			row["Active"] = DBHelper.WriteField(this._isActive);
			row["DontCache"] = DBHelper.WriteField(this._dontCache);
			row["AlwaysBuild"] = DBHelper.WriteField(this._alwaysBuild);
			row["ActiveBegin"] = DBHelper.WriteField(this._activeBegin);
			row["ActiveEnd"] = DBHelper.WriteField(this._activeEnd);
			row["Style"] = DBHelper.WriteField(this._styleName);
			row["MetaInfo"] = DBHelper.WriteField((int) this._metaInfo);
			// The settings dictionary is turned into a single string by the shared helper; Load
			// reverses this with LoadDynamicSettings.
			row["DynamicSettings"] = DBHelper.WriteField(WebEntityBase.StoreDynamicSettings(this._dynamicSettings));
			row["Name"] = DBHelper.WriteField(this._name);
			row["Index"] = DBHelper.WriteField(this._index);
			row["RssFlag"] = DBHelper.WriteField(this._rssFlag);

			// Both the project and, when the page and its folder can be resolved, the page's
			// folder are flagged as changed.
			this.WebProject.BuildStateModified = true;

			if (this.Page != null && this.Page.ProjectFolder != null)
			{
				this.Page.ProjectFolder.BuildStateModified = true;
			}
		}

		private void checkAllowStore()
		{
			if (!this.AllowStore)
			{
				throw new Exception("Element is not allowed to be stored.");
			}
		}

		/// <summary>
		/// Stores just the dynamic settings.
		/// </summary>
		public void StoreDynamicSettings()
		{
			// Writes only the DynamicSettings column. It skips the dependency checks, the modify
			// stamp and AllowStore, and it changes no row while ID is 0.
			const string sqlOne = @"UPDATE [PageItem]
				SET 
				[DynamicSettings]=@DynamicSettings
				WHERE [ID]=@ID";

			// An empty settings string is stored as NULL.
			IAdoNetParameterCollection parameterCollectionOne = this.WebProject.DataQuerier.CreateParameterCollection(
				this.WebProject.DataQuerier.CreateParameter("DynamicSettings", StoreDynamicSettings(this._dynamicSettings),
					NullBehaviour.ConvertEmptyStringIntoDBNull),
				this.WebProject.DataQuerier.CreateParameter("ID", this._id)
				);

			// Passes the "PageItem" cache information, as every other write to this table in this
			// class does.
			this.WebProject.DataQuerier.ExecuteNonQuery(sqlOne,
				parameterCollectionOne,
				new DataCacheInformation(new[] { "PageItem" }));
		}

		public override void Load(DataRow row)
		{
			base.Load(row);
			int tmpType;
			// The stored type is read first, so a row of another item type never reaches the field
			// assignments below.
			DBHelper.ReadField(out tmpType, row["Type"]);
			PageItemType typeNew = (PageItemType) tmpType;

			if (this._type != typeNew)
			{
				// Loading a row into an object of a different PageItemType throws, because
				// subclasses are bound to one type.
				throw new Exception(
					String.Format("The type of the row to load ('{0}') differs from the object's type ('{1}').",
					              typeNew, this._type));
			}

			DBHelper.ReadField(out this._id, row["ID"]);
			DBHelper.ReadField(out this._uniqueStoreID, row["UniqueStoreID"]);
			DBHelper.ReadField(out this._pageID, row["PageID"]);
			DBHelper.ReadField(out this._areaName, row["Area"]);
			DBHelper.ReadField(out this._orderPosition, row["Position"]);
			DBHelper.ReadField(out this._name, row["Name"]);
			DBHelper.ReadField(out this._objectID, row["ObjectID"]);
			DBHelper.ReadField(out this._paragraphID, row["ParagraphID"]);
			DBHelper.ReadField(out this._paragraphColumnID, row["ParagraphColumnID"]);
			DBHelper.ReadField(out this._inheritedFromPageItemID, row["InheritedFromPageItemID"]);
			DBHelper.ReadField(out this._useInheritanceFromParent, row["UseInheritanceFromParent"]);
			DBHelper.ReadField(out this._useInheritanceToChildren, row["UseInheritanceToChildren"]);
			DBHelper.ReadField(out this._wasCopiedFromPageItemID, row["WasCopiedFromPageItemID"]);
			DBHelper.ReadField(out this._modifyDate, row["DateModified"]);
			DBHelper.ReadField(out this._createDate, row["DateCreated"]);
			DBHelper.ReadField(out this._modifyName, row["UserNameModified"]);
			DBHelper.ReadField(out this._creatorName, row["Creator"]);
			DBHelper.ReadField(out this._isActive, row["Active"]);
			DBHelper.ReadField(out this._dontCache, row["DontCache"]);
			DBHelper.ReadField(out this._alwaysBuild, row["AlwaysBuild"]);
			DBHelper.ReadField(out this._activeBegin, row["ActiveBegin"]);
			DBHelper.ReadField(out this._activeEnd, row["ActiveEnd"]);
			DBHelper.ReadField(out this._styleName, row["Style"]);
			int tmpMetaInfo;
			// MetaInfo is stored as an int and cast back to the enum here; Store writes it with
			// the matching int cast.
			DBHelper.ReadField(out tmpMetaInfo, row["MetaInfo"]);
			this._metaInfo = (PageItemMetaInfo) tmpMetaInfo;
			DBHelper.ReadField(out this._index, row["Index"]);
			string tmpDynamicSettings;
			DBHelper.ReadField(out tmpDynamicSettings, row["DynamicSettings"]);
			// Replaces the whole dictionary, so references obtained earlier from DynamicSettings
			// no longer reflect the item.
			this._dynamicSettings = WebEntityBase.LoadDynamicSettings(tmpDynamicSettings);
			DBHelper.ReadField(out this._rssFlag, row["RssFlag"]);
		}

		public override void Delete(StoreInformation storeInformation)
		{
			// In a read-only project, Delete does nothing and raises no error.
			if (!this.WebProject.IsReadOnly)
			{
				// The column is resolved while the item still exists, so it is available to
				// CheckDeleteEmptyColumn, which runs last.
				WebParagraphColumn paragraphColumn = this.ParagraphColumn;
				
				if (storeInformation == null || storeInformation.MustCheckDependencies)
				{
					this.WebProject.DependencyManager.CheckDependencies(this, DependencyCheckMode.BeforeDelete, storeInformation);
				}

				// The base entity is removed before this item's row, the reverse of the order used
				// in Store.
				base.Delete(storeInformation);
				this.WebProject.DataQuerier.ExecuteNonQuery(
					"DELETE FROM [PageItem] WHERE [ID]=@ID",
					this.WebProject.DataQuerier.CreateParameterCollection(
						this.WebProject.DataQuerier.CreateParameter("@ID", this._id)
						),
					new DataCacheInformation(new[] { "PageItem" }));

				if (storeInformation == null || storeInformation.MustCheckDependencies)
				{
					this.WebProject.DependencyManager.CheckDependencies(this, DependencyCheckMode.AfterDelete,
					                                                    storeInformation);
				}

				// Inheritance propagation is notified after the row is gone and the dependency
				// checks have run.
				this.WebProject.InheritancePropagationManager.NotifyPageItemChanged(this, InheritancePageItemNotifyMode.AfterDelete);
				// Runs after the item is deleted, so the column is checked without this item in
				// it.
				ParagraphDeletionController.CheckDeleteEmptyColumn(paragraphColumn);
			}
		}
		#endregion

		public void CopyAndStoreDeepFrom(WebPageItem sourcePageItem, WebPage newPage, StoreInformation storeInformation)
		{
			// Takes every field from the source, including its ID, and records the source's ID as
			// WasCopiedFromPageItemID.
			CopyFrom(sourcePageItem, storeInformation);

			this._pageID = newPage.ID;
			// The ID goes back to 0, so Store writes a new row instead of overwriting the source's
			// row.
			this._id = 0;
			// A fresh ObjectID is generated from the copied name, so the copy does not share the
			// source's ObjectID.
			this._objectID = this.WebProject.PageItemManager.GeneratePageItemObjectID(this._name, -1);

			// The copy counts as created now by the current user; Store then sets the modify
			// stamp.
			this._createDate = DateTime.Now;
			this._creatorName = this.WebProject.SettingsGeneral.CurrentUserSamName;

			// Runs the full Store, including dependency checks, for the new row.
			this.Store(storeInformation);
		}

        /// <summary>
        /// Calculate the excerpt of the content.
        /// </summary>
		/// <returns>An excerpt for the content.</returns>
        public virtual string CalcExcerpt()
        {
            string excerpt = string.Empty;

            // The name is followed by a space; with a null name the result is " ". Subclasses can
            // override this to add their content.
            excerpt += this.Name + " ";

            return excerpt;
        }

        /// <summary>
        /// Update the Excerpt and other fields.
        /// </summary>
        /// <param name="storeInformation">Store information.</param>
        public virtual void UpdateCalculatedFields(StoreInformation storeInformation)
        {
        }

		public void ResetID()
		{
			// After this, IsEmpty is true and the next Store creates a new row.
			this._id = 0;
		}

		public void ResetObjectID()
		{
			// Store replaces the null ObjectID with a new GUID on the next save.
			this._objectID = null;
		}

		public string GetUserReadableName()
		{
			return this.GetUserReadableName(true);
		}

		public virtual string GetUserReadableName(bool withTypePrefix)
		{
			if (withTypePrefix)
			{
				// The enum description comes first and the name is put in quotes, for example:
				// Text 'Intro'.
				return String.Format("{0} '{1}'", StringHelper.GetEnumDescription(this.Type), this.Name);
			}

			return String.Format("{0}", this.Name);
		}

		public int GetAbsoluteOutputSiblingIndex()
		{
			// Returns the zero-based position of this item among the page's active item IDs, in
			// the order the page manager yields them.
			IEnumerable<int> pageItemIDs = this.WebProject.PageManager.GetActivePageItemIDs(this.PageID);
			int index = 0;

			foreach (int id in pageItemIDs)
			{
				if (id == this._id)
				{
					return index;
				}

				index++;
			}

			// Reached only when this item's ID is not among the page's active item IDs.
			throw new Exception();
		}

		public void FillRssFlagFromStyle(bool includeInFeed)
		{
			// Maps the project's RSS option and the caller's choice onto the flag.
			switch (this.WebProject.SettingsGeneral.RssGenerationOption)
			{
				case ProjectRssGenerationOption.DoNotGenerateRssFeed:
					this._rssFlag = false;
					break;
				// In this mode the flag is the inverse of includeInFeed: true gives false, and
				// false gives true.
				case ProjectRssGenerationOption.GenerateRssFeedForAllItemsExceptTheMarkedArticles:
					this._rssFlag = !includeInFeed;
					break;
				// In this mode the flag simply takes the value of includeInFeed.
				case ProjectRssGenerationOption.GenerateRssFeedForNoItemsExceptTheMarkedArticles:
					this._rssFlag = includeInFeed;
					break;
				default:
					// Any option value not listed above throws instead of leaving the flag
					// unchanged.
					throw new ArgumentOutOfRangeException();
			}
		}

		/// <summary>
		/// Returns a beautiful representation of a full area name.
		/// </summary>
		/// <param name="name"> </param>
		/// <returns>A beautified user readable version of the name.</returns>
		public static string BeautifyAreaName(string name)
		{
			// Null and empty input are returned unchanged.
			if (String.IsNullOrEmpty(name))
			{
				return name;
			}

			// IndexOf finds the first separator, so "A - B - C" yields "B - C" and "Main - Left"
			// yields "Left".
			int indexOfLastDash = name.IndexOf(" - ", StringComparison.Ordinal);

			if (indexOfLastDash < 0)
			{
				// Without a separator the whole name is returned, trimmed.
				return name.Trim();
			}

			string result = name.Substring(indexOfLastDash + " - ".Length);

			return result.Trim();
		}

		internal void AssingDynamicSettings(StringStringDictionary dynamicSettings)
		{
			// Builds a new dictionary from the given one instead of keeping that instance.
			this._dynamicSettings = new StringStringDictionary(dynamicSettings);
		}

		public override void CopyFrom(WebObjectBase source, StoreInformation storeInformation)
		{
			// The base fields are copied even when source is this item or not a WebPageItem; the
			// fields below are copied only for another WebPageItem.
			base.CopyFrom(source, storeInformation);

			if (source != this)
			{
				WebPageItem localSource = source as WebPageItem;

				if (localSource != null)
				{
					// The type is copied as well, so after this call the item reports the source's
					// PageItemType even if its own class differs.
					this._type = localSource._type;
					this.RssFlag = localSource.RssFlag;
					this._id = localSource._id;
					this._pageID = localSource._pageID;
					this._areaName = localSource._areaName;
					this._orderPosition = localSource._orderPosition;
					this._name = localSource._name;
					this._objectID = localSource._objectID;
					this._paragraphID = localSource._paragraphID;
					this._paragraphColumnID = localSource._paragraphColumnID;
					this._inheritedFromPageItemID = localSource._inheritedFromPageItemID;
					this._useInheritanceFromParent = localSource._useInheritanceFromParent;
					this._useInheritanceToChildren = localSource._useInheritanceToChildren;
					// Records the source's ID, not the source's own copy origin, so a copy of a
					// copy points to its direct source.
					this._wasCopiedFromPageItemID = localSource._id;
					this._modifyDate = localSource._modifyDate;
					this._modifyName = localSource._modifyName;
					this._createDate = localSource._createDate;
					this._creatorName = localSource._creatorName;
					this._isActive = localSource._isActive;
					this._dontCache = localSource._dontCache;
					this._alwaysBuild = localSource._alwaysBuild;
					this._activeBegin = localSource._activeBegin;
					this._activeEnd = localSource._activeEnd;
					this._styleName = localSource._styleName;
					this._metaInfo = localSource._metaInfo;
					this._index = localSource._index;
					// Settings are copied into a new dictionary, so later edits to either item do
					// not affect the other.
					this._dynamicSettings = new StringStringDictionary(localSource._dynamicSettings);
				}
			}
		}

		public virtual void StoreOrderPosition(ThreadQueueWorkItemCallbackParameters postExecuteCallback, AsynchronousMode asynchronousMode, 
			StoreInformation storeInformation)
		{
			// AllowStore is checked before the work is handed to the helper, so the exception
			// reaches the caller directly.
			this.checkAllowStore();
            OrderPositionHelper.SafeStoreOrderPosition(postExecuteCallback, asynchronousMode, storeInformation,
                                                       delegate
                                                       	{
                                                       		// Only items that already have a row may update
                                                       		// their position; an unsaved item throws.
                                                       		if (this.IsEmpty)
                                                       		{
                                                       			throw new Exception("This function should only be called for non-empty objects.");
                                                       		}

                                                       		if (this.IsEmpty)
                                                       		{
                                                       			this.Store(storeInformation);
                                                       		}
                                                       		else
                                                       		{
                                                       			if (storeInformation == null || storeInformation.MustCheckDependencies)
                                                       			{
                                                       				// Position-specific dependency checks are used here
                                                       				// instead of the general ones that Store runs.
                                                       				this.WebProject.DependencyManager.CheckDependenciesPosition(this,
                                                       				                                                            DependencyCheckMode.
                                                       				                                                            	BeforeStore,
                                                       				                                                            storeInformation);
                                                       			}

                                                       			using (IAdoNetUpdater updater = this.WebProject.DataQuerier.CreateUpdater())
                                                       			{
                                                       				updater.Open(new DataCacheInformation(new[] { "PageItem" }),
                                                       				             String.Format("SELECT * FROM [PageItem] WHERE [ID]={0}",
                                                       				                           this._id));

                                                       				// The existing row from the select is used directly;
                                                       				// a new row is not added.
                                                       				DataRow row = updater.Row;
                                                       				// As in Store, each position write also gives the
                                                       				// row a new UniqueStoreID.
                                                       				row["UniqueStoreID"] = DBHelper.WriteField(Guid.NewGuid());
                                                       				row["Position"] = DBHelper.WriteField(this._orderPosition);
                                                       				// IdentityControl.None is used here because the row
                                                       				// already has its ID.
                                                       				updater.Update(IdentityControl.None);
                                                       			}

                                                       			if (storeInformation == null || storeInformation.MustCheckDependencies)
                                                       			{
                                                       				this.WebProject.DependencyManager.CheckDependenciesPosition(this,
                                                       				                                                            DependencyCheckMode.
                                                       				                                                            	AfterStore,
                                                       				                                                            storeInformation);
                                                       			}
                                                       		}
                                                       	});
		}
	}
}
