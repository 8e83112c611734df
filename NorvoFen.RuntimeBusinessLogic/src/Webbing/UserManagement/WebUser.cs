/*
 * Represents one stored user. It loads and saves the user's columns of the User table, manages
 * group membership through UserMemberShip, and checks roles and login credentials. Load records
 * the loaded login name in _initialSamName. Validate compares SamName against it, so the
 * uniqueness query runs only for new or renamed users, and Store resets it after saving. Named
 * settings live in an in-memory dictionary and reach the database only when Flush or Store writes
 * the row. Groups, roles and membership are not kept in fields; each call asks the querier again.
 */
using ZetaShortPaths;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using Newtonsoft.Json;
using NorvoFen.CommonInterfaces;
using NorvoFen.Data;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Base;
using NorvoFen.Data.Abstract;
using Ralvenor.VoyagerLibrary.Data.Caching;
using NorvoFen.RuntimeBase.App;
using NorvoFen.LegacyRuntimeBase.DirectoryServices;
using NorvoFen.RuntimeBase.Model;
using NorvoFen.RuntimeBusinessLogic.Common;
using NorvoFen.RuntimeBusinessLogic.Properties;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using Ralvenor.VoyagerLibrary.Tools;
using Ralvenor.VoyagerLibrary.Tools.Storage;
using Ralvenor.VoyagerLibrary.Tools.Text;
using Resources = NorvoFen.RuntimeBusinessLogic.Properties.Resources;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.UserManagement
{
	public class WebUser : WebEntityBase, IComparable, IComparable<WebUser>, IEquatable<WebUser>, IPersistentPairStorage
	{
		public WebUser(WebProject project)
            : base(project)
		{
		}



		#region Properties

		/// <summary>
		/// Characters that IsValidUserName rejects: brackets, separators, operators, quotes,
		/// slashes, the comma and whitespace. A new array is built on every access.
		/// </summary>
		private static IEnumerable<char> InvalidUserNameCharacters { get { return new[] { '[', ']', ':', ';', '|', '=', '+', '?', '<', '>', '*', '"', '/', ',', ' ', '\t', '\r', '\n' }; } }


		/// <summary>
		/// A user counts as empty, that is not yet stored, while its ID is zero or negative.
		/// Membership methods use this to refuse or return false.
		/// </summary>
		public override bool IsEmpty { get { return _id <= 0; } }

		[JsonIgnore]
		public WebUserGroupCollection Groups
		{
			// Builds a new collection on every access, ordered by group name. An unsaved user, or
			// a null querier, gives an empty collection.
			get
			{
				WebUserGroupCollection groups = new WebUserGroupCollection();

				if (!IsEmpty)
				{
					DataTable dataTable = WebProject.DataQuerier?.ExecuteTable(@"SELECT *
                            FROM [UserGroup] 
                            WHERE [ID] IN
                            (
                                SELECT [UserGroupID]
                                FROM [UserMemberShip]
                                WHERE [UserID]=" + _id + @"
                            )
                            ORDER BY [Name]", new DataCacheInformation(new[] { "UserGroup", "UserMemberShip" }));
					if (dataTable != null)
					{
						foreach (DataRow row in dataTable.Rows)
						{
							WebUserGroup userGroup = new WebUserGroup(WebProject);
							userGroup.Load(row);
							groups.Add(userGroup);
						}
					}
				}

				return groups;
			}
		}


		/// <summary>
		/// Each role property runs a count query through HasRole, so it can change between reads
		/// without the object changing.
		/// </summary>
		[JsonIgnore]
		public bool IsAdministrator { get { return HasRole(UserRole.Administrator); } }

		[JsonIgnore]
		public bool IsWebMaster { get { return HasRole(UserRole.Webmaster); } }

		[JsonIgnore]
		public bool IsShopMaster { get { return HasRole(UserRole.Shop); } }


		public int ID { get { return _id; } }

		public string SamName { get { return _samName; } set { _samName = value; } }

		public string DomainName { get { return _domainName; } set { _domainName = value; } }

		public string Name { get { return _name; } set { _name = value; } }

		/// <summary>
		/// Display name. It falls back to SamName when Name is null, empty or only whitespace.
		/// </summary>
		public string NameIntelli
		{
			get
			{
				if (string.IsNullOrEmpty(_name) || _name.Trim().Length <= 0)
					return _samName;

				return _name;
			}
		}

		public string EMail { get { return _email; } set { _email = value; } }


		public string CategoryName
		{
			// An empty or null stored category reads as WebUserManager.DefaultCategoryName. The
			// raw field is what Store writes.
			get
			{
				if (!string.IsNullOrEmpty(_categoryName))
					return _categoryName;

				return WebUserManager.DefaultCategoryName;
			}
			set
			{
				_categoryName = value;
			}
		}

		[JsonIgnore]
		public string Password
		{
			// Decrypts the stored value on each read. If decryption fails, the
			// CryptographicException is logged as a warning and null is returned.
			get
			{
				try
				{
					return _password.DecryptString(false);
				}
				catch (CryptographicException exception)
				{
					exception.LogWarn("Ignoring CryptographicException while decrypting user's password.");
				}

				return null;
			}
			// Null is stored as an encrypted empty string, so the field is never null after a set.
			set { _password = (value ?? string.Empty).EncryptString(); }
		}


		public bool IsActive { get { return _isActive; } set { _isActive = value; } }

		public bool IsActiveDirectoryUser { get { return _isActiveDirectoryUser; } set { _isActiveDirectoryUser = value; } }

		/// <summary>
		///     For flavoured changes of pages and articles
		/// </summary>
		public Guid ImportSourceGuid { get { return _importSourceGuid; } set { _importSourceGuid = value; } }

		/// <summary>
		///     For flavoured changes of pages and articles
		/// </summary>
		public Guid ImportConfigurationUniqueID { get { return _importConfigurationUniqueID; } set { _importConfigurationUniqueID = value; } }

		#endregion // Properties





		#region IComparable Members

		/// <summary>
		/// Any object that is not a WebUser becomes null, which CompareTo(WebUser) places after
		/// this user.
		/// </summary>
		public int CompareTo(object obj)
		{
			return CompareTo(obj as WebUser);
		}

		/// <summary>
		///     Compares the current object with another object of the same type.
		/// </summary>
		/// <param name="other">An object to compare with this object.</param>
		/// <returns>
		///     A 32-bit signed integer that indicates the relative order of the objects being compared. The return value has
		///     the following meanings: Value Meaning Less than zero This object is less than the other parameter.Zero This object
		///     is equal to other. Greater than zero This object is greater than other.
		/// </returns>
		public int CompareTo(WebUser other)
		{
			// A null other returns -1, so non-null users sort before null. Otherwise users are
			// ordered only by ID.
			if (other == null)
				return -1;
			return _id.CompareTo(other._id);
		}

		/// <summary>Indicates whether the current object is equal to another object of the same type.</summary>
		/// <returns>true if the current object is equal to the <paramref name="other" /> parameter; otherwise, false.</returns>
		/// <param name="other">An object to compare with this object.</param>
		public bool Equals(WebUser other)
		{
			// Equality rests only on ID, so two unsaved users, both with ID 0, are equal.
			return CompareTo(other) == 0;
		}

		#endregion



		#region IPersistentPairStorage Members


		public string[] GetAllNames()
		{
			// Gives an empty array when no settings dictionary exists.
			return ((IEnumerable<string>)_dynamicSettings?.Keys ?? new List<string>()).ToArray();
		}

		/// <summary>
		///     Persists a string-value pair to the database.
		///     If you want to re-use this object or object instance which created this instance of this type
		///     you need to run <see cref="Flush" />. If you are not using this object any more, run Flush().
		/// </summary>
		/// <param name="value">If value is null, pair with the corresponding name gets removed from store.</param>
		public void PersistValue(string name, object value)
		{
			// Null removes the name instead of storing it. Other values are kept as their ToString
			// text in memory until Flush.
			if (value == null)
			{
				DeleteValue(name);
				return;
			}

			string strValue = value.ToString();

			DeleteValue(name);

			if (_dynamicSettings != null)
				_dynamicSettings[name] = strValue;
		}

		/// <summary>
		///     Retrieve the value of a name pair value.
		/// </summary>
		public object RetrieveValue(string name)
		{
			return RetrieveValue(name, null);
		}

		/// <summary>
		///     Retrieve the value of a name pair value using the fallback value.
		/// </summary>
		public object RetrieveValue(string name, object fallBackValue)
		{
			string value;
			// The `!= true` also covers a null dictionary, where the ?. call gives null and the
			// fallback is returned.
			if (_dynamicSettings?.TryGetValue(name, out value) != true)
				return fallBackValue;
			return value;
		}

		/// <summary>
		///     Deletes a value, and its value.
		///     If name is invalid, this method does not have an effect.
		/// </summary>
		public void DeleteValue(string name)
		{
			// A missing name or a null dictionary does nothing.
			if (_dynamicSettings != null && _dynamicSettings.ContainsKey(name))
				_dynamicSettings.Remove(name);
		}




		public void Flush()
		{
			// Saves the whole user, settings included, through Store(StoreInformation.All).
			Store(StoreInformation.All);
		}


		public RetrieveValueDelegate ExternalValueRetriever { get; set; }


		#endregion


		#region BaseMethods

		public override void Load(DataRow row)
		{
			base.Load(row);

			// Reads ID, login name and the always-present columns first. SamName is copied to
			// _initialSamName so Validate can detect a later rename.
			DBHelper.ReadField(out _id, row?["id"]);
			DBHelper.ReadField(out _samName, row["SamName"]);
			_initialSamName = _samName;
			DBHelper.ReadField(out _domainName, row["DomainName"]);
            DBHelper.ReadField(out _email, row["EMail"]);
            DBHelper.ReadField(out _description, row["Description"]);
			DBHelper.ReadField(out _categoryName, row["CategoryName"]);
			DBHelper.ReadField(out _isActive, row["Active"]);
			DBHelper.ReadField(out _isActiveDirectoryUser, row["IsActiveDirectoryUser"]);
			DBHelper.ReadField(out _password, row["Password"]);

			// DynamicSettings, the import GUIDs and Name are read only if the table has those
			// columns. Otherwise the fields keep their current values.
			if (row.Table.Columns.Contains("DynamicSettings"))
			{
				DBHelper.ReadField(out string dynamicSettingsString, row["DynamicSettings"]);
				_dynamicSettings = LoadDynamicSettings(dynamicSettingsString);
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

			// A new UniqueStoreID is written on every store, so each save changes that column.
			row["UniqueStoreID"] = Guid.NewGuid().WriteField();
			row["SamName"] = _samName.WriteField();
			row["DomainName"] = _domainName.WriteField();
            row["EMail"] = _email.WriteField();
            row["Description"] = _description.WriteField();
            row["CategoryName"] = _categoryName.WriteField();
            row["Active"] = _isActive.WriteField();
            row["IsActiveDirectoryUser"] = _isActiveDirectoryUser.WriteField();
            row["Password"] = _password.WriteField();
            // The optional columns are written only when the table has them, mirroring Load.
            if (row.Table.Columns.Contains("DynamicSettings"))
            {
                row["DynamicSettings"] = StoreDynamicSettings(_dynamicSettings).WriteField();
            }
            if (row.Table.Columns.Contains("ImportSourceGuid"))
            {
                row["ImportSourceGuid"] = _importSourceGuid.WriteField();
            }
            if (row.Table.Columns.Contains("ImportConfigurationUniqueID"))
            {
                row["ImportConfigurationUniqueID"] = _importConfigurationUniqueID.WriteField();
            }
            if (row.Table.Columns.Contains("Name"))
            {
                row["Name"] = _name.WriteField();
            }
        }

		public override void Store(StoreInformation storeInformation)
		{
			// In ReadOnlyMode.ReadOnly nothing is written and no error is raised.
			if (WebProject.ReadOnlyMode != ReadOnlyMode.ReadOnly)
			{
				base.Store(storeInformation);

				using IAdoNetUpdater dataUpdater = WebProject.DataQuerier?.CreateUpdater();
				// Opens the user's own row by ID. For an unsaved user the ID is 0.
				dataUpdater?.Open(new DataCacheInformation(new[] { "User" }), "SELECT * FROM [User] WHERE [ID]=" + _id);
				var row = dataUpdater?.CheckGetOrAddNewRow();

				Store(row, storeInformation);

				// _id is passed by ref, so the updater can write the stored ID back.
				// _initialSamName is then set to the saved name, so the next Validate treats it as
				// unchanged.
				dataUpdater?.Update(ref _id, "User");
				_initialSamName = _samName;
			}
		}

		/// <summary>
		/// Deletes the user row and then all memberships of that ID. Read-only mode skips both.
		/// </summary>
		public override void Delete(StoreInformation storeInformation)
		{
			if (WebProject.ReadOnlyMode != ReadOnlyMode.ReadOnly)
			{
				base.Delete(storeInformation);

				WebProject.DataQuerier?.ExecuteNonQuery("DELETE FROM [User] WHERE [ID]=" + _id, new DataCacheInformation(new[] { "User" }));
				WebProject.DataQuerier?.ExecuteNonQuery("DELETE FROM [UserMemberShip] WHERE [UserID]=" + _id, new DataCacheInformation(new[] { "UserMemberShip" }));
			}
		}




		public override bool Validate(bool throwOnInvalid = true)
		{
			if (!base.Validate(throwOnInvalid))
				return false;

			// An empty login name fails first, before the uniqueness query.
			if (string.IsNullOrEmpty(SamName))
			{
				if (throwOnInvalid)
				{
					throw new ValidationException(Resources.EnterUserName);
				}
				return false;
			}

            // Uniqueness is queried only for new users or names that changed apart from case.
            // Renaming "jdoe" to "JDoe" skips it; renaming to "jsmith" looks for an existing
            // active or inactive user with that name.
            if (IsEmpty || !SamName.EqualsNoCase(_initialSamName))
            {
                if (!WebProject.UserManager.GetUserBySamName(_samName, UserRetrieveActiveMode.ActiveAndInactive).IsNullOrEmpty())
                {
					if (throwOnInvalid)
					{
						throw new ValidationException(string.Format(Resources.UserWithLoginNameExists, _samName));
					}

					return false;
				}
            }

			return true;
		}

		#endregion // BaseMethods



		#region Methods

		/// <summary>
		/// Copies every field, ID included, so the target refers to the same stored user. Sources
		/// that are not WebUser only get the base copy.
		/// </summary>
		public override void CopyFrom(WebObjectBase source, StoreInformation storeInformation)
		{
			base.CopyFrom(source, storeInformation);

			if (source is WebUser)
			{
				_id = ((WebUser)source)._id;
				_samName = ((WebUser)source)._samName;
				_initialSamName = ((WebUser)source)._initialSamName;
				_password = ((WebUser)source)._password;
				_domainName = ((WebUser)source)._domainName;
				_email = ((WebUser)source)._email;
				_description = ((WebUser)source)._description;
				_categoryName = ((WebUser)source)._categoryName;
				_isActive = ((WebUser)source)._isActive;
				_isActiveDirectoryUser = ((WebUser)source)._isActiveDirectoryUser;
				_importSourceGuid = ((WebUser)source)._importSourceGuid;
				_importConfigurationUniqueID = ((WebUser)source)._importConfigurationUniqueID;
				_dynamicSettings = new StringStringDictionary(((WebUser)source)._dynamicSettings);
				_name = ((WebUser)source)._name;
			}
		}

		/// <exception cref="ZpRuntimeBusinessLogicException">s</exception>
		public void AddToGroup(WebUserGroup userGroup)
		{
			// Refuses unsaved users. Membership is checked first, so adding a group twice inserts
			// no second row.
			if (IsEmpty)
				throw new ZpRuntimeBusinessLogicException("Cannot add unsaved user to a group.");

			if (!IsMemberOfGroup(userGroup))
			{
				WebProject.DataQuerier?.ExecuteNonQuery(@"INSERT INTO [UserMemberShip]
                        ([UserID], [UserGroupID])
                        VALUES 
                        (" + _id + @", " + userGroup.ID + @")", new DataCacheInformation(new[] { "UserMemberShip" }));
			}
		}

		public bool IsMemberOfGroup(WebUserGroup userGroup)
		{
			// An unsaved user is never a member. Otherwise the result is true when at least one
			// membership row matches.
			if (IsEmpty)
				return false;

			return Convert.ToInt32(WebProject.DataQuerier?.ExecuteValue(@"SELECT COUNT(*)
                                        FROM [UserMemberShip]
                                        WHERE [UserID]=" + _id + @"
                                        AND [UserGroupID]=" + userGroup.ID, new DataCacheInformation(new[] { "UserMemberShip" }))) > 0;
		}

		public void RemoveFromGroup(WebUserGroup userGroup)
		{
			// Refuses unsaved users. Removing a group the user is not in matches no rows.
			if (IsEmpty)
				throw new ZpRuntimeBusinessLogicException("Cannot remove unsaved user from a group.");

			WebProject.DataQuerier?.ExecuteNonQuery(@"DELETE
                    FROM [UserMemberShip]
                    WHERE [UserID]=" + _id + @"
                    AND [UserGroupID]=" + userGroup.ID,
				new DataCacheInformation(new[] { "UserMemberShip" }));
		}

		public bool HasRole(UserRole userRole)
		{
			// True when any of the user's groups has a Role equal to the enum's integer value.
			if (IsEmpty)
				return false;

			return Convert.ToInt32(WebProject.DataQuerier?.ExecuteValue(@"SELECT COUNT(*)
                                        FROM [UserMemberShip]
                                        WHERE [UserID]=" + _id + @"
                                        AND [UserGroupID] IN
                                        (
                                            SELECT [ID]
                                            FROM [UserGroup]
                                            WHERE [Role]=" + (int)userRole + @"
                                        )", new DataCacheInformation(new[] { "UserMemberShip", "UserGroup" }))) > 0;
		}

		public override string ToString()
		{
			return NameIntelli ?? string.Empty;
		}


        public bool CanLogin(string password)
        {
            // Logs the hint from the two-argument overload together with the display name, then
            // returns only the result.
            var canLogin = CanLogin(password, out var additionalHint);
            LogAndTraceHelper.LogInfo($"Result from login check for user „{this}“: {additionalHint}");
            return canLogin;
        }

		/// <summary>
		/// Active Directory users are checked against the configured LDAP server. Everyone else is
		/// checked against the decrypted stored password. The hint is empty on success and says why
		/// otherwise.
		/// </summary>
		public bool CanLogin(string password, out string additionalHint)
		{
			if (IsEmpty)
			{
				additionalHint = Resources.Str_WebUserAdditionalHintUserEmpty;
				return false;
			}

			if (IsActiveDirectoryUser)
			{
				ActiveDirectory ad = new ActiveDirectory(new ActiveDirectoryConfiguration()
				{
					LdapServer = WebProject.SettingsGeneral.ActiveDirectoryUserAuthenticationLdapServer,
					LdapBaseDN = WebProject.SettingsGeneral.ActiveDirectoryUserAuthenticationLdapBaseDn
				});
				// Any exception from the directory lookup is logged and counts as a failed login.
				// Its message becomes the hint.
				try
				{
					ad.GetUserInfoByUserNameAndPassword(SamName, password);
					additionalHint = string.Empty;
					return true;
				}
				catch (Exception exception)
				{
					LogAndTraceHelper.LogError(exception, $"Error retrieving user info for user „{this}“.");
					additionalHint = exception.Message;

					return false;
				}
			}

			// Password can be null after a failed decryption. passwordsEqual treats null and empty
			// alike.
			if (passwordsEqual(Password, password))
			{
				additionalHint = string.Empty;
				return true;
			}

			additionalHint = Resources.Str_WebUserAdditionalHintPasswordWrong;
			return false;
		}



		public static bool IsValidUserName(string userName)
        {
            if (string.IsNullOrEmpty(userName))
				return false;

			// Returns false for null or empty names, and for names with any character from
			// InvalidUserNameCharacters, e.g. "j doe" because of the space.
			var inv = new List<char>(InvalidUserNameCharacters);

			return userName.All(c => !inv.Contains(c));
		}

		/// <summary>
		/// Hashes the UTF-16 bytes of both strings with SHA-256 and compares the two 32-byte hashes
		/// with FixedTimeEquals. The time taken does not depend on where the values differ.
		/// </summary>
		private static bool passwordsEqual(string pw1, string pw2)
		{
			if (string.IsNullOrEmpty(pw1)) pw1 = string.Empty;
			if (string.IsNullOrEmpty(pw2)) pw2 = string.Empty;

			var hash1 = SHA256.HashData(MemoryMarshal.AsBytes(pw1.AsSpan()));
			var hash2 = SHA256.HashData(MemoryMarshal.AsBytes(pw2.AsSpan()));

			return CryptographicOperations.FixedTimeEquals(hash1, hash2);
		}


		/// <summary>
		/// The clone belongs to the given project but copies this user's ID and fields, so storing
		/// it writes to the same user row.
		/// </summary>
		public object Clone(WebProject webProject, StoreInformation storeInformation)
		{
			WebUser theClone = new WebUser(webProject);
			theClone.CopyFrom(this, storeInformation);
			return theClone;
		}
		#endregion // Methods


		#region Members

		private string _categoryName;

		private string _description;

		private string _domainName;

		private string _email;

		private int _id;

		/// <summary>
		/// New users start active.
		/// </summary>
		private bool _isActive=true;

        private string _password;

		private string _samName;

		/// <summary>
		/// Login name as last loaded or stored. It is used only to decide whether Validate must
		/// check for duplicates.
		/// </summary>
		private string _initialSamName;

		private bool _isActiveDirectoryUser;

		private Guid _importSourceGuid;

		private Guid _importConfigurationUniqueID;

		/// <summary>
		/// Starts empty. Load replaces it only when the row has a DynamicSettings column.
		/// </summary>
		private StringStringDictionary _dynamicSettings = new StringStringDictionary();
		private string _name;

		#endregion // Members

	}
}
