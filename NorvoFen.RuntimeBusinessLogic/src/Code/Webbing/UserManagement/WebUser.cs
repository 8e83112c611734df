/*
 * Represents one row of a web project's User table. It loads and stores its fields through
 * DataRows, saves itself through an updater, and deletes itself together with its UserMemberShip
 * rows. It answers authorization questions (group membership, role, page permissions, releaser or
 * editor) by querying the project's DataQuerier and memoizing each answer in per-instance
 * dictionaries guarded by one lock. The constructor registers the instance with the application
 * cache manager, so that ClearCache and OnScavenged can drop those answers; Dispose or the
 * finalizer undoes the registration. Login checks go either to Active Directory using the
 * project's LDAP settings or compare against the decrypted stored password.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Net.Mail;

using Ralvenor.EnterpriseLibrary.Common;
using Ralvenor.EnterpriseLibrary.Data;
using Ralvenor.EnterpriseLibrary.Data.Base;
using Ralvenor.EnterpriseLibrary.Data.Caching;
using Ralvenor.EnterpriseLibrary.Tools;

using NorvoFen.RuntimeBase.Code;
using NorvoFen.RuntimeBase.Code.App;
using NorvoFen.RuntimeBase.Code.Caching;
using NorvoFen.RuntimeBase.Code.Collections;
using NorvoFen.RuntimeBase.Code.Model;

using NorvoFen.RuntimeBusinessLogic.Code.AppHost;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Entities;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.UserManagement
{
	/// <summary>
	/// Ordering and equality go by database ID only. Two instances with the same ID are equal even
	/// when their other fields differ, and any two unsaved users (ID 0) are equal to each other.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class WebUser : WebEntityBase, System.IComparable, IComparable<WebUser>, IEquatable<WebUser>, System.ICloneable, IActivatableCache, ISimpleNameValueStorage, IDataCacheManagerNotification, IDisposable
	{
		#region Member Variables

		private int _id = 0;
		private string _samName = null;
		/// <summary>
		/// Holds the encrypted form. Load, Store and CopyFrom move this raw value as it is, while
		/// the Password property encrypts on set and decrypts on get.
		/// </summary>
		private string _password = null; // stored encrypted
		private string _domainName = null;
		private string _email = null;
		private string _description = null;
		private string _categoryName = null; // AD string
		private bool _isActive = true;
		private bool _isActiveDirectoryUser = false;

		// cache
		private readonly object _cacheLock = new object();
		/// <summary>
		/// The memo dictionaries are keyed by group ID, role, permission flag combination and page
		/// ID. They are read and written only while holding _cacheLock. Each entry is filled on
		/// first query and stays until ClearCache runs, a scavenge clears it, or AddToGroup or
		/// RemoveFromGroup drops that group's membership entry.
		/// </summary>
		private readonly System.Collections.Generic.Dictionary<int, bool> _cacheFor_IsMemberOfGroup = new System.Collections.Generic.Dictionary<int,bool>();
		private readonly System.Collections.Generic.Dictionary<UserRole, bool> _cacheFor_HasRole = new System.Collections.Generic.Dictionary<UserRole,bool>();
		private readonly System.Collections.Generic.Dictionary<UserPagePermission, bool> _cacheFor_HasPermissionsOnAnyPage = new System.Collections.Generic.Dictionary<UserPagePermission,bool>();
		private readonly System.Collections.Generic.Dictionary<int, bool> _cacheFor_IsReleaser = new System.Collections.Generic.Dictionary<int,bool>();
		private readonly System.Collections.Generic.Dictionary<int, bool> _cacheFor_IsEditor = new System.Collections.Generic.Dictionary<int,bool>();
		/// <summary>
		/// Null means the role check has not run yet; a false result is cached just like a true
		/// one.
		/// </summary>
		private bool? _cacheFor_IsAdministrator = null;
		private bool? _cacheFor_IsWebMaster = null;
		/// <summary>
		/// Starts at MinValue so that the first scavenge notification always clears the caches.
		/// </summary>
		private DateTime _lastScavengeTime = DateTime.MinValue;
		private int _scavengeCount = 0;

		// property-cache-invalidation detection
		private string _initialSamName = null;

		// vNext
		private Guid _importSourceGuid;

		// vNext
		private Guid _importConfigurationUniqueID;

		// vNext
		private string _name;

		/// <summary>
		/// Minimum gap between two scavenge-triggered cache clears.
		/// </summary>
		private static readonly TimeSpan _scavengeDelta = new TimeSpan(1, 0, 0); // 1 hour
		/// <summary>
		/// Replaced as a whole by Load (when the column exists) and by CopyFrom, so callers holding
		/// the old dictionary from DynamicSettings will not see later loads.
		/// </summary>
		StringStringDictionary _dynamicSettings = new StringStringDictionary();

		#endregion Member Variables

		public WebUser(WebProject webProject)
			: base(webProject)
		{
			// Every instance, clones included, registers itself here; Dispose or the finalizer
			// calls doDispose to unregister it.
			AppHost.Host.Current.ApplicationCacheManager.RegisterCache(this);
		}

		#region Disposable support

		/// <summary>
		/// Use C# destructor syntax for finalization code.
		/// This destructor will run only if the Dispose method
		/// does not get called.
		/// </summary>
		~WebUser()
		{
			doDispose();
		}

		/// <summary>
		/// Unregisters this instance from the application cache manager.
		/// </summary>
		private void doDispose()
		{
			AppHost.Host.SafeUnregisterCache(this);
		}

		#region IDisposable Members

		public void Dispose()
		{
			// Clean up unmanaged resources
			doDispose();

			// Take yourself off the Finalization queue 
			// to prevent finalization code for this object
			// from executing a second time.
			System.GC.SuppressFinalize(this);
		}

		#endregion IDisposable Members

		#endregion Disposable support

		#region WebEntityBase members

		#region IDataLoader Members

		/// <summary>
		/// Base fields are read first, then the User columns. The optional columns are read only
		/// when the row's table has them; when a column is missing, the matching field keeps
		/// whatever value it had before this call.
		/// </summary>
		public override void Load(System.Data.DataRow row)
		{
			base.Load(row);

			DBHelper.ReadField(out _id, row["id"]);
			DBHelper.ReadField(out _samName, row["SamName"]);
			// Snapshot of the loaded login name. Validate compares against it to detect a rename
			// and re-check uniqueness only then.
			_initialSamName = _samName;
			DBHelper.ReadField(out _domainName, row["DomainName"]);
			DBHelper.ReadField(out _email, row["EMail"]);
			DBHelper.ReadField(out _description, row["Description"]);
			DBHelper.ReadField(out _categoryName, row["CategoryName"]);
			DBHelper.ReadField(out _isActive, row["Active"]);
			DBHelper.ReadField(out _isActiveDirectoryUser, row["IsActiveDirectoryUser"]);
			// Read raw, so _password stays in its encrypted form.
			DBHelper.ReadField(out _password, row["Password"]);

			// vNext:
			if (row.Table.Columns.Contains("DynamicSettings"))
			{
				string dynamicSettingsString;
				DBHelper.ReadField(out dynamicSettingsString, row["DynamicSettings"]);
				_dynamicSettings = LoadDynamicSettings(dynamicSettingsString);
			}

			// vNext:
			if (row.Table.Columns.Contains("ImportSourceGuid"))
			{
				DBHelper.ReadField(out _importSourceGuid, row["ImportSourceGuid"]);
			}

			// vNext
			if (row.Table.Columns.Contains("ImportConfigurationUniqueID"))
			{
				DBHelper.ReadField(out _importConfigurationUniqueID, row["ImportConfigurationUniqueID"]);
			}

			// vNext
			if (row.Table.Columns.Contains("Name"))
			{
				DBHelper.ReadField(out _name, row["Name"]);
			}
		}

		/// <summary>
		/// Writes every field except the ID, which the updater assigns. UniqueStoreID gets a fresh
		/// Guid on every store. Optional columns are written only if the target table has them.
		/// </summary>
		public override void Store(System.Data.DataRow row)
		{
			base.Store(row);

			row["UniqueStoreID"] = DBHelper.WriteField(System.Guid.NewGuid());
			row["SamName"] = DBHelper.WriteField(_samName);
			row["DomainName"] = DBHelper.WriteField(_domainName);
			row["EMail"] = DBHelper.WriteField(_email);
			row["Description"] = DBHelper.WriteField(_description);
			row["CategoryName"] = DBHelper.WriteField(_categoryName);
			row["Active"] = DBHelper.WriteField(_isActive);
			row["IsActiveDirectoryUser"] = DBHelper.WriteField(_isActiveDirectoryUser);
			row["Password"] = DBHelper.WriteField(_password);

			// vNext:
			if (row.Table.Columns.Contains("DynamicSettings"))
			{
				row["DynamicSettings"] = DBHelper.WriteField(StoreDynamicSettings(_dynamicSettings));
			}

			// vNext:
			if (row.Table.Columns.Contains("ImportSourceGuid"))
			{
				row["ImportSourceGuid"] = DBHelper.WriteField(_importSourceGuid);
			}
			// vNext::
			if (row.Table.Columns.Contains("ImportConfigurationUniqueID"))
			{
				row["ImportConfigurationUniqueID"] = DBHelper.WriteField(_importConfigurationUniqueID);
			}
			// vNext
			if (row.Table.Columns.Contains("Name"))
			{
				row["Name"] = DBHelper.WriteField(_name);
			}
		}

		#endregion IDataLoader Members

		#region IPersistable Members

		public override void Store()
		{
			base.Store();

			// The SELECT targets the current ID. For an unsaved user _id is 0, and
			// CheckGetOrAddNewRow supplies the row to fill.
			using (IAdoNetUpdater updater = this.WebProject.DataQuerier.CreateUpdater())
			{
				updater.Open(new DataCacheInformation("User"),
					String.Format
					(
					@"SELECT * 
						FROM [User] 
						WHERE [ID]={0}",
					_id)
					);
				DataRow row = updater.CheckGetOrAddNewRow();
				Store(row);
				// Must be read before Update, because Update takes _id by ref and can change it.
				// After that, IsEmpty would report false and a new user would be logged as an
				// update.
				bool isNewEntity = this.IsEmpty;
				updater.Update(ref _id, "User");
				// After a successful save the current name becomes the baseline, so the next
				// Validate skips the uniqueness lookup unless the name changes again.
				_initialSamName = _samName;
				WriteChangeLogEntry(isNewEntity ? NorvoFen.RuntimeBusinessLogic.Code.Webbing.ChangeLog.WebChangeLogOperationType.Insert : NorvoFen.RuntimeBusinessLogic.Code.Webbing.ChangeLog.WebChangeLogOperationType.Update);
			}
		}

		/// <summary>
		/// Removes the User row, then all of the user's memberships, tagging each statement with
		/// the table it touched. It then logs a Delete entry. This instance's memo caches are not
		/// cleared here.
		/// </summary>
		public override void Delete()
		{
			base.Delete();
			this.WebProject.DataQuerier.ExecuteNonQuery(
				String.Format
				(
				@"DELETE FROM [User] 
					WHERE [ID]={0}",
				_id
				), new DataCacheInformation("User")
				);
			this.WebProject.DataQuerier.ExecuteNonQuery(
				String.Format
				(
				@"DELETE FROM [UserMemberShip] 
					WHERE [UserID]={0}",
				_id
				), new DataCacheInformation("UserMemberShip")
				);
			WriteChangeLogEntry(NorvoFen.RuntimeBusinessLogic.Code.Webbing.ChangeLog.WebChangeLogOperationType.Delete);
		}

		#endregion IPersistable Members

		#region IValidatable Members

		/// <summary>
		/// A name is required. The duplicate lookup runs only for unsaved users or when the name
		/// differs case-insensitively from the loaded one, so renaming "jdoe" to "JDoe" skips it.
		/// The lookup includes inactive users, so their names are taken too.
		/// </summary>
		public override void Validate()
		{
			base.Validate();
			if (string.IsNullOrEmpty(this.SamName))
			{
				throw new ValidationException(Properties.Resources.Str_WebUser_YouMustEnterAUserName);
			}
			if (this.IsEmpty || String.Compare(_samName, _initialSamName, true) != 0)
			{
				if (!DBObjectBase.IsNullOrEmpty(this.WebProject.UserManager.GetUserBySamName(_samName, UserRetrieveActiveMode.ActiveAndInactive)))
					throw new ValidationException(String.Format(Properties.Resources.SR_WebUser_Validate_UserWithTheLoginNameAlreadyExists, _samName));
			}
		}

		#endregion IValidatable Members

		#region ICloneable Members

		/// <summary>
		/// Copies every persisted field, including the encrypted password and the rename baseline.
		/// Dynamic settings go into a new dictionary, so adding or removing keys on the copy leaves
		/// the source's dictionary unchanged. Memo caches are not copied. When the source is not a
		/// WebUser, only the base part is copied.
		/// </summary>
		public override void CopyFrom(DBObjectBase source)
		{
			base.CopyFrom(source);

			WebUser su = source as WebUser;
			if (su != null)
			{
				_id = su._id;
				_samName = su._samName;
				_initialSamName = su._initialSamName;
				_password = su._password;
				_domainName = su._domainName;
				_email = su._email;
				_description = su._description;
				_categoryName = su._categoryName;
				_isActive = su._isActive;
				_isActiveDirectoryUser = su._isActiveDirectoryUser;
				_importSourceGuid = su._importSourceGuid;
				_importConfigurationUniqueID = su._importConfigurationUniqueID;

				// vNext:
				_dynamicSettings = new StringStringDictionary((IDictionary)su._dynamicSettings);

				// vNext:
				_name = su._name;
			}
		}
		#endregion ICloneable Members

		#endregion WebEntityBase members

		#region untested

		public void AddToGroup(WebUserGroup userGroup)
		{
			// Dropping the entry first makes IsMemberOfGroup query the database instead of
			// trusting an older answer.
			lock (_cacheLock)
			{
				_cacheFor_IsMemberOfGroup.Remove(userGroup.ID);
			}

			if (this.IsMemberOfGroup(userGroup) == false)
			{
				this.WebProject.DataQuerier.ExecuteNonQuery(
					String.Format
					(
					@"INSERT INTO [UserMemberShip]
						([UserID], [UserGroupID])
						VALUES 
						({0}, {1})",
					_id,
					userGroup.ID
					), new DataCacheInformation("UserMemberShip")
					);
				// The check above just cached false for this group, so the entry is removed again
				// after the insert.
				lock (_cacheLock)
				{
					_cacheFor_IsMemberOfGroup.Remove(userGroup.ID);
				}
			}
		}

		/// <summary>
		/// Unsaved users get false without a query. The COUNT query runs while the lock is held, so
		/// concurrent callers on the same user wait for it, and the result is memoized per group
		/// ID.
		/// </summary>
		public bool IsMemberOfGroup(WebUserGroup userGroup)
		{
			if (this.IsEmpty)
				return false;

			lock (_cacheLock)
			{
				bool result;
				if (!_cacheFor_IsMemberOfGroup.TryGetValue(userGroup.ID, out result))
				{
					result = _cacheFor_IsMemberOfGroup[userGroup.ID] = 0 < Convert.ToInt32(this.WebProject.DataQuerier.ExecuteValue(
									String.Format
									(
									@"SELECT COUNT(*)
										FROM [UserMemberShip]
										WHERE [UserID]={0}
										AND [UserGroupID]={1}",
									_id,
									userGroup.ID
									), new DataCacheInformation("UserMemberShip")
									));
				}
				return result;
			}
		}

		/// <summary>
		/// Only the membership entry for this group is dropped. Role and permission answers cached
		/// earlier stay until ClearCache or a scavenge.
		/// </summary>
		public void RemoveFromGroup(WebUserGroup userGroup)
		{
			lock (_cacheLock)
			{
				_cacheFor_IsMemberOfGroup.Remove(userGroup.ID);
			}

			this.WebProject.DataQuerier.ExecuteNonQuery(
				String.Format
				(
				@"DELETE
					FROM [UserMemberShip]
					WHERE [UserID]={0}
					AND [UserGroupID]={1}",
				_id,
				userGroup.ID
				), new DataCacheInformation("UserMemberShip")
				);
		}

		/// <summary>
		/// Counts the user's memberships in groups whose Role column equals the enum's integer
		/// value. Any count above zero is true, and the result is memoized per role.
		/// </summary>
		public bool HasRole(UserRole userRole)
		{
			if (this.IsEmpty)
				return false;

			lock (_cacheLock)
			{
				bool result;
				if (!_cacheFor_HasRole.TryGetValue(userRole, out result))
				{
					result = _cacheFor_HasRole[userRole] = Convert.ToInt32(this.WebProject.DataQuerier.ExecuteValue(
									String.Format
									(
									@"SELECT COUNT(*)
										FROM [UserMemberShip]
										WHERE [UserID]={0}
										AND [UserGroupID] IN
										(
											SELECT [ID]
											FROM [UserGroup]
											WHERE [Role]={1}
										)",
									_id,
									(int)userRole
									), new DataCacheInformation("UserMemberShip", "UserGroup"))) > 0;
				}
				return result;
			}
		}

		/// <summary>
		/// None and unsaved users return false before any query is built. The cache key is the
		/// exact flag combination, so Read and Read|Release are cached separately.
		/// </summary>
		public bool HasPermissionsOnAnyPage(UserPagePermission permissions)
		{
			if (this.IsEmpty || permissions == UserPagePermission.None)
				return false;

			lock (_cacheLock)
			{
				bool result;
				if (!_cacheFor_HasPermissionsOnAnyPage.TryGetValue(permissions, out result))
				{
					// Each requested flag appends its column test, joined by OR. For Read|Release
					// this gives " [P_Read]=$(true)  OR  [P_Release]=$(true) ", so a permission
					// row granting any one requested flag through any of the user's groups counts.
					string permissionsSnippet = "";
					if ((permissions & UserPagePermission.Audience) != 0)
					{
						if (!String.IsNullOrEmpty(permissionsSnippet))
						{
							permissionsSnippet += " OR ";
						}
						permissionsSnippet += " [P_Audience]=$(true) ";
					}
					if ((permissions & UserPagePermission.EditPage) != 0)
					{
						if (!String.IsNullOrEmpty(permissionsSnippet))
						{
							permissionsSnippet += " OR ";
						}
						permissionsSnippet += " [P_EditPage]=$(true) ";
					}
					if ((permissions & UserPagePermission.EditPageItems) != 0)
					{
						if (!String.IsNullOrEmpty(permissionsSnippet))
						{
							permissionsSnippet += " OR ";
						}
						permissionsSnippet += " [P_EditPageItem]=$(true) ";
					}
					if ((permissions & UserPagePermission.Read) != 0)
					{
						if (!String.IsNullOrEmpty(permissionsSnippet))
						{
							permissionsSnippet += " OR ";
						}
						permissionsSnippet += " [P_Read]=$(true) ";
					}
					if ((permissions & UserPagePermission.Release) != 0)
					{
						if (!String.IsNullOrEmpty(permissionsSnippet))
						{
							permissionsSnippet += " OR ";
						}
						permissionsSnippet += " [P_Release]=$(true) ";
					}
					if ((permissions & UserPagePermission.Custom1) != 0)
					{
						if (!String.IsNullOrEmpty(permissionsSnippet))
						{
							permissionsSnippet += " OR ";
						}
						permissionsSnippet += " [P_Custom1]=$(true) ";
					}
					if ((permissions & UserPagePermission.Custom2) != 0)
					{
						if (!String.IsNullOrEmpty(permissionsSnippet))
						{
							permissionsSnippet += " OR ";
						}
						permissionsSnippet += " [P_Custom2]=$(true) ";
					}
					if ((permissions & UserPagePermission.Custom3) != 0)
					{
						if (!String.IsNullOrEmpty(permissionsSnippet))
						{
							permissionsSnippet += " OR ";
						}
						permissionsSnippet += " [P_Custom3]=$(true) ";
					}
					if ((permissions & UserPagePermission.Custom4) != 0)
					{
						if (!String.IsNullOrEmpty(permissionsSnippet))
						{
							permissionsSnippet += " OR ";
						}
						permissionsSnippet += " [P_Custom4]=$(true) ";
					}
					if ((permissions & UserPagePermission.Custom5) != 0)
					{
						if (!String.IsNullOrEmpty(permissionsSnippet))
						{
							permissionsSnippet += " OR ";
						}
						permissionsSnippet += " [P_Custom5]=$(true) ";
					}
					result = _cacheFor_HasPermissionsOnAnyPage[permissions] =
						ConvertHelper.ToInt32(
								this.WebProject.DataQuerier.ExecuteValue(
									String.Format
									(
									@"SELECT COUNT(*)
										FROM [Permission]
										WHERE [UserGroupID] IN
										(
											SELECT [UserGroupID]
											FROM [UserMemberShip]
											WHERE [UserID]={0}
										)
										AND ({1})",
									_id, permissionsSnippet
									), new DataCacheInformation("Permission", "UserMemberShip")
									)
							) > 0;
				}
				return result;
			}
		}

		/// <summary>
		/// A null page or an unsaved user yields false; otherwise the check goes by the page's ID.
		/// </summary>
		public bool HasPermissionsOnPage(WebPage page, UserPagePermission permissions)
		{
			if (this.IsEmpty || page == null)
				return false;
			return this.HasPermissionsOnPage(page.ID, permissions);
		}

		public bool HasPermissionsOnPage(int pageID, UserPagePermission permissions)
		{
			// Non-positive page IDs and None short-circuit to false. Otherwise the answer comes
			// from the PermissionManager, and this method does not cache it.
			if (this.IsEmpty || pageID <= 0 || permissions == UserPagePermission.None)
				return false;
			return this.WebProject.PermissionManager.UserHasPagePermission(this, pageID, permissions);
		}

		public bool IsReleaser(WebPage page)
		{
			// Dereferences page directly, so a null page throws here, unlike in
			// HasPermissionsOnPage.
			return this.IsReleaser(page.ID);
		}

		public bool IsReleaser(int pageID)
		{
			if (this.IsEmpty)
				return false;

			lock (_cacheLock)
			{
				bool result;
				if (!_cacheFor_IsReleaser.TryGetValue(pageID, out result))
				{
					// Calls HasPermissionsOnPage while holding the lock, then memoizes the Release
					// check per page ID.
					result = _cacheFor_IsReleaser[pageID] = this.HasPermissionsOnPage(pageID, UserPagePermission.Release);
				}
				return result;
			}
		}

		public bool IsEditor(WebPage page)
		{
			return this.IsEditor(page.ID);
		}

		public bool IsEditor(int pageID)
		{
			if (this.IsEmpty)
				return false;

			lock (_cacheLock)
			{
				bool result;
				if (!_cacheFor_IsEditor.TryGetValue(pageID, out result))
				{
					// Passes both edit flags combined as one request to the PermissionManager and
					// memoizes the answer per page ID.
					result = _cacheFor_IsEditor[pageID] = this.HasPermissionsOnPage(pageID, UserPagePermission.EditPage | UserPagePermission.EditPageItems);
				}
				return result;
			}
		}

		public override string ToString()
		{
			// Returns the display name from NameIntelli; the login log messages format the user
			// through this.
			return this.NameIntelli; // link stability
		}

		/// <summary>
		/// Delegates to the overload and logs the hint at info level. The hint is empty on success
		/// and explains the failure otherwise.
		/// </summary>
		public bool CanLogin(string password)
		{
			string additionalHint;
			bool result = this.CanLogin(password, out additionalHint);
			Ralvenor.EnterpriseLibrary.Logging.LogCentral.Current.LogInfo
				(
				String.Format
				(
				"Result from login check for user '{0}': {1}", this, additionalHint)
				);
			return result;
		}

		/// <summary>
		/// There are three outcomes. An unsaved user fails at once. An Active Directory user
		/// succeeds if the directory lookup with the given name and password does not throw. Any
		/// other user is checked against the decrypted stored password.
		/// </summary>
		public bool CanLogin(string password, out string additionalHint)
		{
			if (this.IsEmpty)
			{
				additionalHint = Properties.Resources.Str_WebUserAdditionalHintUserEmpty;
				return false;
			}
			else if (this.IsActiveDirectoryUser)
			{
				// LDAP server and base DN come from the project settings on every call; nothing is
				// cached between attempts.
				Ralvenor.EnterpriseLibrary.Tools.DirectoryServices.ActiveDirectoryConfiguration config = new Ralvenor.EnterpriseLibrary.Tools.DirectoryServices.ActiveDirectoryConfiguration();
				config.LdapServer = this.WebProject.Settings.ActiveDirectoryUserAuthenticationLdapServer;
				config.LdapBaseDN = this.WebProject.Settings.ActiveDirectoryUserAuthenticationLdapBaseDN;
				Ralvenor.EnterpriseLibrary.Tools.DirectoryServices.ActiveDirectory ad =
						new Ralvenor.EnterpriseLibrary.Tools.DirectoryServices.ActiveDirectory(config);
				try
				{
					ad.GetUserInfoByUserNameAndPassword(this.SamName, password);
					additionalHint = String.Empty;
					return true;
				}
				catch (Exception ex)
				{
					Ralvenor.EnterpriseLibrary.Logging.LogCentral.Current.LogError
						(
						String.Format
						(
						"Error retrieving user info for user '{0}'.", this), ex
						);
					additionalHint = ex.Message;
					return false;
				}
			}

			// Password returns null when decryption fails.
			string storedPassword = this.Password;
			// Login is refused when decryption failed, unless the raw stored value is null or
			// empty. passwordsEqual then treats null and empty alike.
			if ((storedPassword != null || String.IsNullOrEmpty(_password)) && passwordsEqual(storedPassword, password))
			{
				additionalHint = String.Empty;
				return true;
			}
			else
			{
				additionalHint = Properties.Resources.Str_WebUserAdditionalHintPasswordWrong;
				return false;
			}
		}

		public static char[] InvalidUserNameCharacters
		{
			get
			{
				// A new array is built on each access, so callers changing it cannot alter the set
				// that other callers see.
				return new char[] { '[', ']', ':', ';', '|', '=', '+', '?', '<', '>', '*', '"', '/', ',', ' ', '\t', '\r', '\n' };
			}
		}

		/// <summary>
		/// Null or empty names are invalid, and so is any name containing one of the listed
		/// characters; for example "j doe" fails because of the space.
		/// </summary>
		public static bool IsValidUserName(string userName)
		{
			if (String.IsNullOrEmpty(userName))
				return false;
			List<char> invalidUserNameCharacters = new List<char>(InvalidUserNameCharacters);
			foreach (char c in userName)
			{
				if (invalidUserNameCharacters.Contains(c))
					return false;
			}
			return true;
		}

		/// <summary>
		/// Null and empty are normalized to empty first. Otherwise string == performs an ordinal,
		/// case-sensitive comparison.
		/// </summary>
		private static bool passwordsEqual(string pw1, string pw2)
		{
			if (String.IsNullOrEmpty(pw1))
				pw1 = String.Empty;
			if (string.IsNullOrEmpty(pw2))
				pw2 = String.Empty;

			return pw1 == pw2;
		}

		#endregion untested

		#region Properties
		public override bool IsEmpty
		{
			get
			{
				// An ID of zero or below marks a user never saved. Most queries here short-circuit
				// on it rather than running with ID 0.
				return _id <= 0;
			}
		}

		public WebUserGroupCollection Groups
		{
			get
			{
				// A new collection is built and queried on every access, with nothing memoized;
				// groups come back sorted by name.
				WebUserGroupCollection result = new WebUserGroupCollection();
				if (!this.IsEmpty)
				{
					DataTable table = this.WebProject.DataQuerier.ExecuteTable(
						String.Format
						(
						@"SELECT *
							FROM [UserGroup] 
							WHERE [ID] IN
							(
								SELECT [UserGroupID]
								FROM [UserMemberShip]
								WHERE [UserID]={0}
							)
							ORDER BY [Name]",
						_id), new DataCacheInformation("UserGroup", "UserMemberShip")
						);

					if (table != null)
					{
						foreach (DataRow row in table.Rows)
						{
							WebUserGroup userGroup = new WebUserGroup(this.WebProject);
							userGroup.Load(row);
							result.Add(userGroup);
						}
					}
				}

				return result;
			}
		}

		public WebUserGroupCollection GetGroupsWithRole(UserRole userRole)
		{
			// Works like Groups but narrowed by the role's integer value, and it is rebuilt from a
			// fresh query on each call.
			WebUserGroupCollection result = new WebUserGroupCollection();
			if (!this.IsEmpty)
			{
				DataTable table = this.WebProject.DataQuerier.ExecuteTable(
					String.Format
					(
					@"SELECT *
							FROM [UserGroup] 
							WHERE [ID] IN
							(
								SELECT [UserGroupID]
								FROM [UserMemberShip]
								WHERE [UserID]={0}
								AND [Role]={1}
							)
							ORDER BY [Name]",
					_id,
					(int)userRole
					), new DataCacheInformation("UserGroup", "UserMemberShip")
					);

				if (table != null)
				{
					foreach (DataRow row in table.Rows)
					{
						WebUserGroup userGroup = new WebUserGroup(this.WebProject);
						userGroup.Load(row);
						result.Add(userGroup);
					}
				}
			}

			return result;
		}

		public bool IsAdministrator
		{
			get
			{
				// HasRole takes the same lock again. C# locks are reentrant for the owning thread,
				// so the nested acquire does not block.
				lock (_cacheLock)
				{
					if (_cacheFor_IsAdministrator == null)
					{
						_cacheFor_IsAdministrator = this.HasRole(UserRole.Administrator);
					}
					return _cacheFor_IsAdministrator.Value;
				}
			}
		}

		public bool IsWebMaster
		{
			get
			{
				lock (_cacheLock)
				{
					if (_cacheFor_IsWebMaster == null)
					{
						_cacheFor_IsWebMaster = this.HasRole(UserRole.Webmaster);
					}
					return _cacheFor_IsWebMaster.Value;
				}
			}
		}

		public StringStringDictionary DynamicSettings
		{
			// Returns the live dictionary. Changes reach the database on the next Store, but only
			// if the table has a DynamicSettings column.
			get { return _dynamicSettings; }
		}
		#endregion Properties

		#region Properties from DB
		/// <summary>
		/// Unique ID in DB
		/// </summary>
		public int ID
		{
			get { return _id; }
			set { _id = value; }
		}

		/// <summary>
		/// The primary user name.
		/// </summary>
		/// <remarks>
		/// The user's AD 'sAMAccountName' (SAM is the AD LDAP protocol)
		/// </remarks>
		public string SamName
		{
			get { return _samName; }
			set { _samName = value; }
		}

		/// <summary>
		/// The domain name of the user.
		/// </summary>
		/// <remarks>
		/// The Active Directory 'domainName' property.
		/// </remarks>
		public string DomainName
		{
			get { return _domainName; }
			set { _domainName = value; }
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

		public string NameIntelli
		{
			get
			{
				// Whitespace-only names count as blank. A Name of "  " therefore falls back to
				// SamName.
				if (!String.IsNullOrEmpty(_name) && _name.Trim().Length > 0)
					return _name;
				else
					return _samName;
			}
		}

		public string EMail
		{
			get { return _email; }
			set { _email = value; }
		}

		public MailAddress EMailAddress
		{
			// A new MailAddress is built on each access. Its constructor throws when _email is
			// null, empty or malformed.
			get { return new MailAddress(_email, this.NameIntelli); }
		}

		/// <summary>
		/// A description of the user.
		/// </summary>
		public string Description
		{
			get { return _description; }
			set { _description = value; }
		}

		public string CategoryName
		{
			get
			{
				// The setter stores the value as given, so setting "" reads back as the manager's
				// default category.
				if (String.IsNullOrEmpty(_categoryName))
					return WebUserManager.DefaultCategoryName;
				else
					return _categoryName;
			}
			set { _categoryName = value; }
		}


		/// <summary>
		/// The password.
		/// </summary>
		/// <remarks>
		/// This password is saved encrypted.
		/// </remarks>
		public string Password
		{
			// Decrypts on every read. A CryptographicException is logged as a warning and turned
			// into null; other exceptions propagate.
			get
			{
				try
				{
					return StringHelper.DecryptString(_password);
				}
				catch (System.Security.Cryptography.CryptographicException ex)
				{
					Ralvenor.EnterpriseLibrary.Logging.LogCentral.Current.LogWarn("Ignoring CryptographicException while decrypting user's password.", ex);
					return null;
				}
			}
			// The value is encrypted immediately, so _password never holds plain text set through
			// this property.
			set { _password = StringHelper.EncryptString(value); }
		}

		/// <summary>
		/// Determines if this user is active or inactive. If the user is inactive, no
		/// operations are allowed with this user.
		/// </summary>
		/// <remarks>
		/// To approve of an inactive user something has to be changed (e. g. the GUI has to
		/// be completely refreshed).
		/// </remarks>
		public bool IsActive
		{
			get { return _isActive; }
			set { _isActive = value; }
		}

		/// <summary>
		/// Determines if this user represents an Active Directory user.
		/// </summary>
		/// <remarks>
		/// Some properties were copied from the user's Active Directory account. The 
		/// copy is refreshed regularly.
		/// </remarks>
		public bool IsActiveDirectoryUser
		{
			get { return _isActiveDirectoryUser; }
			set
			{
				_isActiveDirectoryUser = value;
			}
		}
		#endregion Properties from DB

		#region Import properties

		public Guid ImportSourceGuid
		{
			get { return _importSourceGuid; }
			set { _importSourceGuid = value; }
		}

		public Guid ImportConfigurationUniqueID
		{
			get { return _importConfigurationUniqueID; }
			set { _importConfigurationUniqueID = value; }
		}

		#endregion Import properties

		#region IComparable Members

		public int CompareTo(object obj)
		{
			// A non-WebUser argument becomes null and therefore compares as -1.
			return CompareTo(obj as WebUser);
		}

		#endregion IComparable Members

		#region IComparable<WebUser> Members

		public int CompareTo(WebUser other)
		{
			// A null argument makes this instance sort before it.
			if (other == null)
				return -1;

			int result = _id.CompareTo(other._id);
			return result;
		}

		public bool Equals(WebUser other)
		{
			return CompareTo(other) == 0;
		}

		#endregion IComparable<WebUser> Members

		#region ICloneable Members

		public object Clone()
		{
			// The clone goes through the constructor and registers its own cache, so it needs
			// disposing like any other instance.
			WebUser result = new WebUser(this.WebProject);
			result.CopyFrom(this);
			return result;
		}

		#endregion ICloneable Members

		#region IActivatableCache Members

		bool IActivatableCache.IsCacheActive
		{
			// Always reports active; the setter ignores its value.
			get
			{
				// always active
				return true;
			}
			set
			{
				// always active
			}
		}

		void IActivatableCache.ClearCache()
		{
			// Resets every memo, so the next authorization query on this user goes to the database
			// again.
			lock (_cacheLock)
			{
				_cacheFor_IsMemberOfGroup.Clear();
				_cacheFor_HasRole.Clear();
				_cacheFor_HasPermissionsOnAnyPage.Clear();
				_cacheFor_IsReleaser.Clear();
				_cacheFor_IsEditor.Clear();
				_cacheFor_IsAdministrator = null;
				_cacheFor_IsWebMaster = null;
			}
		}

		DataCacheManagerStatusInformation IActivatableCache.StatusInformation
		{
			// No status details are reported for this cache.
			get { return null; }
		}
		#endregion IActivatableCache Members
		#region IDataCacheManagerNotification Members

		/// <summary>
		/// Data invalidation notifications are ignored. Memoized answers go away only through
		/// ClearCache, a scavenge or the group methods.
		/// </summary>
		void IDataCacheManagerNotification.OnInvalidatedData(object sender, InvalidatedDataEventArgs args)
		{
		}

		/// <summary>
		/// Clears at most once per _scavengeDelta. If the last clear was at 10:00, a notification
		/// at 10:30 is ignored and one at 11:01 clears the caches. Each clear also advances
		/// _scavengeCount.
		/// </summary>
		void IDataCacheManagerNotification.OnScavenged(object sender, EventArgs args)
		{
			if (_lastScavengeTime + _scavengeDelta < DateTime.Now)
			{
				((IActivatableCache)this).ClearCache();
				_lastScavengeTime = DateTime.Now;
				_scavengeCount++;
			}
		}

		#endregion IDataCacheManagerNotification Members
	}
}
