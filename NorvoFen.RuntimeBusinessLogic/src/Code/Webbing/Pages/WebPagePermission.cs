/*
 * Holds one row of the Permission table: which user group gets which rights on which page, as
 * eleven right flags, an Entail flag and a dictionary of dynamic settings. Load and Store(DataRow)
 * move the fields to and from a row. Store() and Delete() write the database, log the change and
 * clear the permission manager's cache. The Permissions property packs the right flags into one
 * UserPagePermission value. Clone followed by ResetID gives an unsaved copy that Store() inserts
 * as a new row.
 */
namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.Pages {
	#region Using Directives
	using System;
	using System.Diagnostics;
	using System.Data;
	using System.Runtime.InteropServices;
	using System.Text.RegularExpressions;
	using System.Windows.Forms;
	using Ralvenor.EnterpriseLibrary.Common;
	using Ralvenor.EnterpriseLibrary.Data;
	using Ralvenor.EnterpriseLibrary.Data.Caching;
	using Ralvenor.EnterpriseLibrary.Tools;
	using Ralvenor.EnterpriseLibrary.Data.Common;
	using Ralvenor.EnterpriseLibrary.Data.Base;

	using NorvoFen.RuntimeBase.Code;
	using NorvoFen.RuntimeBase.Code.App;
	using NorvoFen.RuntimeBase.Code.Caching;
	using NorvoFen.RuntimeBase.Code.Collections;
	using NorvoFen.RuntimeBase.Code.Configuration;
	using NorvoFen.RuntimeBase.Code.Data;
	using NorvoFen.RuntimeBase.Code.Model;
	using NorvoFen.RuntimeBase.Code.Model.Configuration;
	using NorvoFen.RuntimeBase.Code.Model.Teleporting;
	using NorvoFen.RuntimeBase.Code.Tasks;
	using NorvoFen.PlugInConnector;

	using NorvoFen.RuntimeBusinessLogic.Code.Webbing.ChangeLog;
	using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Projects;
	using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Database;
	using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Querying;
	using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Entities;
	using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Conversion;
	using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Responsibility.Versioning;
	using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Responsibility.Publishing;
	using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Responsibility.ProjectManagement;
	using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Responsibility.SessionManagement;
	using NorvoFen.RuntimeBusinessLogic.Code.Webbing.UserManagement;
	using NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects.Workflow;
	using NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects.Project;
	using NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects.Teleporting;
	using NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects.Versioning;
	using NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects.TokenExpanding;
	using NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects.TextWriting;
	using NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects.SessionContexts;
	using NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects.ApplySprinkles;
	using NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects.Sprinkles;
	using NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects.Assemblies;
	using NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects.PropertySheets;
	using NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects.StyleEnvironment;
	using NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects.HelperTypes;
	using NorvoFen.RuntimeBusinessLogic.Code.Webbing.SearchAndReplace;
	using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Recyclebin;
	using NorvoFen.RuntimeBusinessLogic.Code.Webbing.PlugIns;
	using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Projects.Publishing.Deployment;
	using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Projects.Publishing.Deployment.Targets;
	using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Licensing;
	using NorvoFen.RuntimeBusinessLogic.Code.Webbing.ErrorHandling;
	using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Projects.Settings;
	using Rss;
	#endregion

	/// <summary>Represents the permissions of a user group on a page.</summary>
	[ComVisible(true)]
	[DebuggerDisplay("Group = {UserGroup}, permissions = {Permissions}, Page = {Page}")]
	public class WebPagePermission : WebEntityBase, ICloneable, ISimpleNameValueStorage  {
		#region private fields
		/// <summary>
		/// _id is set by Load, CopyFrom and Store and cleared by ResetID; a value of 0 or below makes
		/// IsEmpty true.
		/// </summary>
		private int _id;
		/// <summary>
		/// Links to the page and the user group; both must be above 0 to pass Validate.
		/// </summary>
		private int _pageID;
		private int _userGroupID;
		/// <summary>
		/// Each right flag maps to one P_ column in Load and Store and to one UserPagePermission
		/// bit in Permissions; _entail has its own column and no bit.
		/// </summary>
		private bool _canRead;
		private bool _isAudience;
		private bool _canEditPage;
		private bool _canEditPageItems;
		private bool _canRelease;
		private bool _canAddSubPages;
		private bool _isCustom1;
		private bool _isCustom2;
		private bool _isCustom3;
		private bool _isCustom4;
		private bool _isCustom5;
		private bool _entail;
		/// <summary>
		/// Replaced by Load with the parsed DynamicSettings column and written back as XML by
		/// Store; CopyFrom gives each copy its own dictionary object.
		/// </summary>
		private StringStringDictionary _dynamicSettings = new StringStringDictionary();
		#endregion

		#region construction
		/// <summary>
		/// Both links stay 0 until set through the ID or object properties, or by Load or CopyFrom.
		/// </summary>
		public WebPagePermission(WebProject webProject) : base(webProject) {
		}

		/// <summary>
		/// Leaves the user group at 0, so one must be set through UserGroup or UserGroupID before
		/// Validate passes.
		/// </summary>
		public WebPagePermission(WebPage page) : base(page.WebProject) {
			_pageID = page.ID;
		}

		public WebPagePermission(WebUserGroup userGroup) : base(userGroup.WebProject) {
			_userGroupID = userGroup.ID;
		}
		#endregion

		/// <summary>Load from a database row.</summary>
		public override void Load(DataRow row) {
			// The base class reads its own columns first; each field then comes from its named
			// column, and a column missing from the row makes the DataRow indexer throw.
			base.Load(row);

			DBHelper.ReadField(out _id, row["ID"]);
			DBHelper.ReadField(out _userGroupID, row["UserGroupID"]);
			DBHelper.ReadField(out _pageID, row["PageID"]);
			DBHelper.ReadField(out _canRead, row["P_Read"]);
			DBHelper.ReadField(out _isAudience, row["P_Audience"]);
			DBHelper.ReadField(out _canEditPage, row["P_EditPage"]);
			DBHelper.ReadField(out _canEditPageItems, row["P_EditPageItem"]);
			DBHelper.ReadField(out _isCustom1, row["P_Custom1"]);
			DBHelper.ReadField(out _isCustom2, row["P_Custom2"]);
			DBHelper.ReadField(out _isCustom3, row["P_Custom3"]);
			DBHelper.ReadField(out _isCustom4, row["P_Custom4"]);
			DBHelper.ReadField(out _isCustom5, row["P_Custom5"]);
			DBHelper.ReadField(out _canRelease, row["P_Release"]);
			DBHelper.ReadField(out _canAddSubPages, row["P_AddSubPages"]);
			DBHelper.ReadField(out _entail, row["Entail"]);

			// load dynamic settings
			string xmlSettings;
			DBHelper.ReadField(out xmlSettings, row["DynamicSettings"]);
			// The dictionary is replaced, not merged, so settings added before Load are lost.
			_dynamicSettings = LoadDynamicSettings(xmlSettings);
		}

		/// <summary>Stores this object instance to a datarow.</summary>
		public override void Store(DataRow row) {
			base.Store(row);

			// A new GUID is written on every store, so this column changes even when nothing else
			// did. ID is never written here; the database assigns it.
			row["UniqueStoreID"] = DBHelper.WriteField(Guid.NewGuid());
			row["UserGroupID"] = DBHelper.WriteField(_userGroupID);
			row["PageID"] = DBHelper.WriteField(_pageID);
			row["P_Read"] = DBHelper.WriteField(_canRead);
			row["P_Audience"] = DBHelper.WriteField(_isAudience);
			row["P_EditPage"] = DBHelper.WriteField(_canEditPage);
			row["P_EditPageItem"] = DBHelper.WriteField(_canEditPageItems);
			row["P_Release"] = DBHelper.WriteField(_canRelease);
			row["P_AddSubPages"] = DBHelper.WriteField(_canAddSubPages);
			row["P_Custom1"] = DBHelper.WriteField(_isCustom1);
			row["P_Custom2"] = DBHelper.WriteField(_isCustom2);
			row["P_Custom3"] = DBHelper.WriteField(_isCustom3);
			row["P_Custom4"] = DBHelper.WriteField(_isCustom4);
			row["P_Custom5"] = DBHelper.WriteField(_isCustom5);
			row["Entail"] = DBHelper.WriteField(_entail);

			// store the dynamic settings as XML
			string xmlSettings = WebEntityBase.StoreDynamicSettings(_dynamicSettings);
			row["DynamicSettings"] = DBHelper.WriteField(xmlSettings);
		}

		/// <summary>The Store() function stores to the database.</summary>
		public override void Store() {
			base.Store();

			IAdoNetUpdater updater = this.WebProject.DataQuerier.CreateUpdater();
			using (updater) {
				// For a permission not yet stored _id is 0, so the query selects no existing row
				// and the store becomes an insert.
				updater.Open(new DataCacheInformation("Permission"), string.Format(
					@"SELECT * 
						FROM [Permission] 
						WHERE [ID]={0}", this._id));

				DataRow row = updater.CheckGetOrAddNewRow();
				this.Store(row);

				// Taken before Update, because reading the ID back below makes IsEmpty false and
				// would log every insert as an update.
				bool isNew = this.IsEmpty;
				updater.Update(IdentityControl.UseIdentityStatement);
				// Picks up the identity value the database gave a new row, so a second Store()
				// updates that row instead of inserting again.
				DBHelper.ReadField(out _id, row["ID"]);

				WriteChangeLogEntry((isNew) ? WebChangeLogOperationType.Insert : WebChangeLogOperationType.Update);
			}

			((IActivatableCache)base.WebProject.PermissionManager).ClearCache();

		}

		/// <summary>The Delete() function deletes from the database.</summary>
		public override void Delete() {
			base.Delete();

			// Deletes by the current ID through a parameter; _id is left as it was, so IsEmpty
			// stays false after the row is gone.
			base.WebProject.DataQuerier.ExecuteNonQuery(
				@"DELETE FROM [Permission] 
				WHERE [ID]=@ID",
				base.WebProject.DataQuerier.CreateParameterCollection(
				base.WebProject.DataQuerier.CreateParameter("@ID", this._id)),
				new DataCacheInformation("Permission"));

			WriteChangeLogEntry(WebChangeLogOperationType.Delete);

			((IActivatableCache)base.WebProject.PermissionManager).ClearCache();
		}

		#region fields
		/// <summary>Gets a value indicating if this object instance is empty.</summary>
		public override bool IsEmpty {
			// Any ID of 0 or below counts as not stored, which Store() uses to choose between
			// logging an insert and an update.
			get { return (_id <= 0); }
		}

		/// <summary>Retrieves the unique ID.</summary>
		public int ID {
			get { return (_id); }
		}

		/// <summary>The page object for this permission.</summary>
		public WebPage Page {
			// Looks the page up on every read rather than keeping a reference, so a changed PageID
			// takes effect at once.
			get { return WebProject.PageManager.GetPageByID(_pageID); }
		}

		// Name des Usegroup
		public string UserGroupName {
			get {
				// An ID of 0 or below yields an empty name without a lookup.
				if (_userGroupID <= 0)
					return string.Empty;

				WebUserGroup userGroup = this.UserGroup;
				return userGroup.Name;
			}
		}

		/// <summary>The userGroup object for this permission.</summary>
		public WebUserGroup UserGroup {
			get { return WebProject.UserManager.GetUserGroupByID(this._userGroupID); }
			set {
				// A null or empty group clears the link by setting the ID to 0.
				if (DBObjectBase.IsNullOrEmpty(value)) {
					_userGroupID = 0;
					return;
				}

				_userGroupID = value.ID;
			}
		}

		/// <summary>
		/// Gets or sets the user group id
		/// </summary>
		public int UserGroupID {
			get { return this._userGroupID; }
			set { this._userGroupID = value; }
		}

		/// <summary>
		/// Gets or sets the page id
		/// </summary>
		public int PageID {
			get { return this._pageID; }
			set { this._pageID = value; }
		}

		// Simple Permission for compare
		public UserPagePermission Permissions {
			get {
				// Starts from None and ORs in one bit per set flag; for example, only _canRead and
				// _canEditPage set gives Read | EditPage.
				UserPagePermission userPagePermission = UserPagePermission.None;

				if (_isAudience)
					userPagePermission |= UserPagePermission.Audience;
				if (_canEditPage)
					userPagePermission |= UserPagePermission.EditPage;
				if (_canEditPageItems)
					userPagePermission |= UserPagePermission.EditPageItems;
				if (_canRead)
					userPagePermission |= UserPagePermission.Read;
				if (_canRelease)
					userPagePermission |= UserPagePermission.Release;
				if (_canAddSubPages)
					userPagePermission |= UserPagePermission.AddSubPages;
				if (_isCustom1)
					userPagePermission |= UserPagePermission.Custom1;
				if (_isCustom2)
					userPagePermission |= UserPagePermission.Custom2;
				if (_isCustom3)
					userPagePermission |= UserPagePermission.Custom3;
				if (_isCustom4)
					userPagePermission |= UserPagePermission.Custom4;
				if (_isCustom5)
					userPagePermission |= UserPagePermission.Custom5;

				return userPagePermission;
			}
			set {
				// Every flag is overwritten from its bit, so a bit missing from value clears that
				// right; Entail, the IDs and the dynamic settings are not touched. Setting Read |
				// Release turns the other nine flags off.
				_isAudience = ((value & UserPagePermission.Audience) != 0);
				_canEditPage = ((value & UserPagePermission.EditPage) != 0);
				_canEditPageItems = ((value & UserPagePermission.EditPageItems) != 0);
				_canRead = ((value & UserPagePermission.Read) != 0);
				_canRelease = ((value & UserPagePermission.Release) != 0);
				_canAddSubPages = ((value & UserPagePermission.AddSubPages) != 0);
				_isCustom1 = ((value & UserPagePermission.Custom1) != 0);
				_isCustom2 = ((value & UserPagePermission.Custom2) != 0);
				_isCustom3 = ((value & UserPagePermission.Custom3) != 0);
				_isCustom4 = ((value & UserPagePermission.Custom4) != 0);
				_isCustom5 = ((value & UserPagePermission.Custom5) != 0);
			}
		}

		/// <summary>Must stay public for binding</summary>
		public bool CanRead {
			get { return _canRead; }
			set { _canRead = value; }
		}

		public bool IsAudience {
			get { return _isAudience; }
			set { _isAudience = value; }
		}

		/// <summary>Must stay public for binding</summary>
		public bool CanEditPage {
			get { return _canEditPage; }
			set { _canEditPage = value; }
		}

		/// <summary>Must stay public for binding</summary>
		public bool CanEditPageItems {
			get { return _canEditPageItems; }
			set { _canEditPageItems = value; }
		}

		/// <summary>Must stay public for binding</summary>
		public bool CanRelease {
			get { return _canRelease; }
			set { _canRelease = value; }
		}

		/// <summary>Must stay public for binding</summary>
		public bool CanAddSubPages {
			get { return _canAddSubPages; }
			set { _canAddSubPages = value; }
		}

		/// <summary>Must stay public for binding</summary>
		public bool IsCustom1 {
			get { return _isCustom1; }
			set { _isCustom1 = value; }
		}
		/// <summary>Must stay public for binding</summary>
		public bool IsCustom2 {
			get { return _isCustom2; }
			set { _isCustom2 = value; }
		}
		/// <summary>Must stay public for binding</summary>
		public bool IsCustom3 {
			get { return _isCustom3; }
			set { _isCustom3 = value; }
		}
		/// <summary>Must stay public for binding</summary>
		public bool IsCustom4 {
			get { return _isCustom4; }
			set { _isCustom4 = value; }
		}
		/// <summary>Must stay public for binding</summary>
		public bool IsCustom5 {
			get { return _isCustom5; }
			set { _isCustom5 = value; }
		}

		/// <summary>Is this permission entailed from a parent page?</summary>
		public bool Entail {
			get { return _entail; }
			set { _entail = value; }
		}

		/// <summary>
		/// Gets the dynamic settings
		/// </summary>
		public StringStringDictionary DynamicSettings {
			get { return _dynamicSettings; }
		}
		#endregion

		#region interfaces

		/// <summary>To validate this object instance.</summary>
		public override void Validate() {
			base.Validate();

			// Page and group are both required; the page is checked first, so a permission missing
			// both reports only the page.
			if (_pageID <= 0)
				throw new ValidationException(Properties.Resources.Str_WebPagePermission_NoPageWasSpecified);
			if (_userGroupID <= 0)
				throw new ValidationException(Properties.Resources.Str_WebPagePermission_NoUserGroupWasSpecified);
		}

		/// <summary>To copy properties from another object instance to this one.</summary>
		public override void CopyFrom(DBObjectBase source) {
			base.CopyFrom(source);
			// A source of another type gets only the base class copy. The ID is copied too, so the
			// result refers to the same database row until ResetID is called.
			WebPagePermission sourcePermission = source as WebPagePermission;
			if (sourcePermission != null) {
				this._id = sourcePermission._id;
				this._userGroupID = sourcePermission._userGroupID;
				this._pageID = sourcePermission._pageID;
				this._canRead = sourcePermission._canRead;
				this._isAudience = sourcePermission._isAudience;
				this._canEditPage = sourcePermission._canEditPage;
				this._canEditPageItems = sourcePermission._canEditPageItems;
				this._canRelease = sourcePermission._canRelease;
				this._canAddSubPages = sourcePermission._canAddSubPages;
				this._isCustom1 = sourcePermission._isCustom1;
				this._isCustom2 = sourcePermission._isCustom2;
				this._isCustom3 = sourcePermission._isCustom3;
				this._isCustom4 = sourcePermission._isCustom4;
				this._isCustom5 = sourcePermission._isCustom5;
				this._entail = sourcePermission._entail;
				// Gets a new dictionary object built from the source's, rather than sharing the
				// same instance.
				this._dynamicSettings = new StringStringDictionary(sourcePermission._dynamicSettings);
			}
		}

		public void ResetID() {
			// With the ID at 0, IsEmpty is true and the next Store() inserts a new row instead of
			// updating the old one.
			_id = 0;
		}

		public object Clone() {
			// Starts from the project-only constructor, since CopyFrom supplies the page and group
			// IDs; calling ResetID and then Store() on the clone saves a duplicate permission.
			WebPagePermission clone = new WebPagePermission(this.WebProject);
			clone.CopyFrom(this);
			return clone;
		}

		#endregion

	}
}
