/*
 * Reads the users and user groups of a web project from the [User], [UserGroup] and
 * [UserMembership] tables through the project's DataQuerier, and turns each returned row into a
 * WebUser or WebUserGroup by calling Load. Lookups by SamName can be answered from an in-memory
 * list, which the application cache manager switches on and off through IActivatableCache; every
 * other lookup goes to the querier. The constructor registers the instance with that cache
 * manager, and Dispose or the finalizer unregisters it. ImportFromActiveDirectory first creates or
 * updates groups and then users from a directory server. After that, and only if enabled, it
 * deactivates users that have vanished, removes memberships that are gone, and adds current
 * memberships, in that order.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Common.IO;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Base;
using Ralvenor.VoyagerLibrary.Data.Caching;
using Ralvenor.VoyagerLibrary.Logging;
using NorvoFen.CommonInterfaces;
using NorvoFen.LegacyRuntimeBase.Caching;
using NorvoFen.LegacyRuntimeBase.DirectoryServices;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Base;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects.Settings;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.UserManagement
{
	public class WebUserManager : WebManagerBase, IActivatableCache, IDataCacheManagerNotification, IDisposable
	{
		#region *** class WebUserManagerCache ***

		/// <summary>
		/// Holds the users loaded by GetUserBySamName. Add does not check for duplicates and the
		/// list has no size limit; it is only read or written under _cacheLock.
		/// </summary>
		private class WebUserManagerCache
		{
			private readonly List<WebUser> _cachedItems = new List<WebUser>();

			public void Add(WebUser item)
			{
				_cachedItems.Add(item);
			}

			public void Clear()
			{
				_cachedItems.Clear();
			}

			/// <summary>
			/// Returns the first cached user with an equal SamName. With OnlyActive, inactive
			/// entries are skipped, so a cached inactive user is not returned and the caller falls
			/// through to a database query.
			/// </summary>
			public WebUser FindBySamName(string samName, UserRetrieveActiveMode activeMode)
			{
				return _cachedItems.Find(
					item => (item.SamName == samName) && ((activeMode == UserRetrieveActiveMode.ActiveAndInactive) || (item.IsActive)));
			}
		}

		#endregion

		/// <summary>
		/// One hour: the minimum gap between two cache clears triggered by OnScavenged.
		/// </summary>
		private static readonly TimeSpan ScavengeDelta = new TimeSpan(1, 0, 0);
		private readonly IRuntimeBusinessLogicHost _host;
		/// <summary>
		/// A null value means caching is off and a non-null instance means it is on; IsCacheActive
		/// derives its value from this field alone.
		/// </summary>
		private WebUserManagerCache _cacheForUsers = null;
		/// <summary>
		/// Guards the replacement, clearing and use of _cacheForUsers.
		/// </summary>
		private readonly object _cacheLock = new object();
		/// <summary>
		/// Starting at MinValue makes sure the first scavenge notification always clears the cache.
		/// </summary>
		private DateTime _lastScavengeTime = DateTime.MinValue;

		public WebUserManager(IRuntimeBusinessLogicHost host, WebProject webProject) :
			base(webProject)
		{
			_host = host;
			// Registering lets the cache manager toggle and clear this cache; doDispose undoes it.
			AppCacheManager.SafeRegisterCache(_host, this);
		}

		public static string DefaultCategoryName
		{
			get { return Properties.Resources.Str_WebUserManager_DefaultCategoryName; }
		}

		#region *** IActivatableCache implementation ***

		/// <summary>
		/// Turning the cache on creates a fresh empty list and turning it off discards the list.
		/// Setting the value it already has leaves the current contents in place.
		/// </summary>
		bool IActivatableCache.IsCacheActive
		{
			get { return (_cacheForUsers != null); }
			set
			{
				if (((IActivatableCache)this).IsCacheActive != value)
				{
					lock (_cacheLock)
					{
						_cacheForUsers = value ? new WebUserManagerCache() : null;
					}
				}
			}
		}

		void IActivatableCache.ClearCache()
		{
			lock (_cacheLock)
			{
				if (((IActivatableCache)this).IsCacheActive)
				{
					_cacheForUsers.Clear();
				}
			}
		}

		/// <summary>
		/// Data-invalidation events are ignored; cached users are only dropped by ClearCache, by a
		/// qualifying scavenge, or by switching the cache off.
		/// </summary>
		void IDataCacheManagerNotification.OnInvalidatedData(object sender, InvalidatedDataEventArgs args)
		{
		}

		void IDataCacheManagerNotification.OnScavenged(object sender, EventArgs args)
		{
			// Example: if the last clear happened at 10:00, a scavenge at 10:30 does nothing,
			// while one at 11:01 clears the cache and records 11:01.
			if (_lastScavengeTime + ScavengeDelta < DateTime.Now)
			{
				((IActivatableCache)this).ClearCache();
				_lastScavengeTime = DateTime.Now;
			}
		}

		#endregion

		#region IDisposable Members

		void IDisposable.Dispose()
		{
			doDispose();
			// The finalizer is suppressed so that unregistration is not run a second time on this
			// path.
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Covers instances that are never disposed, so the registration is still removed.
		/// </summary>
		~WebUserManager()
		{
			doDispose();
		}

		private void doDispose()
		{
			AppCacheManager.SafeUnregisterCache(_host, this);
		}

		#endregion


		/// <summary>
		/// Returns null for a null or empty name or when no row matches. When caching is on, a hit
		/// returns the same shared WebUser instance to every caller. The whole lookup, including
		/// the database query, runs under the lock, so concurrent callers are serialized.
		/// </summary>
		public WebUser GetUserBySamName(string samName, UserRetrieveActiveMode activeMode)
		{
			if (string.IsNullOrEmpty(samName))
			{
				return null;
			}
			else
			{
				DataRow row;
				WebUser user;

				lock (_cacheLock)
				{
					if (((IActivatableCache)this).IsCacheActive)
					{
						WebUser cachedItem = _cacheForUsers.FindBySamName(samName, activeMode);
						if (cachedItem != null)
						{
							return cachedItem;
						}
					}

					// Only OnlyActive adds the [Active] condition; any other mode matches the name
					// whatever the active flag is.
					if (activeMode == UserRetrieveActiveMode.OnlyActive)
					{
						row = WebProject.DataQuerier.ExecuteRow(@"SELECT *
							FROM [User] 
							WHERE [SamName]=@Name AND [Active]=$(true)",
							WebProject.DataQuerier.CreateParameterCollection(
								WebProject.DataQuerier.CreateParameter("@Name", samName)),
							new DataCacheInformation(new[] { "User" }));
					}
					else
					{
						row = WebProject.DataQuerier.ExecuteRow(@"SELECT *
							FROM [User] 
							WHERE [SamName]=@Name",
							WebProject.DataQuerier.CreateParameterCollection(
								WebProject.DataQuerier.CreateParameter("@Name", samName)),
							new DataCacheInformation(new[] { "User" }));
					}
					if (row == null)
					{
						return null;
					}
					user = new WebUser(_host, WebProject);
					user.Load(row);

					// A user fetched with ActiveAndInactive is cached too; if that user is active,
					// it can later satisfy an OnlyActive lookup straight from the cache.
					if (((IActivatableCache)this).IsCacheActive)
					{
						_cacheForUsers.Add(user);
					}
				}

				return user;
			}
		}

		/// <summary>
		/// Ids of zero or below return null without a query. This path never uses the in-memory
		/// cache, so each call builds a new WebUser.
		/// </summary>
		public WebUser GetUserByID(int id)
		{
			if (id <= 0)
			{
				return null;
			}
			else
			{
				DataRow row = WebProject.DataQuerier.ExecuteRow(@"SELECT *
					FROM [User] 
					WHERE [ID]=@ID",
					WebProject.DataQuerier.CreateParameterCollection(
						WebProject.DataQuerier.CreateParameter("@ID", id)),
					new DataCacheInformation(new[] { "User" }));
				if (row == null)
				{
					return null;
				}
				else
				{
					WebUser user = new WebUser(_host, WebProject);
					user.Load(row);

					return user;
				}
			}
		}

		/// <summary>
		/// Matches the Guid as text in "D" format, for example 8-4-4-4-12 hex digits with hyphens,
		/// so stored values must use the same format. The import uses this to find a user it
		/// created earlier.
		/// </summary>
		private WebUser GetUserByImportSourceID(Guid guid)
		{
			DataRow row = WebProject.DataQuerier.ExecuteRow(@"SELECT *
				FROM [User] 
				WHERE [ImportSourceGuid]=@Guid",
				WebProject.DataQuerier.CreateParameterCollection(
					WebProject.DataQuerier.CreateParameter("@Guid", guid.ToString("D"))),
				new DataCacheInformation(new[] { "User" }));
			if (row == null)
			{
				return null;
			}
			else
			{
				WebUser user = new WebUser(_host, WebProject);
				user.Load(row);

				return user;
			}
		}

		private WebUserGroup GetUserGroupByImportSourceID(Guid guid)
		{
			DataRow row = WebProject.DataQuerier.ExecuteRow(@"SELECT *
				FROM [UserGroup] 
				WHERE [ImportSourceGuid]=@Guid",
				WebProject.DataQuerier.CreateParameterCollection(
					WebProject.DataQuerier.CreateParameter("@Guid", guid.ToString("D"))),
				new DataCacheInformation(new[] { "UserGroup" }));
			if (row == null)
			{
				return null;
			}
			else
			{
				WebUserGroup group = new WebUserGroup(_host, WebProject);
				group.Load(row);

				return group;
			}
		}

		/// <summary>
		/// Unlike GetUserByID, there is no check on the id; a non-positive id simply runs the
		/// query.
		/// </summary>
		public WebUserGroup GetUserGroupByID(int userGroupID)
		{
			DataRow row = WebProject.DataQuerier.ExecuteRow(@"SELECT *
				FROM [UserGroup] 
				WHERE [ID]=@ID",
				WebProject.DataQuerier.CreateParameterCollection(
					WebProject.DataQuerier.CreateParameter("@ID", userGroupID)),
				new DataCacheInformation(new[] { "UserGroup" }));
			if (row == null)
			{
				return null;
			}
			else
			{
				WebUserGroup group = new WebUserGroup(_host, WebProject);
				group.Load(row);

				return group;
			}
		}

		public WebUserCollection GetAllUsers(UserRetrieveActiveMode activeMode)
		{
			// OnlyActive inserts a WHERE clause; any other mode leaves the placeholder empty and
			// lists all users, ordered by SamName in both cases.
			string activeModeStr = (activeMode == UserRetrieveActiveMode.OnlyActive) ? "WHERE [Active]=$(true)" : string.Empty;

			string query = string.Format(@"SELECT *
					FROM [User] 
					{0}
					ORDER BY [SamName]", activeModeStr);

			DataTable table = WebProject.DataQuerier.ExecuteTable(query,
				 new DataCacheInformation(new[] { "User" }));

			// An empty collection, not null, is returned when the querier gives no table.
			WebUserCollection users = new WebUserCollection();
			if (table != null)
			{
				foreach (DataRow row in table.Rows)
				{
					WebUser user = new WebUser(_host, WebProject);
					user.Load(row);

					users.Add(user);
				}
			}

			return users;
		}

		/// <summary>
		/// The default category name is always included, even if no user has it. Null or empty
		/// names are skipped and the HashSet drops duplicates. The list is sorted again in memory
		/// because the default name is added outside the SQL ordering.
		/// </summary>
		public string[] GetAllDistinctUserCategoryNames()
		{
			DataTable table = WebProject.DataQuerier.ExecuteTable(@"SELECT DISTINCT ([CategoryName])
				FROM [User] 
				ORDER BY [CategoryName]",
				 new DataCacheInformation(new[] { "User" }));

			HashSet<string> result = new HashSet<string>();
			result.Add(DefaultCategoryName);
			if (table != null)
			{
				string categoryName;
				foreach (DataRow row in table.Rows)
				{
					DBHelper.ReadField(out categoryName, row["CategoryName"]);
					if (!string.IsNullOrEmpty(categoryName))
					{
						result.Add(categoryName);
					}
				}
			}

			List<string> resultAsList = result.ToList();
			resultAsList.Sort();
			return resultAsList.ToArray();
		}

		/// <summary>
		/// Same rules as the overload without a group, limited to members of the group. The group's
		/// ID is formatted straight into the SQL, and passing a null group throws when ID is read.
		/// </summary>
		public IEnumerable<string> GetAllDistinctUserCategoryNames(WebUserGroup group)
		{
			DataTable table = WebProject.DataQuerier.ExecuteTable(string.Format(@"SELECT DISTINCT ([CategoryName])
					FROM [User] 
					WHERE [ID] IN
					(
						SELECT [UserID]
						FROM [UserMembership]
						WHERE [UserGroupID]={0}
					)
					ORDER BY [CategoryName]", group.ID),
				 new DataCacheInformation(new[] { "User", "UserMembership" }));

			HashSet<string> result = new HashSet<string>();
			result.Add(DefaultCategoryName);
			if (table != null)
			{
				string categoryName;
				foreach (DataRow row in table.Rows)
				{
					DBHelper.ReadField(out categoryName, row["CategoryName"]);
					if (!string.IsNullOrEmpty(categoryName))
					{
						result.Add(categoryName);
					}
				}
			}

			List<string> resultAsList = result.ToList();
			resultAsList.Sort();
			return resultAsList.ToArray();
		}

		/// <summary>
		/// Same rules as the user version, applied to the CategoryName column of [UserGroup].
		/// </summary>
		public string[] GetAllDistinctUserGroupCategoryNames()
		{
			DataTable table = WebProject.DataQuerier.ExecuteTable(@"SELECT DISTINCT ([CategoryName])
				FROM [UserGroup] 
				ORDER BY [CategoryName]",
				 new DataCacheInformation(new[] { "UserGroup" }));

			HashSet<string> result = new HashSet<string>();
			result.Add(DefaultCategoryName);
			if (table != null)
			{
				string categoryName;
				foreach (DataRow row in table.Rows)
				{
					DBHelper.ReadField(out categoryName, row["CategoryName"]);
					if (!string.IsNullOrEmpty(categoryName))
					{
						result.Add(categoryName);
					}
				}
			}

			List<string> resultAsList = result.ToList();
			resultAsList.Sort();
			return resultAsList.ToArray();
		}

		public WebUserGroupCollection GetAllUserGroups()
		{
			DataTable table = WebProject.DataQuerier.ExecuteTable(@"SELECT *
				FROM [UserGroup] 
				ORDER BY [Name]",
				 new DataCacheInformation(new[] { "UserGroup" }));

			WebUserGroupCollection groups = new WebUserGroupCollection();
			if (table != null)
			{
				foreach (DataRow row in table.Rows)
				{
					WebUserGroup group = new WebUserGroup(_host, WebProject);
					group.Load(row);

					groups.Add(group);
				}
			}

			return groups;
		}

		public int GetAllUserGroupCount()
		{
			int count = ConvertHelper.ToInt32(
				WebProject.DataQuerier.ExecuteValue(@"SELECT COUNT (*)
				FROM [UserGroup]",
				new DataCacheInformation(new[] { "UserGroup" })));
			return count;
		}

		/// <summary>
		/// activeModeStr fills both {0} slots, so OnlyActive filters both users and groups on
		/// [Active]. The role is inserted as its integer value; for example, a role with value 2
		/// gives [Role]=2.
		/// </summary>
		public IEnumerable<WebUser> GetUsersByRole(UserRole userRole, UserRetrieveActiveMode activeMode)
		{
			string activeModeStr = (activeMode == UserRetrieveActiveMode.OnlyActive) ? "[Active]=$(true) AND" : string.Empty;

			string query = string.Format(@"SELECT * 
				FROM [User] 
				WHERE
				{0}
				[ID] IN 
				(
					SELECT [UserID]
					FROM [UserMemberShip]
					WHERE [UserGroupID] IN
					(
						SELECT [ID] 
						FROM [UserGroup]
						WHERE 
						{0}
						[Role]={1}
					)
				)
				ORDER BY [SamName]", activeModeStr, (int)userRole);

			DataTable table = WebProject.DataQuerier.ExecuteTable(query,
				 new DataCacheInformation(new[] { "User", "UserGroup", "UserMemberShip" }));

			WebUserCollection users = new WebUserCollection();
			if (table != null)
			{
				foreach (DataRow row in table.Rows)
				{
					WebUser user = new WebUser(_host, WebProject);
					user.Load(row);

					users.Add(user);
				}
			}

			return users;
		}

		#region *** Active Directory Import ***

		/// <summary>
		/// Cancellation is checked before each item in every loop, so a run that stops part-way
		/// keeps everything stored up to that point.
		/// </summary>
		public void ImportFromActiveDirectory(ActiveDirectoryImportConfiguration configuration, Cancelable progress, StoreInformation storeInformation)
		{
			ActiveDirectory adServer = configuration.ActiveDirectory;

			//
			// Import groups
			//

			foreach (Guid groupGuid in configuration.GetEffectiveGroupIDsToImport(adServer))
			{
				CancelHelper.CheckThrowCancel(progress, null);

				ADGroupInfo adGroup = adServer.GetGroupInfoByGuid(groupGuid);
				if (adGroup != null)
				{
					// Reuses the group created by an earlier import with the same Guid, otherwise
					// makes a new one. Name and state are overwritten on every run.
					WebUserGroup group = GetUserGroupByImportSourceID(adGroup.Guid) ?? new WebUserGroup(_host, WebProject);
					group.Name = adGroup.SamName;
					group.IsActive = true;
					group.ImportSourceGuid = adGroup.Guid;
					group.ImportConfigurationUniqueID = configuration.UniqueID;
					group.Store(storeInformation);
				}
			}

			//
			// Import user
			//

			foreach (Guid userGuid in configuration.GetEffectiveUserIDsToImport(adServer))
			{
				CancelHelper.CheckThrowCancel(progress, null);

				ADUserInfo adUser = adServer.GetUserInfoByGuid(userGuid);
				if (adUser != null)
				{
					// Same match-or-create rule as for groups, so repeated imports update existing
					// users rather than duplicating them.
					WebUser user = GetUserByImportSourceID(adUser.Guid) ?? new WebUser(_host, WebProject);

					user.SamName = adUser.SamName;
					user.IsActive = true;
					user.ImportSourceGuid = adUser.Guid;
					user.ImportConfigurationUniqueID = configuration.UniqueID;
					user.IsActiveDirectoryUser = true;

					user.EMail = adUser.EMail;
					user.Name = adUser.Name;
					user.DomainName = configuration.LoginDomainName;

					user.Store(storeInformation);
				}
			}

			//
			// Deactivate these users, which aren't found in AD anymore
			//

			if (configuration.DeactivateNotFoundUsers)
			{
				// Only AD users imported by this configuration are checked; a user whose Guid no
				// longer resolves is marked inactive, not deleted.
				WebUserCollection allUsers = this.GetAllUsers(UserRetrieveActiveMode.ActiveAndInactive);
				if (allUsers != null)
				{
					foreach (WebUser user in allUsers)
					{
						CancelHelper.CheckThrowCancel(progress, null);

						if (user.IsActiveDirectoryUser && (user.ImportConfigurationUniqueID == configuration.UniqueID))
						{
							ADUserInfo adUser = adServer.GetUserInfoByGuid(user.ImportSourceGuid);
							if (adUser == null)
							{
								LogCentral.Current.LogInfo(string.Format("User '{0}' not (anymore) found in AD. Deactivating user.", user));
								user.IsActive = false;
								user.Store(storeInformation);
							}
						}
					}
				}
			}

			//
			// Remove now broken connections between users and groups
			//
			if (configuration.DisconnectUsersFromNonMemberGroups)
			{
				// Checks every AD user still found, from any configuration. A group whose Guid no
				// longer resolves yields a null adGroup, so IsAdUserMemberOfAdGroup returns false
				// and the user is removed from that group.
				WebUserCollection allUsers = this.GetAllUsers(UserRetrieveActiveMode.ActiveAndInactive);
				if (allUsers != null)
				{
					foreach (WebUser user in allUsers)
					{
						CancelHelper.CheckThrowCancel(progress, null);

						if (user.IsActiveDirectoryUser)
						{
							ADUserInfo adUser = adServer.GetUserInfoByGuid(user.ImportSourceGuid);
							if (adUser != null)
							{
								WebUserGroupCollection groups = user.Groups;
								if (groups != null)
								{
									foreach (WebUserGroup group in groups)
									{
										if (group.IsActiveDirectoryGroup)
										{
											ADGroupInfo adGroup = adServer.GetGroupInfoByGuid(group.ImportSourceGuid);

											if (!IsAdUserMemberOfAdGroup(adUser, adGroup))
											{
												LogCentral.Current.LogInfo(string.Format("User '{0}' is no (more) member of group '{1}'. Removing from group.", user, group));
												user.RemoveFromGroup(group);
											}
										}
									}
								}
							}
						}
					}
				}
			}

			//
			// Connect users with groups
			//
			if (configuration.ConnectUsersWithGroups)
			{
				// Calls AddToGroup for each imported group matching one of the user's parent-group
				// Guids, without first checking existing membership. Parent groups that were never
				// imported are skipped.
				WebUserCollection allUsers = this.GetAllUsers(UserRetrieveActiveMode.ActiveAndInactive);
				if (allUsers != null)
				{
					foreach (WebUser user in allUsers)
					{
						CancelHelper.CheckThrowCancel(progress, null);

						if (user.IsActiveDirectoryUser)
						{
							ADUserInfo adUser = adServer.GetUserInfoByGuid(user.ImportSourceGuid);
							if (adUser != null)
							{
								ADGroupInfo[] parentGroupsEx = adUser.ParentGroupsEx;
								if (parentGroupsEx != null)
								{
									foreach (ADGroupInfo adParentGroup in parentGroupsEx)
									{
										WebUserGroup group = GetUserGroupByImportSourceID(adParentGroup.Guid);
										if (group != null)
										{
											LogCentral.Current.LogInfo(string.Format("Adding user '{0}' to group '{1}'.", user, group));
											user.AddToGroup(group);
										}
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Membership is a Guid match within the user's ParentGroupsEx; a null user, null group or
		/// null list gives false.
		/// </summary>
		private static bool IsAdUserMemberOfAdGroup(ADUserInfo adUser, ADGroupInfo adGroup)
		{
			if ((adUser == null) || (adGroup == null))
			{
				return false;
			}
			else
			{
				ADGroupInfo[] parentGroupsEx = adUser.ParentGroupsEx;
				if (parentGroupsEx != null)
				{
					return
						parentGroupsEx.Any(
							adGroupInfo => (adGroupInfo.Guid == adGroup.Guid));
				}
				return false;
			}
		}

		#endregion
	}
}
