/*
 * Keeps one user group as a row of the UserGroup table, with Load and Store moving its fields to
 * and from a DataRow and Store() writing that row through an updater before logging an insert or
 * update. Delete removes the row and logs the deletion. Other members run parameterised queries
 * against the Permission, User and UserMemberShip tables, each tagged with the table names it
 * reads for the data cache. Reading permissions can walk from a page up through its parents to
 * build the permissions that apply to it. Adding and removing members is handed to WebUser, and
 * groups are ordered and compared by name alone, ignoring case.
 */
using System;

using System.Collections.Generic;

using System.Data;
using System.Data.Common;
using System.Text;

using Zeta.EnterpriseLibrary.Common;
using Zeta.EnterpriseLibrary.Data;
using Zeta.EnterpriseLibrary.Data.Base;
using Zeta.EnterpriseLibrary.Data.Caching;

using NorvoFen.RuntimeBase.Code.App;
using NorvoFen.RuntimeBase.Code.Model;

using NorvoFen.RuntimeBusinessLogic.Code.Webbing.ChangeLog;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Entities;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Projects;

using Res=NorvoFen.RuntimeBusinessLogic.Properties.Resources;



namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.UserManagement
{
	[System.Diagnostics.DebuggerDisplay("Name = '{_name}', ID = {_id}")]
	[System.Runtime.InteropServices.ComVisible(true)]
	public class WebUserGroup : WebEntityBase, IComparable, IComparable<WebUserGroup>, IEquatable<WebUserGroup>, ICloneable
	{
		#region Private fields
		/// <summary>
		/// Zero or less means the group has no stored row yet (see IsEmpty); Store() replaces it
		/// with the key returned by the updater.
		/// </summary>
		int						_id;

		string					_name;
		UserRole				_role;
		Guid					_importSourceGuid;
		Guid					_importConfigurationUniqueID;
		
		/// <summary>
		/// New groups start active; Load overwrites this from the Active column.
		/// </summary>
		bool					_isActive = true;

		string					_description;
		string					_categoryName;
		#endregion
		#region Constructors
		public WebUserGroup(WebProject webProject) : base(webProject)
		{

		}
		#endregion
		#region Public Methods
		public override void Load(DataRow row)
		{
			base.Load (row);

			// ID is read here, but Store(DataRow) never writes it, so the key is only ever set by
			// the updater.
			DBHelper.ReadField(out _id, row["ID"]);
			DBHelper.ReadField(out _name, row["Name"]);
			DBHelper.ReadField(out _isActive, row["Active"]);
			DBHelper.ReadField(out _description, row["Description"]);
			DBHelper.ReadField(out _categoryName, row["CategoryName"]);

			int role;
			DBHelper.ReadField(out role, row["Role"]);
			_role = (UserRole)role;

			// The import columns are optional, so tables without them still load; the fields then
			// keep their current value, which is Guid.Empty on a new instance.
			if(row.Table.Columns.Contains("ImportSourceGuid"))
				DBHelper.ReadField(out _importSourceGuid, row["ImportSourceGuid"]);

			if(row.Table.Columns.Contains("ImportConfigurationUniqueID"))
				DBHelper.ReadField(out _importConfigurationUniqueID, row["ImportConfigurationUniqueID"]);
		}

		public override void Store(DataRow row)
		{
			base.Store (row);

			// The key column is left out on purpose; Store() gets it back through updater.Update.
			row["Name"] = DBHelper.WriteField(_name);
			row["Role"] = DBHelper.WriteField((int)_role);
			row["Active"] = DBHelper.WriteField(_isActive);
			row["Description"] = DBHelper.WriteField(_description);
			row["CategoryName"] = DBHelper.WriteField(_categoryName);

			if(row.Table.Columns.Contains("ImportSourceGuid"))
				row["ImportSourceGuid"] = DBHelper.WriteField(_importSourceGuid);

			if(row.Table.Columns.Contains("ImportConfigurationUniqueID"))
				row["ImportConfigurationUniqueID"] = DBHelper.WriteField(_importConfigurationUniqueID);
		}

		public override void Store()
		{
			base.Store ();
			
			using (IAdoNetUpdater updater = this.WebProject.DataQuerier.CreateUpdater())
			{
				// The id is formatted straight into the SQL text; CheckGetOrAddNewRow then
				// supplies the row that Store(row) fills.
				updater.Open(new DataCacheInformation(new string[]{"UserGroup"}), String.Format(
					@"SELECT * 
						FROM [UserGroup] 
						WHERE [ID]={0}", _id));
				DataRow row = updater.CheckGetOrAddNewRow();
				this.Store(row);

				// This must be read before Update, which writes the new key into _id by ref; read
				// afterwards, IsEmpty would be false and an insert would be logged as an update.
				bool isEmpty = this.IsEmpty;

				updater.Update(ref _id, "UserGroup");	

				this.WriteChangeLogEntry( isEmpty ? WebChangeLogOperationType.Insert : WebChangeLogOperationType.Update);				
			}
			
		}

		public override void Delete()
		{
			base.Delete ();

			// Only the UserGroup row is deleted here, and the change-log entry is written after
			// the delete has run.
			this.WebProject.DataQuerier.ExecuteNonQuery(
				@"DELETE FROM [UserGroup] 
				WHERE [ID]=@ID", 
				this.WebProject.DataQuerier.CreateParameterCollection(
				new DbParameter[]{
									 this.WebProject.DataQuerier.CreateParameter("@ID", _id),
								 }),
				 new DataCacheInformation(new string[]{"UserGroup"}));


			this.WriteChangeLogEntry( WebChangeLogOperationType.Delete);				
		}

		public override void Validate()
		{
			base.Validate ();

			if (String.IsNullOrEmpty(_name))
			{
				// Any null or empty name fails; Store() in this class does not call Validate
				// itself.
				throw new ValidationException(Res.Str_WebUserGroup_YouMustEnterAGroupName);
			}

		}

		public override void CopyFrom(DBObjectBase source)
		{
			base.CopyFrom(source);

			// A source of another type gets only the base copy, and its group fields are left as
			// they are.
			WebUserGroup g = source as WebUserGroup;

			if (g != null)
			{
				// The key is copied too, so the copy points at the same database row.
				_id = g._id;
				_name = g._name;
				_role = g._role;
				_isActive = g._isActive;
				
				_importSourceGuid = g._importSourceGuid;
				_importConfigurationUniqueID = g._importConfigurationUniqueID;

				_description = g._description;
				_categoryName = g._categoryName;

				
			}
		}

		/// <summary>
		/// Membership is kept by the user object, so these three methods only forward to it.
		/// </summary>
		public void AddUser(WebUser user)
		{
			user.AddToGroup(this);
		}

		public void RemoveUser(WebUser user)
		{
			user.RemoveFromGroup(this);
		}

		public bool IsUserMember(WebUser user)
		{
			return user.IsMemberOfGroup(this);
		}
		#endregion
		#region Public Methods
		
		/// <summary>
		/// Returns all permission records from the database, which fit to the
		/// current user group and session and page ID's.
		/// </summary>
		/// <returns>A collection of all permissions. if not found, an empty collection.</returns>
		public WebPagePermissionCollection GetPermissionsForPage(WebPage page)
		{
			// Rows are ordered by ID, and each one is loaded into a WebPagePermission tied to the
			// page that was passed in.
			DataTable dt = WebProject.DataQuerier.ExecuteTable(
				@"SELECT *
					FROM [Permission] 
					WHERE [PageID]=@PageID
					AND [UserGroupID]=@UserGroupID
					ORDER BY [ID]", 
				WebProject.DataQuerier.CreateParameterCollection(
				new DbParameter[]{
									 WebProject.DataQuerier.CreateParameter("@PageID", page.ID),
									 WebProject.DataQuerier.CreateParameter("@UserGroupID", _id),
								 }),
				new DataCacheInformation(new string[]{"Permission"}));

			WebPagePermissionCollection coll = new WebPagePermissionCollection();
			if ( dt != null )
			{
				foreach (DataRow row in dt.Rows)
				{
					WebPagePermission obj = new WebPagePermission(page);
					obj.Load(row);
					coll.Add(obj);
				}
			}
			return coll;
		}

		/// <summary>
		/// Walks from the page up through ParentPageOrProjectFolder until that returns null. Every
		/// permission on the page itself is kept. A permission from an ancestor is kept only if
		/// Entail is set and no permission collected so far has the same ID or the same
		/// UserGroupID. For example, with own permission P1 and an entailed parent permission P2,
		/// P2 is added only if both its ID and UserGroupID differ from P1's.
		/// </summary>
		public WebPagePermissionCollection GetCumulatedEffectivePermissionsForPage(WebPage page)
		{
			List<WebPagePermission> permissionsToReturn = new List<WebPagePermission>();

			WebPage currentWebPage = page;
			int currentLevel = 0;
			while(currentWebPage != null)
			{
				WebPagePermissionCollection permissions = GetPermissionsForPage(currentWebPage);

				if (permissions != null)
				{
					foreach (WebPagePermission permission in permissions)
					{
						// A local copy is taken so the anonymous delegate below captures this
						// iteration's permission.
						WebPagePermission pp = permission;

						{
							bool notYetStored;

							if (currentLevel == 0)
								notYetStored = true;
							else if (permission.Entail && permissionsToReturn.Find(
								delegate(WebPagePermission p2) 
								{
									return p2.ID == pp.ID || p2.UserGroupID==pp.UserGroupID;
								}) == null)
								notYetStored = true;
							else
								notYetStored = false;

							if (notYetStored)
								permissionsToReturn.Add(permission);
						}
					}
				}

				currentWebPage = currentWebPage.ParentPageOrProjectFolder;
				// Only level zero (the page itself) skips the Entail and duplicate checks.
				currentLevel ++;
			}
			
			WebPagePermissionCollection result = new WebPagePermissionCollection(permissionsToReturn);

			return result;
		}
		#endregion
		#region ToString(), Equals()
		public override string ToString()
		{
			// Uses the raw _categoryName field, so a group without a category shows an empty slot
			// here rather than the default category name.
			return String.Format("{0} ({1}, {2})", _name, _categoryName, _importSourceGuid);
		}

		/// <summary>
		/// Gives the name followed by member names in SamName order, e.g. "Editors (Anna, Ben)", or
		/// just "Editors" when there are no members; each call queries the database through Users.
		/// </summary>
		public string ToStringIntelliWithUsers()
		{
			StringBuilder strb = new StringBuilder();

			strb.AppendFormat("{0}", this.Name);

			WebUserCollection users = this.Users;
			if (users != null && users.Count>0)
			{
				strb.AppendFormat(" (");

				int count = 0;
				foreach( WebUser user in users )
				{
					if (count>0)
						strb.Append(", ");
					strb.AppendFormat("{0}", user.NameIntelli);
					count ++;
				}

				strb.AppendFormat(")");
			}
			return strb.ToString().Trim();
		}
		#endregion
		#region Public Properties

		public override bool IsEmpty
		{
			get
			{
				// A group that has not been stored yet counts as empty, and Store() uses this to
				// choose between an insert and an update log entry.
				return _id<=0;
			}
		}
		
		public int ID
		{
			get { return _id; }
			set { _id = value; }
		}

		public string Name
		{
			get { return _name; }
			set { _name = value; }
		}

		public UserRole Role
		{
			get { return _role; }
			set { _role = value; }
		}

		public bool IsActive
		{
			get { return _isActive; }
			set { _isActive = value; }
		}
		
		public bool HasUsers
		{
			get 
			{
				// Only memberships whose UserID matches an existing User row are counted.
				return ConvertHelper.ToInt32(WebProject.DataQuerier.ExecuteValue
					(
					@"SELECT COUNT(*)
								FROM [User] 
								WHERE [ID] IN
								(
									SELECT [UserID]
									FROM [UserMemberShip]
									WHERE [UserGroupID]=@UserGroupID
								)",
					WebProject.DataQuerier.CreateParameterCollection(new DbParameter[]{
																						 WebProject.DataQuerier.CreateParameter("@UserGroupID", _id)
																					 }),

					new DataCacheInformation (new string[] { "User", "UserMemberShip" } )
					)) > 0;
			}
		}
		/// <summary>
		/// Returns true if there are one or more permission records for this user group.
		/// </summary>
		public bool HasPermissions
		{
			get 
			{
				return ConvertHelper.ToInt32(
					WebProject.DataQuerier.ExecuteValue
					(
						@"SELECT COUNT(*)
							FROM [Permission] 
							WHERE [UserGroupID]=@UserGroupID",
						WebProject.DataQuerier.CreateParameterCollection(new DbParameter[]{
																							 WebProject.DataQuerier.CreateParameter("@UserGroupID", _id)
																						 }),
						new DataCacheInformation (new string[] { "Permission" } )
					)) > 0;
			}
		}

		/// <summary>
		/// Returns collection of users assigned to this user group.
		/// </summary>
		public WebUserCollection Users
		{
			get 
			{
				// The cache tag names both tables, since a change to either one can change the
				// result.
				DataTable dt = WebProject.DataQuerier.ExecuteTable(
					@"SELECT *
						FROM [User] 
						WHERE [ID] IN
						(
							SELECT [UserID]
							FROM [UserMemberShip]
							WHERE [UserGroupID]=@UserGroupID
						)
						ORDER BY [SamName]",
					WebProject.DataQuerier.CreateParameterCollection(new DbParameter[]{
																						 WebProject.DataQuerier.CreateParameter("@UserGroupID", _id)
																					 }),
					
					new DataCacheInformation (new string[] { "User", "UserMemberShip" } )
					);

				WebUserCollection coll = new WebUserCollection();
				if ( dt != null )
				{
					foreach (DataRow row in dt.Rows)
					{
						WebUser obj = new WebUser(WebProject);
						obj.Load(row);
						coll.Add(obj);
					}
				}
				return coll;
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

		public Guid ImportConfigurationUniqueID
		{
			get 
			{
				return _importConfigurationUniqueID;
			}
			set
			{
				_importConfigurationUniqueID = value;
			}
		}

		public bool IsActiveDirectoryGroup
		{
			// True as soon as any import source guid has been set, whether by Load, CopyFrom or
			// the setter.
			get {return _importSourceGuid!=Guid.Empty;}
		}

		public string Description
		{
			get { return _description; }
			set { _description = value; }
		}

		public string CategoryName
		{
			get 
			{
				// A null or empty category reads back as WebUserManager.DefaultCategoryName, while
				// the field itself stays empty.
				if (String.IsNullOrEmpty(_categoryName))
					return WebUserManager.DefaultCategoryName;
				else
					return _categoryName;
			
			}
			set { _categoryName = value; }
		}

		#endregion
		#region IComparable Members

		public int CompareTo(object obj)
		{
			// An object that is not a WebUserGroup becomes null and so compares as -1.
			return this.CompareTo(obj as WebUserGroup);
		}

		#endregion

		#region IEquatable<WebUserGroup> Members

		/// <summary>
		/// Compares names without regard to case, and a null other gives -1. Two groups named
		/// "Admins" and "admins" therefore compare as 0 even if their IDs differ.
		/// </summary>
		public int CompareTo(WebUserGroup other)
		{
			if (other == null)
				return -1;

			int nameIsEqual = String.Compare(this._name, other._name, true);

			return nameIsEqual;
		}

		public bool Equals(WebUserGroup other)
		{
			// Equality follows CompareTo, so it depends only on the name and ignores ID and every
			// other field.
			return 0 == this.CompareTo(other);
		}
		#endregion

		#region ICloneable Members

		public object Clone()
		{
			// The clone shares the project and, through CopyFrom, the ID, so calling Store() on it
			// updates the same row.
			WebUserGroup ug = new WebUserGroup(this.WebProject);
			ug.CopyFrom(this);
			return ug;
		}

		#endregion
	}
}
