/*
 * Holds one user group's access rights on one page as a stored entity: five permission flags, an
 * Entail flag and a string-to-string settings map, keyed by ID in the Permission table. Load fills
 * the fields from a DataRow. Store(StoreInformation) opens the row by ID, writes every column
 * through Store(DataRow, ...) and reads the ID back. Delete removes the row by ID, and both Store
 * and Delete do nothing on a read-only project. Permissions packs and unpacks the flags as one
 * UserPagePermission value, and Clone and CopyFrom duplicate every field, the ID included.
 */
using System;
using System.Diagnostics;
using System.Data;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Base;
using NorvoFen.CommonInterfaces;
using NorvoFen.LegacyRuntimeBase.App;
using NorvoFen.LegacyRuntimeBase.Model;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Base;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Misc;
using NorvoFen.LegacyRuntimeBusinessLogic.Properties;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.UserManagement;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;
using System.Data.Common;
using ICloneableExtended = Ralvenor.EnterpriseLibrary.Common.ICloneableExtended;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages
{
	/// <summary>
	/// An ID of zero or less marks an unsaved permission, and Validate needs both a page ID and a
	/// user group ID above zero before a store.
	/// </summary>
	[DebuggerDisplay("Group = {UserGroup}, permissions = {Permissions}, Page = {Page}")]
	public class WebPagePermission : WebEntityBase, ICloneableExtended, ISimpleNameValueStorage
	{
		/// <summary>
		/// Each flag maps to one P_ column in Load and Store and to one bit of Permissions.
		/// </summary>
		private bool _canAddSubPages;
		private bool _canEditPage;
		private bool _canEditPageItems;
		private bool _canRead;
		private bool _entail;
		private int _id;
		private bool _isAudience;
		private int _pageID;
		private int _userGroupID;
		/// <summary>
		/// Kept in the DynamicSettings column as one string, converted by LoadDynamicSettings and
		/// StoreDynamicSettings.
		/// </summary>
		private StringStringDictionary _dynamicSettings = new StringStringDictionary();

		public WebPagePermission(NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects.WebProject webProject) : base(webProject)
		{
		}

		/// <summary>
		/// Binds the new permission to the page's project and ID, but no user group is set, so
		/// Validate fails until UserGroup is assigned.
		/// </summary>
		public WebPagePermission(WebPage page)
			: base(page.WebProject)
		{
			_pageID = page.ID;
		}

		public override bool IsEmpty
		{
			get
			{
				// Stays true until Load, CopyFrom or a completed Store puts an ID above zero into
				// _id.
				return _id <= 0;
			}
		}

		public int ID
		{
			get
			{
				return _id;
			}
		}

		public WebPage Page
		{
			get
			{
				// Looked up through the page manager from the stored ID on every read, so changing
				// PageID changes which page this returns.
				return WebProject.PageManager.GetPageByID(_pageID, Ralvenor.VoyagerLibrary.Data.Caching.DataCacheUsage.Default);
			}
		}

		public string UserGroupName
		{
			get
			{
				WebUserGroup userGroup = UserGroup;
				// Returns an empty name when no group ID above zero is set.
				if (_userGroupID > 0)
				{
					return userGroup.Name;
				}
				return string.Empty;
			}
		}

		public WebUserGroup UserGroup
		{
			get
			{
				return WebProject.UserManager.GetUserGroupByID(_userGroupID);
			}
			set
			{
				// A null or empty group stores 0, which Validate then rejects.
				_userGroupID = EmptyHelper.IsNullOrEmpty(value) ? 0 : value.ID;
			}
		}

		public int UserGroupID
		{
			get
			{
				return _userGroupID;
			}
		}

		public int PageID
		{
			get
			{
				return _pageID;
			}
			set
			{
				_pageID = value;
			}
		}

		public UserPagePermission Permissions
		{
			get
			{
				// Example: with only _canRead and _canEditPage set, the result is Read | EditPage.
				UserPagePermission permission = UserPagePermission.None;
				if (_isAudience)
				{
					permission |= UserPagePermission.Audience;
				}
				if (_canEditPage)
				{
					permission |= UserPagePermission.EditPage;
				}
				if (_canEditPageItems)
				{
					permission |= UserPagePermission.EditPageItems;
				}
				if (_canRead)
				{
					permission |= UserPagePermission.Read;
				}
				if (_canAddSubPages)
				{
					permission |= UserPagePermission.AddSubPages;
				}
				return permission;
			}
			set
			{
				// Each flag takes its matching bit, so None clears all five and any bit outside
				// these five is dropped.
				_isAudience = (value & UserPagePermission.Audience) != 0;
				_canEditPage = (value & UserPagePermission.EditPage) != 0;
				_canEditPageItems = (value & UserPagePermission.EditPageItems) != 0;
				_canRead = (value & UserPagePermission.Read) != 0;
				_canAddSubPages = (value & UserPagePermission.AddSubPages) != 0;
			}
		}

		public bool CanRead
		{
			get
			{
				return _canRead;
			}
			set
			{
				_canRead = value;
			}
		}

		public bool IsAudience
		{
			get
			{
				return _isAudience;
			}
			set
			{
				_isAudience = value;
			}
		}

		public bool CanEditPage
		{
			get
			{
				return _canEditPage;
			}
			set
			{
				_canEditPage = value;
			}
		}

		public bool CanEditPageItems
		{
			get
			{
				return _canEditPageItems;
			}
			set
			{
				_canEditPageItems = value;
			}
		}

		public bool CanAddSubPages
		{
			get
			{
				return _canAddSubPages;
			}
			set
			{
				_canAddSubPages = value;
			}
		}

		public bool Entail
		{
			get
			{
				return _entail;
			}
			set
			{
				_entail = value;
			}
		}

		public StringStringDictionary DynamicSettings
		{
			get
			{
				return _dynamicSettings;
			}
		}

		public override void Load(System.Data.DataRow row)
		{
			base.Load(row);
			// Column names must match the Permission table, and Store(DataRow, ...) writes the
			// same names back except ID, which it never writes.
			DBHelper.ReadField(out _id, row["ID"]);
			DBHelper.ReadField(out _userGroupID, row["UserGroupID"]);
			DBHelper.ReadField(out _pageID, row["PageID"]);
			DBHelper.ReadField(out _canRead, row["P_Read"]);
			DBHelper.ReadField(out _isAudience, row["P_Audience"]);
			DBHelper.ReadField(out _canEditPage, row["P_EditPage"]);
			DBHelper.ReadField(out _canEditPageItems, row["P_EditPageItem"]);
			DBHelper.ReadField(out _canAddSubPages, row["P_AddSubPages"]);
			DBHelper.ReadField(out _entail, row["Entail"]);
			string settingsString;
			DBHelper.ReadField(out settingsString, row["DynamicSettings"]);
			// Replaces the whole settings map with the parsed column value.
			_dynamicSettings = LoadDynamicSettings(settingsString);
		}

		protected override void Store(System.Data.DataRow row, StoreInformation storeInformation)
		{
			base.Store(row, storeInformation);
			// Every store writes a newly generated GUID into UniqueStoreID.
			row["UniqueStoreID"] = DBHelper.WriteField(Guid.NewGuid());
			row["UserGroupID"] = DBHelper.WriteField(_userGroupID);
			row["PageID"] = DBHelper.WriteField(_pageID);
			row["P_Read"] = DBHelper.WriteField(_canRead);
			row["P_Audience"] = DBHelper.WriteField(_isAudience);
			row["P_EditPage"] = DBHelper.WriteField(_canEditPage);
			row["P_EditPageItem"] = DBHelper.WriteField(_canEditPageItems);
			row["P_AddSubPages"] = DBHelper.WriteField(_canAddSubPages);
			row["Entail"] = DBHelper.WriteField(_entail);
			row["DynamicSettings"] = DBHelper.WriteField(StoreDynamicSettings(_dynamicSettings));
		}

		public override void Store(StoreInformation storeInformation)
		{
			// On a read-only project the call returns without writing anything, and _id keeps its
			// value.
			if (!WebProject.IsReadOnly)
			{
				base.Store(storeInformation);
				using (IAdoNetUpdater updater = WebProject.DataQuerier.CreateUpdater())
				{
					// Selects the row with the current ID, which is 0 for an unsaved permission.
					updater.Open(new Ralvenor.VoyagerLibrary.Data.Caching.DataCacheInformation("Permission"), string.Format(@"SELECT * 
							FROM [Permission] 
							WHERE [ID]={0}", _id));
					DataRow row = updater.CheckGetOrAddNewRow();
					Store(row, storeInformation);
					updater.Update(Ralvenor.VoyagerLibrary.Data.Common.IdentityControl.RetrieveIdentity);
					// Reads ID back after the update so the key of the written row ends up in _id
					// and IsEmpty turns false.
					DBHelper.ReadField(out _id, row["ID"]);
				}
			}
		}

		public override void Delete(StoreInformation storeInformation)
		{
			if (!WebProject.IsReadOnly)
			{
				base.Delete(storeInformation);
				// Removes the row by ID, bound as a parameter, and leaves the object's fields, _id
				// included, unchanged.
				WebProject.DataQuerier.ExecuteNonQuery(
					"DELETE FROM [Permission] WHERE [ID]=@ID",
					WebProject.DataQuerier.CreateParameterCollection(
						WebProject.DataQuerier.CreateParameter("@ID", _id)
						),
						new Ralvenor.VoyagerLibrary.Data.Caching.DataCacheInformation("Permission")
					);
			}
		}

		public override void Validate()
		{
			base.Validate();
			// The page check runs first, so when both IDs are missing the page message is the one
			// thrown.
			if (_pageID <= 0)
			{
				throw new ValidationException(Resources.Str_WebPagePermission_NoPageWasSpecified);
			}
			if (_userGroupID <= 0)
			{
				throw new ValidationException(Resources.Str_WebPagePermission_NoUserGroupWasSpecified);
			}
		}

		public override void CopyFrom(WebObjectBase source, StoreInformation storeInformation)
		{
			base.CopyFrom(source, storeInformation);
			// A source of another type gets only the base copy, and these fields keep their
			// values.
			var webPagePermission = source as WebPagePermission;
			if (webPagePermission != null)
			{
				// The ID is copied too, so a copy writes to the same row on Store unless ResetID
				// is called first.
				_id = webPagePermission._id;
				_userGroupID = webPagePermission._userGroupID;
				_pageID = webPagePermission._pageID;
				_canRead = webPagePermission._canRead;
				_isAudience = webPagePermission._isAudience;
				_canEditPage = webPagePermission._canEditPage;
				_canEditPageItems = webPagePermission._canEditPageItems;
				_canAddSubPages = webPagePermission._canAddSubPages;
				_entail = webPagePermission._entail;
				// Builds a new dictionary from the source's map instead of sharing the same
				// instance.
				_dynamicSettings = new StringStringDictionary(webPagePermission._dynamicSettings);
			}
		}

		public void ResetID()
		{
			// Makes IsEmpty true again, so a following Store selects by ID 0 instead of the former
			// row.
			_id = 0;
		}

		public object Clone(StoreInformation storeInformation)
		{
			// Built on the same project and filled by CopyFrom, so the clone carries this
			// permission's ID.
			WebPagePermission result = new WebPagePermission(WebProject);
			result.CopyFrom(this, storeInformation);
			return result;
		}
	}
}
