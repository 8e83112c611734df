namespace NorvoFen.RuntimeBusinessLogic.Webbing.Pages
{
#region Using directives

using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.RuntimeBase.App;
using NorvoFen.RuntimeBase.Model;
using NorvoFen.RuntimeBusinessLogic.Properties;
using NorvoFen.CommonInterfaces;
using Ralvenor.VoyagerLibrary.Data.Caching;
using Ralvenor.VoyagerLibrary.Data.Common;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Webbing.UserManagement;
using NorvoFen.Data;
using Ralvenor.VoyagerLibrary.Data;

#endregion

/// <summary>
/// One row of the Permission table, granting a single user group rights on a single page.
/// </summary>
[DebuggerDisplay("Group = {UserGroup}, permissions = {Permissions}, Page = {Page}")]
public class WebPagePermission : WebEntityBase
{
	#region Fields

	private bool _canAddSubPages;

	private bool _canEditPage;

	private bool _canEditPageItems;

	private bool _canRead;

	/// <summary>
	/// Persisted as the Entail column and copied with the rest, but read by nothing shown here.
	/// </summary>
	private bool _entail;

	private int _id;
	private bool _isAudience;
	private int _pageID;
	private int _userGroupID;

	/// <summary>
	/// A storage for the contents in the key/value dictionary <see cref="DynamicSettings" />.
	/// </summary>
	private StringStringDictionary _dynamicSettings = new StringStringDictionary();

	#endregion

	#region Constructors and destructors

	/// <summary>
	/// Initializes a new instance of the WebPagePermission class.
	/// </summary>
	public WebPagePermission(WebProject project)
		: base(project)
	{
	}

	/// <summary>
	/// Initializes a new instance of the WebPagePermission class.
	/// </summary>
	public WebPagePermission(WebPage page)
		: this(page.WebProject)
	{
		this._pageID = page.ID;
	}

	#endregion

	/// <summary>
	/// A permission counts as empty until the data store has assigned it a positive ID.
	/// </summary>
	public override bool IsEmpty => this._id <= 0;

	/// <summary>
	/// Gets the ID.
	/// </summary>
	public int ID => this._id;

	/// <summary>
	/// Gets a value.
	/// </summary>
	public WebPage Page => this.WebProject.PageManager.GetPageByID(this._pageID);

	/// <summary>
	/// Reads the group before checking the ID, so the group lookup runs even when no group is set.
	/// </summary>
	public string UserGroupName {
        get {
			WebUserGroup webUserGroup = this.UserGroup;
			// An ID of zero or below means no group is assigned, and the name then reads as an
			// empty string.
			if (this._userGroupID > 0) {
				return webUserGroup.Name;
			}
			return string.Empty;
        }
    }

	/// <summary>
	/// Gets a value.
	/// </summary>
	public WebUserGroup UserGroup {
        get {
			return this.WebProject.UserManager.GetUserGroupByID(this._userGroupID);
        }
        set {
			// Assigning a null or empty group clears the ID to zero rather than keeping the
			// previous group.
			if (value.IsNullOrEmpty())
			{
				this._userGroupID = 0;
			}
			else
            {
				this._userGroupID = value.ID;
			}
        }
    }

	public int UserGroupID {
        get {
			return this._userGroupID;
		}
        set {
			this._userGroupID = value;
		}
	}

	public int PageID
	{
		get
		{
			return this._pageID;
		}

		set
		{
			this._pageID = value;
		}
	}

	/// <summary>
	/// Gets or sets a value.
	/// </summary>
	public UserPagePermission Permissions {
		get {
			// The flags value is built from the five separate booleans, so the booleans are the
			// single source of truth.
			UserPagePermission retVal = UserPagePermission.None;

			if (this._isAudience) {
				retVal |= UserPagePermission.Audience;
			}
			if (this._canEditPage) {
				retVal |= UserPagePermission.EditPage;
			}
			if (this._canEditPageItems) {
				retVal |= UserPagePermission.EditArticles;
			}
			if (this._canRead) {
				retVal |= UserPagePermission.Read;
			}
			if (this._canAddSubPages) {
				retVal |= UserPagePermission.AddSubPages;
			}

			return retVal;
		}
		set {
			// Setting the flags overwrites all five booleans, so any flag left out of the value is
			// cleared.
			this._isAudience = value.HasFlag(UserPagePermission.Audience);
			this._canEditPage = value.HasFlag(UserPagePermission.EditPage);
			this._canEditPageItems = value.HasFlag(UserPagePermission.EditArticles);
			this._canRead = value.HasFlag(UserPagePermission.Read);
			this._canAddSubPages = value.HasFlag(UserPagePermission.AddSubPages);
		}
	}

	/// <summary>
	/// Gets or sets a value.
	/// </summary>
	public bool CanRead {
		get {
			return this._canRead;
		}
        set {
			this._canRead = value;
        }
    }

	/// <summary>
	/// Gets or sets a value.
	/// </summary>
	public bool IsAudience {
		get {
			return this._isAudience;
		}
        set {
			this._isAudience = value;
        }
    }

	/// <summary>
	/// Gets or sets a value.
	/// </summary>
	public bool CanEditPage {
		get {
			return this._canEditPage;
		}
        set {
			this._canEditPage = value;
        }
    }

	/// <summary>
	/// Gets or sets a value.
	/// </summary>
	public bool CanEditPageItems {
		get {
			return this._canEditPageItems;
		}
        set {
			this._canEditPageItems = value;
        }
    }

	/// <summary>
	/// Gets or sets a value.
	/// </summary>
	public bool CanAddSubPages {
		get {
			return this._canAddSubPages;
		}
        set {
			this._canAddSubPages = value;
        }
    }

	public bool Entail {
        get {
			return this._entail;
		}
        set {
			this._entail = value;
		}
	}

	/// <summary>
	/// Gets a collection of all dynamic settings. The keys of this collection can be anything string.
	/// It is a flexible way to save settings, which might not have specific and special properties like the type <see cref="WebProject" />.
	/// </summary>
	/// <value>A collection of key/value string pair.</value>
	public StringStringDictionary DynamicSettings => this._dynamicSettings;

	#region Methods

	/// <summary>
	/// Fills every field from a Permission row; the column names must match those written by
	/// Store(row).
	/// </summary>
	public override void Load(System.Data.DataRow row)
	{
		base.Load(row);

		DBHelper.ReadField(out this._id, row["ID"]);
		DBHelper.ReadField(out this._userGroupID, row["UserGroupID"]);
		DBHelper.ReadField(out this._pageID, row["PageID"]);
		DBHelper.ReadField(out this._canRead, row["P_Read"]);
		DBHelper.ReadField(out this._isAudience, row["P_Audience"]);
		DBHelper.ReadField(out this._canEditPage, row["P_EditPage"]);
		DBHelper.ReadField(out this._canEditPageItems, row["P_EditPageItem"]);
		DBHelper.ReadField(out this._canAddSubPages, row["P_AddSubPages"]);
		DBHelper.ReadField(out this._entail, row["Entail"]);
		DBHelper.ReadField(out string dynamicSettingsString, row["DynamicSettings"]);
		// The settings dictionary is replaced rather than merged, so entries set before loading
		// are lost.
		this._dynamicSettings = LoadDynamicSettings(dynamicSettingsString, null);
	}

	/// <summary>
	/// Writes the fields into a row; the ID column is never written, because the data store assigns
	/// it.
	/// </summary>
	protected override void Store(System.Data.DataRow row, StoreInformation storeInformation)
	{
		base.Store(row, storeInformation);

		// A fresh unique store ID is generated on every save, so it changes each time the row is
		// written.
		row["UniqueStoreID"] = DBHelper.WriteField(Guid.NewGuid());
		row["UserGroupID"] = DBHelper.WriteField(this._userGroupID);
		row["PageID"] = DBHelper.WriteField(this._pageID);
		row["P_Read"] = DBHelper.WriteField(this._canRead);
		row["P_Audience"] = DBHelper.WriteField(this._isAudience);
		row["P_EditPage"] = DBHelper.WriteField(this._canEditPage);
		row["P_EditPageItem"] = DBHelper.WriteField(this._canEditPageItems);
		row["P_AddSubPages"] = DBHelper.WriteField(this._canAddSubPages);
		row["Entail"] = DBHelper.WriteField(this._entail);
		row["DynamicSettings"] = DBHelper.WriteField(StoreDynamicSettings(this._dynamicSettings));
	}

	/// <summary>
	/// Stores this instance to its data source.
	/// </summary>
	/// <exception cref="DataException">Provides information on errors that occurred during data access.</exception>
	/// <exception cref="ArgumentException">Provides information on an invalid argument passed to a method.</exception>
	/// <exception cref="InvalidOperationException">Provides information on an invalid call to a method.</exception>
	/// <exception cref="NoNullAllowedException">The exception that is thrown when a method is invoked and the method has been defined to not allow null as any of the argument values.</exception>
	/// <exception cref="IOException">The exception is thrown when an I/O error occurs.</exception>
	[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
	public override void Store(StoreInformation storeInformation)
	{
		// Any read-only mode other than the default makes saving a silent no-op.
		if (this.WebProject.ReadOnlyMode != default) {
			return;
		}

		base.Store(storeInformation);

		// We do not use the generic Producer method "AddRow" here. The performance is too bad.
		using (var updater = this.WebProject.DataQuerier?.CreateUpdater()) {
			// Selects the row by ID. A new permission has ID zero, which matches no row, so a new
			// row gets added.
			updater?.Open(
				new DataCacheInformation("Permission"),
				$"SELECT * FROM [Permission] WHERE [ID]={this._id}");
			// When the project has no data querier, the row is null, and writing into it relies on
			// Store(row) accepting that.
			var row = updater?.CheckGetOrAddNewRow();
			this.Store(row, storeInformation);
			updater?.Update(ref this._id, "Permission");
		}
	}

	/// <summary>
	/// Deletes this data object from the storage container (normally a table in a DBMS).
	/// </summary>
	/// <exception cref="DataException">Provides information on errors that occurred during data access.</exception>
	/// <exception cref="ArgumentException">Provides information on an invalid argument passed to a method.</exception>
	/// <exception cref="InvalidOperationException">Provides information on an invalid call to a method.</exception>
	/// <exception cref="NoNullAllowedException">The exception that is thrown when a method is invoked and the method has been defined to not allow null as any of the argument values.</exception>
	/// <exception cref="IOException">The exception is thrown when an I/O error occurs.</exception>
	[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
	public override void Delete(StoreInformation storeInformation)
	{
		// As with saving, deleting does nothing in read-only mode.
		if (this.WebProject.ReadOnlyMode != default) {
			return;
		}

		base.Delete(storeInformation);
		this.WebProject.DataQuerier?.ExecuteNonQuery(
			"DELETE FROM [Permission] WHERE [ID]=@ID", 
			this.WebProject.DataQuerier.CreateParameterCollection(
				this.WebProject.DataQuerier.CreateParameter("@ID", this._id)), 
			new DataCacheInformation("Permission"));
	}

	/// <summary>
	/// A permission is valid only with both a positive page ID and a positive user group ID,
	/// checked in that order.
	/// </summary>
	public override bool Validate(bool throwOnInvalid = true)
	{
		if (!base.Validate(throwOnInvalid)) {
			return false;
		}

		if (this._pageID <= 0) {
			if (throwOnInvalid) {
				throw new ValidationException(Resources.Str_WebPagePermission_NoPageWasSpecified);
			}
			return false;
		}

		if (this._userGroupID <= 0) {
			if (throwOnInvalid) {
				throw new ValidationException(Resources.Str_WebPagePermission_NoUserGroupWasSpecified);
			}
			return false;
		}

		return true;
	}

	/// <summary>
	/// Copies the state of another instance of the <see cref="WebEntityBase"/> class to this instance.
	/// </summary>
	/// <param name="source">
	/// The source <see cref="WebEntityBase"/> instance from which the state shall be taken.
	/// </param>
	public override void CopyFrom(WebObjectBase source, StoreInformation storeInformation)
	{
		base.CopyFrom(source, storeInformation);

		if (source is WebPagePermission wpp) {
			// The ID is copied too, so a copy saved unchanged would address the same row as its
			// source; see ResetID.
			this._id = wpp._id;

			this._userGroupID = wpp._userGroupID;
			this._pageID = wpp._pageID;
			this._canRead = wpp._canRead;
			this._isAudience = wpp._isAudience;
			this._canEditPage = wpp._canEditPage;
			this._canEditPageItems = wpp._canEditPageItems;
			this._canAddSubPages = wpp._canAddSubPages;
			this._entail = wpp._entail;

			// The settings are copied into a new dictionary so the copy and the source do not
			// share one instance.
			this._dynamicSettings = new StringStringDictionary(wpp._dynamicSettings);
		}
	}

	/// <summary>
	/// Setting the ID to zero makes the next save insert a new row instead of updating the existing
	/// one.
	/// </summary>
	public void ResetID()
	{
		this._id = 0;
	}

	/// <summary>
	/// Clones this instance.
	/// </summary>
	/// <returns>A cloned instance.</returns>
	public object Clone(StoreInformation storeInformation)
	{
		// The clone keeps the source ID; call ResetID on it before saving it as a separate
		// permission.
		WebPagePermission copy = new WebPagePermission(this.WebProject);
		copy.CopyFrom(this, storeInformation);
		return copy;
	}

	#endregion
}
}
