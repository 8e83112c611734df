/*
 * Represents one row of the UserGroup table. Load fills the fields from a DataRow. Store writes
 * them back through an updater, and Delete removes the row; both do nothing when the project is
 * read-only. The group's ID links it to the UserMemberShip and Permission tables, which HasUsers,
 * HasPermissions, Users and the permission methods query again on each access. Ordering and
 * equality go by case-insensitive name, while emptiness goes by ID.
 */
using MoreLinq;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Diagnostics;
using System.Linq;
using NorvoFen.Data;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Base;
using NorvoFen.Data.Abstract;
using Ralvenor.VoyagerLibrary.Data.Caching;
using NorvoFen.RuntimeBase.App;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Tools;
using Ralvenor.VoyagerLibrary.Common.IO;
using System.ComponentModel;
using NorvoFen.RuntimeBusinessLogic.Properties;
using System.Collections;

using NorvoFen.RuntimeBase;
using NorvoFen.CommonInterfaces;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.UserManagement
{
	[DebuggerDisplay("Name = „{_name}“, ID = {_id}")]
	public class WebUserGroup : WebEntityBase, IComparable, IComparable<WebUserGroup>, IEquatable<WebUserGroup>
	{
		public WebUserGroup(WebProject project) : base(project)
		{
		}

		/// <summary>
		/// Zero until the group is first stored. Store passes it by reference to the updater so the
		/// new key can be written back, and CopyFrom copies it, so a copy points at the same row.
		/// </summary>
		private int _id;
		private string _name;
		private UserRole _role;
		private bool _isActive = true;
		/// <summary>
		/// Guid.Empty means the group was not imported. Any other value makes
		/// IsActiveDirectoryGroup true, and the import looks the group up by it.
		/// </summary>
		private Guid _importSourceGuid;
		private Guid _importConfigurationUniqueID;
		private string _description;
		/// <summary>
		/// May stay null or empty. CategoryName then reports the default name, but Store and
		/// ToString use this raw value.
		/// </summary>
		private string _categoryName;

		public override bool IsEmpty
		{
			get
			{
				// An ID of 0 or below means there is no database row yet, as for a new group
				// before its first Store.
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

		public string Name
		{
			get
			{
				return _name;
			}
			set
			{
				_name = value;
			}
		}

		public UserRole Role
		{
			get
			{
				return _role;
			}
			set
			{
				_role = value;
			}
		}

		public bool IsActive
		{
			get
			{
				return _isActive;
			}
			set
			{
				_isActive = value;
			}
		}

		[JsonIgnore]
		public bool HasUsers
		{
			get
			{
				// Counts the users joined to this group through UserMemberShip and reports true
				// for any count above zero. The query runs on every read.
				return WebProject.DataQuerier?.ExecuteValue($@"SELECT COUNT(*)
                FROM [User] 
                WHERE [ID] IN
                (
                    SELECT [UserID]
                    FROM [UserMemberShip]
                    WHERE [UserGroupID]={_id}
                )", new DataCacheInformation("User", "UserMemberShip")).ToInt32() > 0;
			}
		}

		[JsonIgnore]
		public bool HasPermissions
		{
			get
			{
				return WebProject.DataQuerier?.ExecuteValue(@"SELECT COUNT(*)
                            FROM [Permission] 
                            WHERE [UserGroupID]=@UserGroupID", WebProject.DataQuerier.CreateParameterCollection(WebProject.DataQuerier.CreateParameter(@"@UserGroupID", _id)), new DataCacheInformation("Permission")).ToInt32() > 0;
			}
		}

		[JsonIgnore]
		public List<WebUser> Users
		{
			get
			{
				// Builds a new list of freshly loaded WebUser objects on every read, sorted by
				// SamName. If no table comes back, the list is empty, not null.
				var table = WebProject.DataQuerier?.ExecuteTable($@"SELECT *
                        FROM [User] 
                        WHERE [ID] IN
                        (
                            SELECT [UserID]
                            FROM [UserMemberShip]
                            WHERE [UserGroupID]={_id}
                        )
                        ORDER BY [SamName]", new DataCacheInformation("User", "UserMemberShip"));
				List<WebUser> users = new List<WebUser>();
				if(table != null)
				{
					foreach(DataRow row in table.Rows)
					{
						WebUser user = new WebUser(this.WebProject);
						user.Load(row);
						users.Add(user);
					}
				}
				return users;
			}
		}

		public Guid ImportSourceGuid
		{
			get
			{
				return _importSourceGuid;
			}
			set
			{
				_importSourceGuid = value;
			}
		}

		/// <summary>
		/// Write-only. The value is read back only by Store and CopyFrom, and the import sets it to
		/// the configuration that last updated the group.
		/// </summary>
		public Guid ImportConfigurationUniqueID
		{
			set
			{
				_importConfigurationUniqueID = value;
			}
		}

		public bool IsActiveDirectoryGroup
		{
			get
			{
				return _importSourceGuid != Guid.Empty;
			}
		}

		public string CategoryName
		{
			get
			{
				// Null and empty both fall back to the default category.
				if(!string.IsNullOrEmpty(_categoryName))
				{
					return _categoryName;
				}
				return WebUserManager.DefaultCategoryName;
			}
			set
			{
				_categoryName = value;
			}
		}

		public int CompareTo(object obj)
		{
			return CompareTo(obj as WebUserGroup);
		}

		public int CompareTo(WebUserGroup other)
		{
			if(other == null)
			{
				// A non-null group sorts before null, and so before any non-WebUserGroup passed to
				// CompareTo(object).
				return -1;
			}
			// Ordinal, case-insensitive: „Admins“ and „ADMINS“ compare equal even with different
			// IDs.
			return string.Compare(_name, other._name, StringComparison.OrdinalIgnoreCase);
		}

		public bool Equals(WebUserGroup other)
		{
			// Equality follows the name, not the ID; WebUserGroupCollection.Contains matches by ID
			// instead.
			return CompareTo(other) == 0;
		}


		public override void Load(DataRow row)
		{
			base.Load(row);
			Ralvenor.VoyagerLibrary.Data.DBHelper.ReadField(out _id, row["ID"]);
			Ralvenor.VoyagerLibrary.Data.DBHelper.ReadField(out _name, row["Name"]);
			Ralvenor.VoyagerLibrary.Data.DBHelper.ReadField(out _isActive, row["Active"]);
			Ralvenor.VoyagerLibrary.Data.DBHelper.ReadField(out _description, row["Description"]);
			Ralvenor.VoyagerLibrary.Data.DBHelper.ReadField(out _categoryName, row["CategoryName"]);
			{
				// The stored integer is cast directly, so any number becomes a UserRole value even
				// if no named member matches it.
				int role;
				Ralvenor.VoyagerLibrary.Data.DBHelper.ReadField(out role, row["Role"]);
				_role = (UserRole)role;
			}
			// The import columns are optional, so rows from tables without them still load and
			// leave these fields unchanged.
			if(row.Table.Columns.Contains("ImportSourceGuid"))
			{
				Ralvenor.VoyagerLibrary.Data.DBHelper.ReadField(out _importSourceGuid, row["ImportSourceGuid"]);
			}
			if(row.Table.Columns.Contains("ImportConfigurationUniqueID"))
			{
				Ralvenor.VoyagerLibrary.Data.DBHelper.ReadField(out _importConfigurationUniqueID, row["ImportConfigurationUniqueID"]);
			}
		}

		protected override void Store(DataRow row, StoreInformation storeInformation)
		{
			base.Store(row, storeInformation);
			row["Name"] = Ralvenor.VoyagerLibrary.Data.DBHelper.WriteField(_name);
			row["Role"] = Ralvenor.VoyagerLibrary.Data.DBHelper.WriteField((int)_role);
			row["Active"] = Ralvenor.VoyagerLibrary.Data.DBHelper.WriteField(_isActive);
			row["Description"] = Ralvenor.VoyagerLibrary.Data.DBHelper.WriteField(_description);
			row["CategoryName"] = Ralvenor.VoyagerLibrary.Data.DBHelper.WriteField(_categoryName);
			if(row.Table.Columns.Contains("ImportSourceGuid"))
			{
				row["ImportSourceGuid"] = Ralvenor.VoyagerLibrary.Data.DBHelper.WriteField(_importSourceGuid);
			}
			if(row.Table.Columns.Contains("ImportConfigurationUniqueID"))
			{
				row["ImportConfigurationUniqueID"] = Ralvenor.VoyagerLibrary.Data.DBHelper.WriteField(_importConfigurationUniqueID);
			}
		}

		public override void Store(StoreInformation storeInformation)
		{
			if(WebProject.ReadOnlyMode != ReadOnlyMode.ReadOnly)
			{
				base.Store(storeInformation);
				using(IAdoNetUpdater du = WebProject.DataQuerier?.CreateUpdater())
				{
					// Selects the row with the current ID; a new group's ID of 0 selects no stored
					// row.
					du?.Open(new DataCacheInformation("UserGroup"), $@"SELECT * FROM [UserGroup] WHERE [ID]={_id}");
					DataRow row = du?.CheckGetOrAddNewRow();
					Store(row, storeInformation);
					du?.Update(ref _id, "UserGroup");
				}
			}
		}

		public override void Delete(StoreInformation storeInformation)
		{
			if(WebProject.ReadOnlyMode != ReadOnlyMode.ReadOnly)
			{
				// The base delete runs before the UserGroup row itself is removed.
				base.Delete(storeInformation);
				WebProject.DataQuerier?.ExecuteNonQuery(@"DELETE FROM [UserGroup]
                    WHERE [ID]=@ID", WebProject.DataQuerier.CreateParameterCollection(WebProject.DataQuerier.CreateParameter(@"@ID", _id)), new DataCacheInformation("UserGroup"));
			}
		}

		public override bool Validate(bool throwOnInvalid = true)
		{
			if(!base.Validate(throwOnInvalid))
			{
				return false;
			}
			// Null or empty names fail. throwOnInvalid chooses between a ValidationException and a
			// false result.
			if(string.IsNullOrEmpty(_name))
			{
				if(throwOnInvalid)
				{
					throw new ValidationException(Resources.Str_WebUserGroup_YouMustEnterAGroupName, null);
				}
				return false;
			}
			return true;
		}

		public override void CopyFrom(WebObjectBase source, StoreInformation storeInformation)
		{
			base.CopyFrom(source, storeInformation);
			WebUserGroup src = source as WebUserGroup;
			if(src != null)
			{
				this._id = src._id;
				this._name = src._name;
				this._role = src._role;
				this._isActive = src._isActive;
				this._importSourceGuid = src._importSourceGuid;
				this._importConfigurationUniqueID = src._importConfigurationUniqueID;
				this._description = src._description;
				this._categoryName = src._categoryName;
			}
		}

		public void RemoveUser(WebUser user)
		{
			user.RemoveFromGroup(this);
		}

		private IEnumerable<WebPagePermission> GetPermissionsForPage(WebPage page)
		{
			var table = WebProject.DataQuerier?.ExecuteTable(@"SELECT *
                    FROM [Permission] 
                    WHERE [PageID]=@PageID
                    AND [UserGroupID]=@UserGroupID
                    ORDER BY [ID]", WebProject.DataQuerier.CreateParameterCollection(WebProject.DataQuerier.CreateParameter(@"@PageID", page.ID), WebProject.DataQuerier.CreateParameter(@"@UserGroupID", _id)), new DataCacheInformation("Permission"));

			List<WebPagePermission> permissions = new List<WebPagePermission>();
			if(table != null)
			{
				foreach(DataRow row in table.Rows)
				{
					WebPagePermission permission = new WebPagePermission(page);
					permission.Load(row);
					permissions.Add(permission);
				}
			}
			return permissions;
		}

		public IEnumerable<WebPagePermission> GetCumulatedEffectivePermissionsForPage(WebPage page)
		{
			var permissions = new List<WebPagePermission>();
			int scope = 0;
			for(WebPage projectOrFolderOrPage = page; projectOrFolderOrPage != null; projectOrFolderOrPage = projectOrFolderOrPage.ParentPageOrProjectFolder, scope++)
			{
				foreach(WebPagePermission permission in GetPermissionsForPage(projectOrFolderOrPage))
				{
					// Above the page itself, a permission is added only if it is entailed and no
					// collected permission shares its ID or its UserGroupID. Example: the page
					// yields A, and its folder yields an entailed B with a new ID but A's
					// UserGroupID, so B is skipped. If the page had yielded nothing, B would be
					// added and would then block any later permission of that group.
					if(scope == 0 || (permission.Entail && permissions.Find(a=>a.ID == permission.ID || a.UserGroupID == permission.UserGroupID) == null))
					{
						permissions.Add(permission);
					}
				}
			}
			return new List<WebPagePermission>(permissions);
		}

		public override string ToString()
		{
			// Uses the raw category. „Admins“ with category „Staff“ gives „Admins (Staff)“. With
			// no category, „Admins ()“ loses its empty parentheses and the trailing space, giving
			// „Admins“.
			return (_name + @" (" + _categoryName + @")").Replace(@"()", string.Empty).Trim();
		}

		public object Clone(StoreInformation storeInformation)
		{
			// Because CopyFrom also copies the ID, storing the clone writes to this group's row.
			var clone = new WebUserGroup(this.WebProject);
			clone.CopyFrom(this, storeInformation);
			return clone;
		}
	}
}
