using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Diagnostics;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Base;
using Ralvenor.VoyagerLibrary.Data.Caching;
using NorvoFen.LegacyRuntimeBase.App;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Base;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Misc;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;
using ICloneableExtended = Ralvenor.EnterpriseLibrary.Common.ICloneableExtended;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.UserManagement
{
	/// <summary>
	/// Manages user groups.
	/// </summary>
	[DebuggerDisplay("Name = '{_name}', ID = {_id}")]
	public class WebUserGroup : WebEntityBase, IComparable, IComparable<WebUserGroup>, IEquatable<WebUserGroup>, ICloneableExtended
	{
		readonly IRuntimeBusinessLogicHost _host;
		string _categoryName;
		string _description;
		int _id;
		Guid _importConfigurationUniqueID;
		Guid _importSourceGuid;
		bool _isActive = true;
		string _name;
		UserRole _role;

		/// <summary>
		/// Initializes a new instance of the <see cref="WebUserGroup"/> class.
		/// </summary>
		/// <param name="host">The host.</param>
		/// <param name="webProject">The web project.</param>
		public WebUserGroup(IRuntimeBusinessLogicHost host, WebProject webProject) : base(webProject)
		{
			_host = host;
		}

		/// <summary>
		/// Gets a value indicating whether this instance is empty.
		/// </summary>
		/// <value>
		/// 	<c>true</c> if this instance is empty; otherwise, <c>false</c>.
		/// </value>
		public override bool IsEmpty
		{
			// Zero or negative IDs mark a group not yet stored; Store assigns the real ID.
			get { return _id <= 0; }
		}

		/// <summary>
		/// Gets the ID.
		/// </summary>
		/// <value>The ID.</value>
		public int ID
		{
			get { return _id; }
		}

		/// <summary>
		/// Gets or sets the name.
		/// </summary>
		/// <value>The name.</value>
		public string Name
		{
			get { return _name; }
			set { _name = value; }
		}

		/// <summary>
		/// Gets or sets the role.
		/// </summary>
		/// <value>The role.</value>
		public UserRole Role
		{
			get { return _role; }
			set { _role = value; }
		}

		/// <summary>
		/// Gets or sets the is active.
		/// </summary>
		/// <value>Is active.</value>
		public bool IsActive
		{
			get { return _isActive; }
			set { _isActive = value; }
		}

		/// <summary>
		/// Gets a value indicating whether this instance has users.
		/// </summary>
		/// <value>
		/// 	<c>true</c> if this instance has users; otherwise, <c>false</c>.
		/// </value>
		public bool HasUsers
		{
			get
			{
				return
					ConvertHelper.ToInt32(WebProject.DataQuerier.ExecuteValue(
						                      	string.Format(@"SELECT COUNT(*)
								FROM [User] 
								WHERE [ID] IN
								(
									SELECT [UserID]
									FROM [UserMemberShip]
									WHERE [UserGroupID]={0}
								)", _id), new DataCacheInformation(new[] { "User", "UserMemberShip" }))) > 0;
			}
		}

		/// <summary>
		/// Gets a value indicating whether this instance has permissions.
		/// </summary>
		/// <value>
		/// 	<c>true</c> if this instance has permissions; otherwise, <c>false</c>.
		/// </value>
		public bool HasPermissions
		{
			get
			{
				return
					ConvertHelper.ToInt32(WebProject.DataQuerier.ExecuteValue(
						                      	@"SELECT COUNT(*)
								FROM [Permission] 
								WHERE [UserGroupID]=@UserGroupID", WebProject.DataQuerier.CreateParameterCollection(
							                      	WebProject.DataQuerier.CreateParameter("@UserGroupID", _id)),
						                      	new DataCacheInformation(new[] { "Permission" }))) > 0;
			}
		}

		/// <summary>
		/// Gets the users.
		/// </summary>
		/// <value>The users.</value>
		public WebUserCollection Users
		{
			get
			{
				// Members are returned sorted by SamName. Each row creates a new WebUser; a null
				// table gives an empty collection, never null.
				DataTable dt = WebProject.DataQuerier.ExecuteTable(string.Format(@"SELECT *
						FROM [User] 
						WHERE [ID] IN
						(
							SELECT [UserID]
							FROM [UserMemberShip]
							WHERE [UserGroupID]={0}
						)
						ORDER BY [SamName]", _id), new DataCacheInformation(new[] { "User", "UserMemberShip" }));

				var retval = new WebUserCollection();

				if (dt != null)
				{
					WebUser user;

					foreach (DataRow dr in dt.Rows)
					{
						user = new WebUser(_host, WebProject);
						user.Load(dr);
						retval.Add(user);
					}
				}

				return retval;
			}
		}

		/// <summary>
		/// Gets or sets the import source GUID.
		/// </summary>
		/// <value>The import source GUID.</value>
		public Guid ImportSourceGuid
		{
			get { return _importSourceGuid; }
			set { _importSourceGuid = value; }
		}

		/// <summary>
		/// Sets the import configuration unique ID.
		/// </summary>
		/// <value>The import configuration unique ID.</value>
		public Guid ImportConfigurationUniqueID
		{
			set { _importConfigurationUniqueID = value; }
		}

		/// <summary>
		/// Gets a value indicating whether this instance is active directory group.
		/// </summary>
		/// <value>
		/// 	<c>true</c> if this instance is active directory group; otherwise, <c>false</c>.
		/// </value>
		public bool IsActiveDirectoryGroup
		{
			// A group counts as imported from Active Directory whenever its import source GUID is
			// not Guid.Empty.
			get { return _importSourceGuid != Guid.Empty; }
		}

		/// <summary>
		/// Gets or sets the description.
		/// </summary>
		/// <value>The description.</value>
		public string Description
		{
			get { return _description; }
			set { _description = value; }
		}

		/// <summary>
		/// Gets or sets the name of the category.
		/// </summary>
		/// <value>The name of the category.</value>
		public string CategoryName
		{
			get
			{
				// An empty or null stored category reads back as the default category name. Store
				// writes the raw field, so the default is never persisted.
				if (string.IsNullOrEmpty(_categoryName))
					return WebUserManager.DefaultCategoryName;

				return _categoryName;
			}
			set { _categoryName = value; }
		}

		#region IComparable Members

		/// <summary>
		/// Compares this instance with a specified <see cref="T:System.Object"></see> and indicates whether this instance precedes, follows, or appears in the same position in the sort order as the specified <see cref="T:System.Object"></see>.
		/// </summary>
		/// <param name="obj">An <see cref="T:System.Object"></see> to compare with this instance.</param>
		/// <returns>
		/// A signed number indicating the relative values of this instance and <paramref name="obj"></paramref>.Value Description Less than zero This instance is less than <paramref name="obj"></paramref>. Zero This instance is equal to <paramref name="obj"></paramref>. Greater than zero This instance is greater than <paramref name="obj"></paramref>.
		/// </returns>
		public int CompareTo(object obj)
		{
			// A non-group argument becomes null through the as cast and so also returns -1.
			return CompareTo(obj as WebUserGroup);
		}

		#endregion

		/// <summary>
		/// Compares the current object with another object of the same type.
		/// </summary>
		/// <param name="other">An object to compare with this object.</param>
		/// <returns>
		/// A 32-bit signed integer that indicates the relative order of the objects being compared. The return value has the following meanings:
		/// Value Meaning Less than zero This object is less than the <paramref name="other"/> parameter.Zero This object is equal to <paramref name="other"/>. Greater than zero This object is greater than <paramref name="other"/>.
		/// </returns>
		public int CompareTo(WebUserGroup other)
		{
			if (other == null)
				return -1;

			// Ordering and equality use only the name, ignoring case, never the ID. Two groups
			// with different IDs but names that differ only in case compare as equal. A null other
			// sorts this instance first (-1).
			int retval = (string.Compare(_name, other._name, StringComparison.OrdinalIgnoreCase));

			return retval;
		}

		/// <summary>
		/// Indicates whether the current object is equal to another object of the same type.
		/// </summary>
		/// <param name="other">An object to compare with this object.</param>
		/// <returns>
		/// true if the current object is equal to the <paramref name="other"/> parameter; otherwise, false.
		/// </returns>
		public bool Equals(WebUserGroup other)
		{
			return (CompareTo(other) == 0);
		}

		/// <summary>
		/// Loads from specified DataRow.
		/// </summary>
		/// <param name="row">The row.</param>
		public override void Load(DataRow row)
		{
			base.Load(row);

			DBHelper.ReadField(out _id, row["ID"]);
			DBHelper.ReadField(out _name, row["Name"]);
			DBHelper.ReadField(out _isActive, row["Active"]);
			DBHelper.ReadField(out _description, row["Description"]);
			DBHelper.ReadField(out _categoryName, row["CategoryName"]);

			int tmpRole;
			DBHelper.ReadField(out tmpRole, row["Role"]);

			_role = (UserRole)tmpRole;

			// These columns are read only when the source table has them, so rows from tables
			// without import columns still load. The import GUIDs then keep their earlier values,
			// Guid.Empty on a new instance.
			if(row.Table.Columns.Contains("ImportSourceGuid"))
				DBHelper.ReadField(out _importSourceGuid, row["ImportSourceGuid"]);
			if(row.Table.Columns.Contains("ImportConfigurationUniqueID"))
				DBHelper.ReadField(out _importConfigurationUniqueID, row["ImportConfigurationUniqueID"]);
		}

		/// <summary>
		/// Stores data into a DataRow.
		/// </summary>
		/// <param name="row">DataRow to store to.</param>
		/// <param name="storeInformation">The store information.</param>
		protected override void Store(DataRow row, StoreInformation storeInformation)
		{
			base.Store(row, storeInformation);

			row["Name"] = DBHelper.WriteField(_name);
			row["Role"] = DBHelper.WriteField((int)_role);
			row["Active"] = DBHelper.WriteField(_isActive);
			row["Description"] = DBHelper.WriteField(_description);
			row["CategoryName"] = DBHelper.WriteField(_categoryName);
			
			// Mirrors Load: the import columns are written only when the target table contains
			// them.
			if(row.Table.Columns.Contains("ImportSourceGuid"))
				row["ImportSourceGuid"] = DBHelper.WriteField(_importSourceGuid);
			if(row.Table.Columns.Contains("ImportConfigurationUniqueID"))
				row["ImportConfigurationUniqueID"] = DBHelper.WriteField(_importConfigurationUniqueID);
		}

		/// <summary>
		/// Stores this object to the project store.
		/// </summary>
		/// <param name="storeInformation">Information about the store operation.</param>
		public override void Store(StoreInformation storeInformation)
		{
			// A read-only project silently skips storing; nothing is written and _id is unchanged.
			if (WebProject.IsReadOnly)
				return;

			// First, store the base text ...
			base.Store(storeInformation);

			// ... then store the specialized text ...
			using (IAdoNetUpdater up = WebProject.DataQuerier.CreateUpdater())
			{
				// For a new group _id is 0, so the SELECT matches no row and CheckGetOrAddNewRow
				// adds one.
				up.Open(new DataCacheInformation(new[] { "UserGroup" }), string.Format(
					@"SELECT * 
						FROM [UserGroup] 
						WHERE [ID]={0}", _id));

				DataRow dr = up.CheckGetOrAddNewRow();

				Store(dr, storeInformation);

				// Update takes _id by ref so a newly inserted group receives its database ID,
				// after which IsEmpty becomes false.
				up.Update(ref _id, "UserGroup");
			}
		}

		/// <summary>
		/// Deletes this instance from the project store.
		/// </summary>
		public override void Delete(StoreInformation storeInformation)
		{
			// A read-only project silently skips the delete. The base delete runs before the
			// [UserGroup] row is removed.
			if (WebProject.IsReadOnly)
				return;

			base.Delete(storeInformation);

			// Remove user group itself.
			WebProject.DataQuerier.ExecuteNonQuery(
				@"DELETE FROM [UserGroup] 
					WHERE [ID]=@ID", WebProject.DataQuerier.CreateParameterCollection(
					WebProject.DataQuerier.CreateParameter("@ID", _id)),
				new DataCacheInformation(new[] { "UserGroup" }));
		}

		/// <summary>
		/// Indicates whether object properties are valid.
		/// </summary>
		public override void Validate()
		{
			base.Validate();

			if (string.IsNullOrEmpty(_name))
				throw new ValidationException(Properties.Resources.Str_WebUserGroup_YouMustEnterAGroupName);
		}

		/// <summary>
		/// Copies from specified source.
		/// </summary>
		/// <param name="source">The source.</param>
		/// <param name="storeInformation">The store information.</param>
		public override void CopyFrom(WebObjectBase source, StoreInformation storeInformation)
		{
			base.CopyFrom(source, storeInformation);

			var sSource = source as WebUserGroup;

			if (sSource != null)
			{
				// The ID is copied as well, so a clone stores over the same database row as its
				// source.
				_id = sSource._id;
				_name = sSource._name;
				_role = sSource._role;
				_isActive = sSource._isActive;
				_importSourceGuid = sSource._importSourceGuid;
				_importConfigurationUniqueID = sSource._importConfigurationUniqueID;
				_description = sSource._description;
				_categoryName = sSource._categoryName;
			}
		}

		/// <summary>
		/// Removes the user.
		/// </summary>
		/// <param name="user">The user.</param>
		public void RemoveUser(WebUser user)
		{
			// Membership is changed from the user's side; this group object keeps no member list
			// of its own.
			user.RemoveFromGroup(this);
		}

		IEnumerable<WebPagePermission> GetPermissionsForPage(WebPage page)
		{
			// string.Format is called with no arguments, so the text is passed through unchanged.
			// The @PageID and @UserGroupID placeholders are bound by the parameter collection.
			// Rows come back ordered by [ID], which fixes the order candidates are collected in.
			var dt = WebProject.DataQuerier.ExecuteTable(
				string.Format(@"SELECT *
					FROM [Permission] 
					WHERE [PageID]=@PageID
					AND [UserGroupID]=@UserGroupID
					ORDER BY [ID]"), WebProject.DataQuerier.CreateParameterCollection(
					WebProject.DataQuerier.CreateParameter("@PageID", page.ID),
					WebProject.DataQuerier.CreateParameter("@UserGroupID", _id)),
				new DataCacheInformation(new[] { "Permission" }));

			var retval = new WebPagePermissionCollection();

			if (dt != null)
			{
				WebPagePermission pp;

				foreach (DataRow dr in dt.Rows)
				{
					pp = new WebPagePermission(page);
					pp.Load(dr);
					retval.Add(pp);
				}
			}

			return retval;
		}

		/// <summary>
		/// Gets the cumulated effective permissions for page.
		/// </summary>
		/// <param name="page">The page.</param>
		/// <returns></returns>
		public IEnumerable<WebPagePermission> GetCumulatedEffectivePermissionsForPage(WebPage page)
		{
			List<WebPagePermission> candidates = new List<WebPagePermission>();
			WebPage curPage = page;

			// Doppelte ausschließen, vererbte nur, wenn ID noch nicht in Liste ist
			int i = 0;
			// Walks from the page up through its ancestors until ParentPageOrProjectFolder is
			// null. The pass counter i is 0 only for the page itself, so every permission set
			// directly on that page is kept, including duplicates. Permissions from ancestors are
			// added only if Entail is set. No collected permission may have the same ID or the
			// same UserGroupID. Every row here already has this group's UserGroupID, so once any
			// permission is collected, no inherited one is ever added.
			while (curPage != null)
			{
				var ps = GetPermissionsForPage(curPage);

				if (ps != null)
				{
					foreach (WebPagePermission current in ps)
					{
						WebPagePermission curPermission = current;
						// curPermission is a copy of the loop variable that the lambda captures.
						// The test checks (a.ID equal OR a.UserGroupID equal), not both. Changing
						// it to AND would let inherited rows through.
						if ((i == 0) || ((current.Entail) && (!candidates.Exists(a => (a.ID == curPermission.ID) || (a.UserGroupID == curPermission.UserGroupID)))))
						{
							candidates.Add(current);
						}
					}
				}

				i++;
				curPage = curPage.ParentPageOrProjectFolder;
			}

			return new WebPagePermissionCollection(candidates);
		}

		/// <summary>
		/// Returns a <see cref="System.String"/> that represents this instance.
		/// </summary>
		/// <returns>
		///   A <see cref="System.String"/> that represents this instance.
		/// </returns>
		public override string ToString()
		{
			// An empty or null category gives "Name ()"; removing "()" and trimming leaves just
			// "Name". This uses the raw field, not the defaulted CategoryName.
			return string.Format("{0} ({1})", _name, _categoryName).Replace("()", string.Empty).Trim();
		}

		/// <summary>
		/// Clones the object using the specified store information.
		/// </summary>
		/// <param name="storeInformation">The store information.</param>
		/// <returns></returns>
		public object Clone(StoreInformation storeInformation)
		{
			var retval = new WebUserGroup(_host, WebProject);
			retval.CopyFrom(this, storeInformation);
			return retval;
		}
	}

	/// <summary>
	/// Manages a collection of user groups.
	/// </summary>
	public class WebUserGroupCollection : List<WebUserGroup>
	{
		/// <summary>
		/// Gets the category count.
		/// </summary>
		/// <value>The category count.</value>
		public int CategoryCount
		{
			get
			{
				var cnt = new HashSet<string>();

				foreach (WebUserGroup ug in this)
				{
					// Categories are counted ignoring case, and empty ones count as the default
					// category. For example, "Staff", "staff" and an empty category give 2.
					cnt.Add(ug.CategoryName.ToLowerInvariant());
				}

				return cnt.Count;
			}
		}

		/// <summary>
		/// Check whether a specified user group is contained within this collection.
		/// </summary>
		/// <param name="userGroup">The user group.</param>
		/// <returns>
		/// 	<c>true</c> if [contains] [the specified user group]; otherwise, <c>false</c>.
		/// </returns>
		public bool Contains(WebUserGroup userGroup)
		{
			if (userGroup == null)
				return false;

			foreach (var ug in this)
			{
				// Membership is tested by ID only, unlike Equals, which compares names. Unsaved
				// groups all have ID 0 and therefore match each other.
				if (userGroup.ID == ug.ID)
					return true;
			}

			return false;
		}
	}
}
