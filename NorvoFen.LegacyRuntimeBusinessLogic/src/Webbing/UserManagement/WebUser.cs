/*
 * Represents one row of the [User] table of a web project. It loads from and stores to a DataRow,
 * checks that login names are unique, and answers group, role and page-permission questions by
 * counting rows in the UserMemberShip, UserGroup and Permission tables. It checks logins either
 * against Active Directory or against a locally encrypted password. Answers to the membership
 * questions are memoized in per-instance dictionaries guarded by _cacheLock; the constructor
 * registers the instance with the app cache manager so those memos can be cleared, and dispose or
 * finalization unregisters it. It also acts as a name/value store whose string dictionary is
 * persisted in the DynamicSettings column when the table has one.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Security.Cryptography;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Base;
using Ralvenor.VoyagerLibrary.Data.Caching;
using Ralvenor.VoyagerLibrary.Logging;
using Ralvenor.VoyagerLibrary.Tools;
using Ralvenor.VoyagerLibrary.Tools.Storage;
using NorvoFen.CommonInterfaces;
using NorvoFen.LegacyRuntimeBase.App;
using NorvoFen.LegacyRuntimeBase.Caching;
using NorvoFen.LegacyRuntimeBase.DirectoryServices;
using NorvoFen.LegacyRuntimeBase.Model;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Base;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Misc;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;
using ICloneableExtended = Ralvenor.EnterpriseLibrary.Common.ICloneableExtended;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.UserManagement
{
	/// <summary>
	/// Identity and ordering rest only on _id: CompareTo and Equals compare IDs, so two unsaved
	/// users (both ID 0) compare as equal.
	/// </summary>
	public class WebUser : WebEntityBase, IComparable, IComparable<WebUser>, IEquatable<WebUser>, ICloneableExtended, IActivatableCache,
	                       ISimpleNameValueStorage, IDataCacheManagerNotification, IDisposable, IPersistentPairStorage
	{
		private readonly IRuntimeBusinessLogicHost _host;
		/// <summary>
		/// Null means not yet computed; filled on first read of IsAdministrator and reset to null
		/// by ClearCache.
		/// </summary>
		private bool? _cacheForIsAdministrator;
		private bool? _cacheForIsWebMaster;
		private string _categoryName;
		private string _description;
		private string _domainName;
		private string _email;
		private int _id;

		private Guid _importConfigurationUniqueID;
		private Guid _importSourceGuid;
		private string _initialSamName;
		private bool _isActiveDirectoryUser;
		private string _name;
		private string _password;
		private string _samName;

		/// <summary>
		/// Keyed by the whole flag combination, so Read|EditPage is memoized separately from Read
		/// alone.
		/// </summary>
		private readonly Dictionary<UserPagePermission, bool> _cacheForHasPermissionsOnAnyPage =
			new Dictionary<UserPagePermission, bool>();

		private readonly Dictionary<UserRole, bool> _cacheForHasRole = new Dictionary<UserRole, bool>();
		private readonly Dictionary<int, bool> _cacheForIsEditor = new Dictionary<int, bool>();
		/// <summary>
		/// Keyed by user group ID; false answers are memoized as well as true ones.
		/// </summary>
		private readonly Dictionary<int, bool> _cacheForIsMemberOfGroup = new Dictionary<int, bool>();
		private readonly Dictionary<int, bool> _cacheForIsReleaser = new Dictionary<int, bool>();
		/// <summary>
		/// Guards every memo field; the database queries run while it is held, so concurrent
		/// lookups on one user wait for each other.
		/// </summary>
		private readonly object _cacheLock = new object();
		private StringStringDictionary _dynamicSettings = new StringStringDictionary();
		private bool _isActive = true;

		/// <summary>
		/// Scavenge notifications clear the memos at most once per this interval (one hour).
		/// </summary>
		private static readonly TimeSpan ScavengeDelta = new TimeSpan(1, 0, 0);
		/// <summary>
		/// Starts at MinValue so the first scavenge notification always clears.
		/// </summary>
		private DateTime _lastScavengeTime = DateTime.MinValue;

		public WebUser(IRuntimeBusinessLogicHost host, WebProject webProject)
			:
				base(webProject)
		{
			_host = host;

			// Registration lets the cache manager call ClearCache and OnScavenged; it is paired
			// with SafeUnregisterCache in doDispose.
			AppCacheManager.SafeRegisterCache(host, this);
		}

		private static IEnumerable<char> InvalidUserNameCharacters
		{
			// Characters that make IsValidUserName fail, including space, tab and line breaks; a
			// new array is built on each access.
			get { return new[] {'[', ']', ':', ';', '|', '=', '+', '?', '<', '>', '*', '"', '/', ',', ' ', '\t', '\r', '\n'}; }
		}

		public override bool IsEmpty
		{
			// Unsaved users have ID 0; for them membership and role checks return false and adding
			// to or removing from a group throws.
			get { return _id <= 0; }
		}

		public WebUserGroupCollection Groups
		{
			get
			{
				// A fresh collection is built and queried on every access; nothing is memoized
				// here, and an unsaved user gets an empty list.
				var retList = new WebUserGroupCollection();
				if (!IsEmpty)
				{
					// Selects every group the user belongs to, sorted by name; the cache
					// information names both tables the query reads.
					var dt = WebProject.DataQuerier.ExecuteTable(string.Format(@"SELECT *
							FROM [UserGroup] 
							WHERE [ID] IN
							(
								SELECT [UserGroupID]
								FROM [UserMemberShip]
								WHERE [UserID]={0}
							)
							ORDER BY [Name]",
					                                                       _id),
					                                             new DataCacheInformation("UserGroup", "UserMemberShip"));

					if (dt != null)
					{
						foreach (DataRow row in dt.Rows)
						{
							var ug = new WebUserGroup(_host, WebProject);
							ug.Load(row);
							retList.Add(ug);
						}
					}
				}

				return retList;
			}
		}

		public bool IsAdministrator
		{
			get
			{
				lock (_cacheLock)
				{
					if (_cacheForIsAdministrator == null)
					{
						// Derived from group roles once and kept until the next ClearCache.
						_cacheForIsAdministrator = HasRole(UserRole.Administrator);
					}

					return _cacheForIsAdministrator.Value;
				}
			}
		}

		public bool IsWebMaster
		{
			get
			{
				lock (_cacheLock)
				{
					if (_cacheForIsWebMaster == null)
					{
						_cacheForIsWebMaster = HasRole(UserRole.Webmaster);
					}

					return _cacheForIsWebMaster.Value;
				}
			}
		}

		public StringStringDictionary DynamicSettings
		{
			get { return _dynamicSettings; }
		}

		public int ID
		{
			get { return _id; }
		}

		public string SamName
		{
			get { return _samName; }
			set { _samName = value; }
		}

		public string DomainName
		{
			get { return _domainName; }
			set { _domainName = value; }
		}

		public string Name
		{
			get { return _name; }
			set { _name = value; }
		}

		/// <summary>
		/// This property helps searching the correct caption/name for this user. It will return the
		/// SamName when the Name property is empty - otherwise it will return the Name property.
		/// Be aware that the SamName may also be empty!
		/// </summary>
		public string NameIntelli
		{
			get
			{
				// A whitespace-only name also falls back, e.g. Name "  " returns SamName.
				if (string.IsNullOrEmpty(_name) || _name.Trim().Length <= 0)
				{
					return _samName;
				}

				return _name;
			}
		}

		public string EMail
		{
			get { return _email; }
			set { _email = value; }
		}

		public string CategoryName
		{
			get
			{
				if (!string.IsNullOrEmpty(_categoryName))
				{
					return _categoryName;
				}

				// A null or empty category is reported as the manager's default category.
				return WebUserManager.DefaultCategoryName;
			}
			set { _categoryName = value; }
		}

		public WebUserSettings Settings
		{
			// Returns a new wrapper over this user on every access.
			get { return new WebUserSettings(this); }
		}

		public string Password
		{
			get
			{
				try
				{
					// _password holds the encrypted form and is decrypted on each read; a value
					// that cannot be decrypted yields null with a warning instead of throwing,
					// which CanLogin takes into account.
					return StringHelper.DecryptString(_password);
				}
				catch (CryptographicException x)
				{
					LogCentral.Current.LogWarn("Ignoring CryptographicException while decrypting user's password.", x);
					return null;
				}
			}
			// Only the encrypted form is kept; Load, Store and CopyFrom move that form as is.
			set { _password = StringHelper.EncryptString(value); }
		}

		public bool IsActive
		{
			get { return _isActive; }
			set { _isActive = value; }
		}

		public bool IsActiveDirectoryUser
		{
			get { return _isActiveDirectoryUser; }
			set { _isActiveDirectoryUser = value; }
		}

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

		bool IActivatableCache.IsCacheActive
		{
			// Always reports active; assignments are ignored.
			get { return true; }
			set { }
		}

		/// <summary>
		/// Resets every memo, including the editor and releaser dictionaries, so the next query of
		/// each kind goes to the database.
		/// </summary>
		void IActivatableCache.ClearCache()
		{
			lock (_cacheLock)
			{
				_cacheForIsMemberOfGroup.Clear();
				_cacheForHasRole.Clear();
				_cacheForHasPermissionsOnAnyPage.Clear();
				_cacheForIsReleaser.Clear();
				_cacheForIsEditor.Clear();
				_cacheForIsAdministrator = null;
				_cacheForIsWebMaster = null;
			}
		}

		public int CompareTo(object obj)
		{
			return CompareTo(obj as WebUser);
		}

		public int CompareTo(WebUser other)
		{
			// A null other, and through CompareTo(object) any non-WebUser, yields -1.
			if (other == null)
			{
				return -1;
			}

			// Ordering is by database ID only, not by name.
			int result = _id.CompareTo(other._id);
			return result;
		}

		/// <summary>
		/// Data invalidation notifications are ignored; memos are dropped only by scavenging or an
		/// explicit ClearCache.
		/// </summary>
		void IDataCacheManagerNotification.OnInvalidatedData(object sender, InvalidatedDataEventArgs args)
		{
		}

		void IDataCacheManagerNotification.OnScavenged(object sender, EventArgs args)
		{
			// E.g. last cleared at 10:00: a scavenge at 10:30 does nothing, one at 11:01 clears
			// and moves the mark to 11:01.
			if (_lastScavengeTime + ScavengeDelta < DateTime.Now)
			{
				((IActivatableCache)this).ClearCache();

				_lastScavengeTime = DateTime.Now;
			}
		}

		void IDisposable.Dispose()
		{
			// The finalizer is suppressed because unregistering has already been done here.
			doDispose();
			GC.SuppressFinalize(this);
		}

		public bool Equals(WebUser other)
		{
			// Equal when the IDs are equal, see CompareTo.
			return CompareTo(other) == 0;
		}

		public string[] GetAllNames()
		{
			return _dynamicSettings.Keys.Cast<string>().ToArray();
		}

		public void PersistValue(string name, object value)
		{
			// A null value removes the key instead of storing null.
			if (value == null)
			{
				DeleteValue(name);
				return;
			}

			// Values are stored as their ToString text, so RetrieveValue returns a string:
			// PersistValue("n", 5) then RetrieveValue("n") gives "5".
			string str = value.ToString();

			DeleteValue(name);
			_dynamicSettings[name] = str;
		}

		public object RetrieveValue(string name)
		{
			return RetrieveValue(name, null);
		}

		public object RetrieveValue(string name, object fallBackValue)
		{
			// A missing key returns the fallback, which is null for the one-argument overload.
			if (_dynamicSettings.ContainsKey(name))
			{
				return _dynamicSettings[name];
			}

			return fallBackValue;
		}

		public void DeleteValue(string name)
		{
			if (_dynamicSettings.ContainsKey(name))
			{
				_dynamicSettings.Remove(name);
			}
		}

		public void Flush()
		{
			// Writes the whole user row, not just the settings, and does nothing when the project
			// is read-only.
			Store(StoreInformation.All);
		}

		public RetrieveValueDelegate ExternalValueRetriever { get; set; }

		~WebUser()
		{
			// Makes sure the cache registration is dropped even if Dispose is never called.
			doDispose();
		}

		public override void Load(DataRow row)
		{
			base.Load(row);

			DBHelper.ReadField(out _id, row["id"]);
			DBHelper.ReadField(out _samName, row["SamName"]);
			// Remembers the login name as loaded so Validate can tell whether it was changed.
			_initialSamName = _samName;
			DBHelper.ReadField(out _domainName, row["DomainName"]);
			DBHelper.ReadField(out _email, row["EMail"]);
			DBHelper.ReadField(out _description, row["Description"]);
			DBHelper.ReadField(out _categoryName, row["CategoryName"]);
			DBHelper.ReadField(out _isActive, row["Active"]);
			DBHelper.ReadField(out _isActiveDirectoryUser, row["IsActiveDirectoryUser"]);

			// Read in encrypted form; the Password getter decrypts on demand.
			DBHelper.ReadField(out _password, row["Password"]);

			// Optional columns are read only when present; rows without them keep the current
			// values, e.g. the empty settings dictionary.
			if (row.Table.Columns.Contains("DynamicSettings"))
			{
				string settings;
				DBHelper.ReadField(out settings, row["DynamicSettings"]);

				_dynamicSettings = LoadDynamicSettings(settings);
			}

			if (row.Table.Columns.Contains("ImportSourceGuid"))
			{
				DBHelper.ReadField(out _importSourceGuid, row["ImportSourceGuid"]);
			}

			if (row.Table.Columns.Contains("ImportConfigurationUniqueID"))
			{
				DBHelper.ReadField(out _importConfigurationUniqueID, row["ImportConfigurationUniqueID"]);
			}

			if (row.Table.Columns.Contains("Name"))
			{
				DBHelper.ReadField(out _name, row["Name"]);
			}
		}

		protected override void Store(DataRow row, StoreInformation storeInformation)
		{
			base.Store(row, storeInformation);

			// A new GUID is written on every store.
			row["UniqueStoreID"] = DBHelper.WriteField(Guid.NewGuid());
			row["SamName"] = DBHelper.WriteField(_samName);
			row["DomainName"] = DBHelper.WriteField(_domainName);
			row["EMail"] = DBHelper.WriteField(_email);
			row["Description"] = DBHelper.WriteField(_description);
			row["CategoryName"] = DBHelper.WriteField(_categoryName);
			row["Active"] = DBHelper.WriteField(_isActive);
			row["IsActiveDirectoryUser"] = DBHelper.WriteField(_isActiveDirectoryUser);

			row["Password"] = DBHelper.WriteField(_password);

			if (row.Table.Columns.Contains("DynamicSettings"))
			{
				// The settings dictionary is written in its serialized text form, mirroring
				// LoadDynamicSettings in Load.
				row["DynamicSettings"] = DBHelper.WriteField(StoreDynamicSettings(_dynamicSettings));
			}

			if (row.Table.Columns.Contains("ImportSourceGuid"))
			{
				row["ImportSourceGuid"] = DBHelper.WriteField(_importSourceGuid);
			}

			if (row.Table.Columns.Contains("ImportConfigurationUniqueID"))
			{
				row["ImportConfigurationUniqueID"] = DBHelper.WriteField(_importConfigurationUniqueID);
			}

			if (row.Table.Columns.Contains("Name"))
			{
				row["Name"] = DBHelper.WriteField(_name);
			}
		}

		public override void Store(StoreInformation storeInformation)
		{
			// On a read-only project Store silently does nothing.
			if (!WebProject.IsReadOnly)
			{
				base.Store(storeInformation);

				using (IAdoNetUpdater upd = WebProject.DataQuerier.CreateUpdater())
				{
					// Opens the row for the current _id; _id is passed by reference to Update, so
					// Update can change it, e.g. for a newly inserted row.
					upd.Open(new DataCacheInformation("User"), string.Format("SELECT * FROM [User] WHERE [ID]={0}", _id));

					DataRow row = upd.CheckGetOrAddNewRow();
					Store(row, storeInformation);
					upd.Update(ref _id, "User");

					// Once written, the current login name becomes the baseline that Validate
					// compares against.
					_initialSamName = _samName;
				}
			}
		}

		public override void Delete(StoreInformation storeInformation)
		{
			if (!WebProject.IsReadOnly)
			{
				base.Delete(storeInformation);

				// Removes the user row and then its group memberships; the memos on this instance
				// are not cleared.
				WebProject.DataQuerier.ExecuteNonQuery(string.Format(@"DELETE FROM [User] WHERE [ID]={0}", _id),
				                                       new DataCacheInformation("User"));

				WebProject.DataQuerier.ExecuteNonQuery(string.Format(@"DELETE FROM [UserMemberShip] WHERE [UserID]={0}", _id),
				                                       new DataCacheInformation("UserMemberShip"));
			}
		}

		public override void Validate()
		{
			base.Validate();

			// A login name is required.
			if (string.IsNullOrEmpty(SamName))
			{
				throw new ValidationException(Properties.Resources.Str_WebUser_YouMustEnterAUserName);
			}

			// The uniqueness lookup runs only for new users or when the name changed other than in
			// case, and it counts inactive users too; e.g. renaming "jdoe" to "JDoe" skips the
			// lookup.
			if (IsEmpty || String.Compare(_samName, _initialSamName, StringComparison.OrdinalIgnoreCase) != 0)
			{
				if (!EmptyHelper.IsNullOrEmpty(WebProject.UserManager.GetUserBySamName(_samName, UserRetrieveActiveMode.ActiveAndInactive)))
				{
					throw new ValidationException(string.Format(
						                             Properties.Resources.SR_WebUser_Validate_UserWithTheLoginNameAlreadyExists, _samName));
				}
			}
		}

		public override void CopyFrom(WebObjectBase source, StoreInformation storeInformation)
		{
			base.CopyFrom(source, storeInformation);

			// For a source that is not a WebUser only the base fields are copied.
			WebUser wa = source as WebUser;
			if (wa != null)
			{
				_id = wa._id;
				_samName = wa._samName;
				_initialSamName = wa._initialSamName;
				_password = wa._password;
				_domainName = wa._domainName;
				_email = wa._email;
				_description = wa._description;
				_categoryName = wa._categoryName;
				_isActive = wa._isActive;
				_isActiveDirectoryUser = wa._isActiveDirectoryUser;
				_importSourceGuid = wa._importSourceGuid;
				_importConfigurationUniqueID = wa._importConfigurationUniqueID;

				// Copied into a new dictionary so later edits on either object do not affect the
				// other.
				_dynamicSettings = new StringStringDictionary(wa._dynamicSettings);

				_name = wa._name;
			}
		}

		public void AddToGroup(WebUserGroup userGroup)
		{
			if (IsEmpty)
			{
				throw new Exception("Cannot add unsaved user to a group.");
			}

			lock (_cacheLock)
			{
				// Drops the memo so the check below queries the database instead of trusting an
				// earlier answer.
				_cacheForIsMemberOfGroup.Remove(userGroup.ID);
			}

			if (!IsMemberOfGroup(userGroup))
			{
				WebProject.DataQuerier.ExecuteNonQuery(string.Format(@"INSERT INTO [UserMemberShip]
						([UserID], [UserGroupID])
						VALUES 
						({0}, {1})",
				                                                     _id,
				                                                     userGroup.ID),
				                                       new DataCacheInformation("UserMemberShip"));
				// Drops the memo again so the next IsMemberOfGroup sees the new row.
				lock (_cacheLock)
				{
					_cacheForIsMemberOfGroup.Remove(userGroup.ID);
				}
			}
		}

		public bool IsMemberOfGroup(WebUserGroup userGroup)
		{
			if (IsEmpty)
			{
				return false;
			}

			bool result;
			lock (_cacheLock)
			{
				// Queries only on a memo miss and stores the answer for this group ID.
				if (!(_cacheForIsMemberOfGroup.TryGetValue(userGroup.ID, out result)))
				{
					int count = Convert.ToInt32(WebProject.DataQuerier.ExecuteValue(string.Format(@"SELECT COUNT(*)
									FROM [UserMemberShip]
									WHERE [UserID]={0}
									AND [UserGroupID]={1}",
					                                                                              _id,
					                                                                              userGroup.ID),
					                                                                new DataCacheInformation("UserMemberShip")));

					result = count > 0;
					_cacheForIsMemberOfGroup[userGroup.ID] = result;
				}
			}

			return result;
		}

		public void RemoveFromGroup(WebUserGroup userGroup)
		{
			if (IsEmpty)
			{
				throw new Exception("Cannot remove unsaved user from a group.");
			}

			lock (_cacheLock)
			{
				// No membership check is made first; deleting a row that does not exist changes
				// nothing.
				_cacheForIsMemberOfGroup.Remove(userGroup.ID);
			}

			WebProject.DataQuerier.ExecuteNonQuery(string.Format(@"DELETE
					FROM [UserMemberShip]
					WHERE [UserID]={0}
					AND [UserGroupID]={1}",
			                                                     _id,
			                                                     userGroup.ID),
			                                       new DataCacheInformation("UserMemberShip"));
		}

		public bool HasRole(UserRole userRole)
		{
			if (IsEmpty)
			{
				return false;
			}

			bool result;

			lock (_cacheLock)
			{
				if (!(_cacheForHasRole.TryGetValue(userRole, out result)))
				{
					// Counts memberships in any group whose Role column equals the role's integer
					// value.
					int count = Convert.ToInt32(WebProject.DataQuerier.ExecuteValue(string.Format(@"SELECT COUNT(*)
									FROM [UserMemberShip]
									WHERE [UserID]={0}
									AND [UserGroupID] IN
									(
										SELECT [ID]
										FROM [UserGroup]
										WHERE [Role]={1}
									)",
					                                                                              _id,
					                                                                              (int)userRole),
					                                                                new DataCacheInformation("UserMemberShip",
					                                                                                         "UserGroup")));

					result = _cacheForHasRole[userRole] = count > 0;
				}
			}

			return result;
		}

		public bool HasPermissionsOnAnyPage(UserPagePermission permissions)
		{
			// None or an unsaved user returns false without a query.
			if (IsEmpty || permissions == UserPagePermission.None)
			{
				return false;
			}

			bool result;
			lock (_cacheLock)
			{
				if (!(_cacheForHasPermissionsOnAnyPage.TryGetValue(permissions, out result)))
				{
					// Builds an OR of one column test per requested flag in the order Audience,
					// EditPage, EditPageItems, Read; e.g. Read|EditPage yields "
					// [P_EditPage]=$(true)  OR  [P_Read]=$(true) ".
					string permissionClause = string.Empty;

					if ((permissions & UserPagePermission.Audience) != 0)
					{
						if (!string.IsNullOrEmpty(permissionClause))
						{
							permissionClause += " OR ";
						}

						permissionClause += " [P_Audience]=$(true) ";
					}

					if ((permissions & UserPagePermission.EditPage) != 0)
					{
						if (!string.IsNullOrEmpty(permissionClause))
						{
							permissionClause += " OR ";
						}

						permissionClause += " [P_EditPage]=$(true) ";
					}

					if ((permissions & UserPagePermission.EditPageItems) != 0)
					{
						if (!string.IsNullOrEmpty(permissionClause))
						{
							permissionClause += " OR ";
						}

						permissionClause += " [P_EditPageItem]=$(true) ";
					}

					if ((permissions & UserPagePermission.Read) != 0)
					{
						if (!string.IsNullOrEmpty(permissionClause))
						{
							permissionClause += " OR ";
						}

						permissionClause += " [P_Read]=$(true) ";
					}

					// True when any permission row of any of the user's groups matches at least
					// one requested flag, on any page.
					int count = ConvertHelper.ToInt32(WebProject.DataQuerier.ExecuteValue(string.Format(@"SELECT COUNT(*)
									FROM [Permission]
									WHERE [UserGroupID] IN
									(
										SELECT [UserGroupID]
										FROM [UserMemberShip]
										WHERE [UserID]={0}
									)
									AND ({1})",
					                                                                                    _id,
					                                                                                    permissionClause),
					                                                                      new DataCacheInformation(
					                                                                      	"Permission",
					                                                                      	"UserMemberShip")));

					result = _cacheForHasPermissionsOnAnyPage[permissions] = count > 0;
				}
			}

			return result;
		}

		public override string ToString()
		{
			return NameIntelli;
		}

		public bool CanLogin(string password)
		{
			string additionalHintDiscarded;
			bool result = CanLogin(password, out additionalHintDiscarded);

			// The hint is empty on success and holds the reason on failure.
			LogCentral.Current.LogInfo(string.Format("Result from login check for user '{0}': {1}", this, additionalHintDiscarded));
			return result;
		}

		public bool CanLogin(string password, out string additionalHint)
		{
			if (IsEmpty)
			{
				additionalHint = Properties.Resources.Str_WebUserAdditionalHintUserEmpty;
				return false;
			}

			// Active Directory users are checked against the configured LDAP server with SamName;
			// the local password is ignored, and any exception counts as failure with its message
			// returned as the hint.
			if (IsActiveDirectoryUser)
			{
				var activeDirectoryConfiguration = new ActiveDirectoryConfiguration
				                                   	{
				                                   		LdapServer = WebProject.SettingsGeneral.ActiveDirectoryUserAuthenticationLdapServer,
				                                   		LdapBaseDN = WebProject.SettingsGeneral.ActiveDirectoryUserAuthenticationLdapBaseDn
				                                   	};

				var activeDirectory = new ActiveDirectory(activeDirectoryConfiguration);

				try
				{
					activeDirectory.GetUserInfoByUserNameAndPassword(SamName, password);
					additionalHint = string.Empty;
					return true;
				}
				catch (Exception x)
				{
					LogCentral.Current.LogError(string.Format("Error retrieving user info for user '{0}'.", this), x);

					additionalHint = x.Message;
					return false;
				}
			}

			// A null result means decryption failed; then login is refused unless the encrypted
			// value itself is empty, so a broken stored password never matches an empty input.
			string storedPassword = Password;
			if ((storedPassword != null || string.IsNullOrEmpty(_password)) && passwordsEqual(storedPassword, password))
			{
				additionalHint = string.Empty;
				return true;
			}

			additionalHint = Properties.Resources.Str_WebUserAdditionalHintPasswordWrong;
			return false;
		}

		public static bool IsValidUserName(string userName)
		{
			if (string.IsNullOrEmpty(userName))
			{
				return false;
			}

			// Null or empty is invalid, as is any listed character; e.g. "j doe" fails because of
			// the space.
			var inv = new List<char>(InvalidUserNameCharacters);

			return userName.All(c => !inv.Contains(c));
		}

		private void doDispose()
		{
			AppCacheManager.SafeUnregisterCache(_host, this);
		}

		private static bool passwordsEqual(string pw1, string pw2)
		{
			// Null and empty count as the same password; the final comparison is ordinal and
			// case-sensitive.
			if (string.IsNullOrEmpty(pw1))
			{
				pw1 = string.Empty;
			}

			if (string.IsNullOrEmpty(pw2))
			{
				pw2 = string.Empty;
			}

			return pw1 == pw2;
		}

		public object Clone(WebProject webProject, StoreInformation storeInformation)
		{
			// The copy has the same host and ID, so it refers to the same database row within the
			// given project, and it starts with empty memos.
			var result = new WebUser(_host, webProject);
			result.CopyFrom(this, storeInformation);

			return result;
		}
	}
}
