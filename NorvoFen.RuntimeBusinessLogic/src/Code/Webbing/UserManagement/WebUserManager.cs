/*
 * Loads a web project's users and user groups from the User, UserGroup and UserMembership tables
 * through the project's DataQuerier, turning each returned row into a WebUser or WebUserGroup with
 * Load. Lookups by SamName can be served from an optional in-memory user list, which the
 * application cache manager switches on and off through IActivatableCache, and which is guarded by
 * _cacheLock. That list is emptied on ClearCache, or on a scavenge notification when more than an
 * hour has passed since the last such clear. ImportFromActiveDirectory stores groups first and
 * users second, then runs up to three optional passes that deactivate users, disconnect them from
 * groups or connect them to groups. WebUserCollection is an ArrayList with a typed indexer for the
 * user lists returned here.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Data;
using Zeta.EnterpriseLibrary.Data;
using Zeta.EnterpriseLibrary.Data.Caching;
using Zeta.EnterpriseLibrary.Logging;
using Zeta.EnterpriseLibrary.Common;
using Zeta.EnterpriseLibrary.Common.IO;
using Zeta.EnterpriseLibrary.Tools.DirectoryServices;
using NorvoFen.RuntimeBase.Code.Caching;
using NorvoFen.RuntimeBusinessLogic.Code.AppHost;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Managers;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Projects.Settings;
using NorvoFen.RuntimeBusinessLogic.Properties;

namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.UserManagement
{
    /// <summary>
    /// Registers itself with the application cache manager on construction and unregisters in
    /// Dispose or the finalizer, so each instance should be disposed when its project is done with
    /// it.
    /// </summary>
    public class WebUserManager : WebManagerBase, IActivatableCache, IDataCacheManagerNotification, IDisposable
    {
        #region Fields (3)

        // (readonly)
        private static readonly TimeSpan _scavengeDelta = new TimeSpan(1, 0, 0);

        // IDataCacheManagerNotification
        private int _scavengeCount;

        // IDataCacheManagerNotification
        private DateTime _lastScavengeTime = DateTime.MinValue;

        #endregion Fields

        #region Constructors (1)

        /// <summary>
        /// The base WebManagerBase supplies WebProject, whose DataQuerier runs every query in this
        /// class.
        /// </summary>
        public WebUserManager(WebProject webProject)
            : base(webProject)
        {
            // Registration lets the application cache manager drive the explicit IActivatableCache
            // and IDataCacheManagerNotification members below; doDispose undoes it.
            Host.Current.ApplicationCacheManager.RegisterCache(this);
        }

        #endregion Constructors

        #region Destructors (1)

        /// <summary>
        /// Unregisters the cache even when Dispose was never called.
        /// </summary>
        ~WebUserManager()
        {
            doDispose();
        }

        #endregion Destructors

        #region Public properties (2)

        /// <summary>
        /// Always added to the category name lists below, so it appears even when no row uses it.
        /// </summary>
        public static string DefaultCategoryName
        {
            get { return Resources.Str_WebUserManager_DefaultCategoryName; }
        }

        // IActivatableCache
        bool IActivatableCache.IsCacheActive
        {
            // The cache counts as active exactly when the list object exists; _cacheForUsers
            // starts null, so caching is off until this is set to true.
            get { return _cacheForUsers != null; }
            // Setting the current value again does nothing, so turning the cache on twice keeps
            // the users already cached; switching on starts with an empty list and switching off
            // drops every cached user.
            set
            {
                if ((this as IActivatableCache).IsCacheActive != value)
                {
                    // Swapped under _cacheLock, the same lock that GetUserBySamName and ClearCache
                    // hold while they read _cacheForUsers.
                    lock (_cacheLock)
                        _cacheForUsers = value ? new WebUserManagerCache(this) : null;
                }
            }
        }

        #endregion Public properties

        #region Public methods (7)

        // (static)
        public static bool AreUsersInSameGroupWithRole(WebUser userA, WebUser userB, UserRole role)
        {
            // Compares every group ID of one user with every group ID of the other and stops at
            // the first match. Example: groups with the role of A are {3, 7} and of B are {7}, so
            // the match on 7 returns true. If either user has no such group, the result is false.
            WebUserGroupCollection groupsA = userA.GetGroupsWithRole(role);
            WebUserGroupCollection groupsB = userB.GetGroupsWithRole(role);
            foreach (WebUserGroup groupA in groupsA)
            {
                foreach (WebUserGroup groupB in groupsB)
                {
                    if (groupA.ID == groupB.ID)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Unregisters from the cache manager.
        /// </summary>
        public void Dispose()
        {
            doDispose();
            // The finalizer only repeats doDispose, so it is skipped once Dispose has run.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Bypasses the in-memory user cache and always queries the database.
        /// </summary>
        public WebUser GetUserByID(int id)
        {
            // An ID of 0 or less returns null without running a query.
            if (id <= 0)
                return null;
            // The ID is passed as the parameter @ID, and "User" is given as the
            // DataCacheInformation for the result.
            DataRow row = WebProject.DataQuerier.ExecuteRow(
                        "SELECT *\r\n" +
					    "FROM [User] \r\n" +
					    "WHERE [ID]=@ID",
                        WebProject.DataQuerier.CreateParameterCollection(
                        WebProject.DataQuerier.CreateParameter("@ID", id)
                        ),
                        new DataCacheInformation("User"));
            // No matching row gives null rather than an exception.
            if (row == null)
                return null;
            WebUser result = new WebUser(WebProject);
            result.Load(row);
            return result;
        }

        /// <summary>
        /// Finds the user created by an earlier import from the same source object; the import uses
        /// it to update that user instead of adding a second one.
        /// </summary>
        public WebUser GetUserByImportSourceID(Guid guid)
        {
            // The GUID is compared as its "D" text form, 32 hex digits in hyphenated groups,
            // because that is how it is passed to the query.
            DataRow row = WebProject.DataQuerier.ExecuteRow(
                "SELECT *\r\n" +
				"FROM [User] \r\n" +
				"WHERE [ImportSourceGuid]=@Guid",
                WebProject.DataQuerier.CreateParameterCollection(
                WebProject.DataQuerier.CreateParameter("@Guid", guid.ToString("D"))
                ),
                new DataCacheInformation("User"));
            if (row == null)
                return null;
            WebUser result = new WebUser(WebProject);
            result.Load(row);
            return result;
        }

        /// <summary>
        /// A null or empty name returns null at once.
        /// </summary>
        public WebUser GetUserBySamName(string samName, UserRetrieveActiveMode activeMode)
        {
            if (string.IsNullOrEmpty(samName))
                return null;
            // The lock covers the cache check, the query and the Add as one step, so a second
            // caller for the same name waits and then finds the first caller's user in the cache
            // instead of adding it again.
            lock (_cacheLock)
            {
                if ((this as IActivatableCache).IsCacheActive)
                {
                    // On a hit, every caller gets the same shared WebUser instance, not a fresh
                    // copy.
                    WebUser cachedUser = _cacheForUsers.FindBySamName(samName, activeMode);
                    if (cachedUser != null)
                        return cachedUser;
                }
                DataRow row;
                // OnlyActive adds the [Active] condition to the SQL; the $(true) token is left in
                // the text for the DataQuerier to handle.
                if (activeMode == UserRetrieveActiveMode.OnlyActive)
                {
                    row = WebProject.DataQuerier.ExecuteRow(
                        "SELECT *\r\n" +
					    "FROM [User] \r\n" +
					    "WHERE [SamName]=@Name AND [Active]=$(true)",
                        WebProject.DataQuerier.CreateParameterCollection(
                        WebProject.DataQuerier.CreateParameter("@Name", samName)
                        ),
                        new DataCacheInformation("User"));
                }
                else
                {
                    row = WebProject.DataQuerier.ExecuteRow(
                        "SELECT *\r\n" +
					    "FROM [User] \r\n" +
					    "WHERE [SamName]=@Name",
                        WebProject.DataQuerier.CreateParameterCollection(
                        WebProject.DataQuerier.CreateParameter("@Name", samName)
                        ),
                        new DataCacheInformation("User"));
                }

                // Names that are not found are not cached, so each later lookup for them queries
                // the database again.
                if (row == null)
                    return null;
                WebUser user = new WebUser(WebProject);
                user.Load(row);
                // A user read in ActiveAndInactive mode may be inactive; FindBySamName filters on
                // IsActive, so such a user is not returned to later OnlyActive lookups.
                if ((this as IActivatableCache).IsCacheActive)
                {
                    _cacheForUsers.Add(user);
                }

                return user;
            }
        }

        /// <summary>
        /// Unlike GetUserByID there is no check for IDs of 0 or less, and groups are never kept in
        /// the in-memory cache.
        /// </summary>
        public WebUserGroup GetUserGroupByID(int userGroupID)
        {
            DataRow row = WebProject.DataQuerier.ExecuteRow(
               "SELECT *\r\n" +
				"FROM [UserGroup] \r\n" +
				"WHERE [ID]=@ID",
                WebProject.DataQuerier.CreateParameterCollection(
                WebProject.DataQuerier.CreateParameter("@ID", userGroupID)
                ),
                new DataCacheInformation("UserGroup"));
            if (row == null)
                return null;
            WebUserGroup result = new WebUserGroup(WebProject);
            result.Load(row);
            return result;
        }

        /// <summary>
        /// Used by the import to find the group stored for an AD group GUID; the GUID is passed in
        /// its "D" text form.
        /// </summary>
        public WebUserGroup GetUserGroupByImportSourceID(Guid guid)
        {
            DataRow row = WebProject.DataQuerier.ExecuteRow(
                "SELECT *\r\n" +
				"FROM [UserGroup] \r\n" +
                "WHERE [ImportSourceGuid]=@Guid",
                WebProject.DataQuerier.CreateParameterCollection(
                WebProject.DataQuerier.CreateParameter("@Guid", guid.ToString("D"))
                ),
                new DataCacheInformation("UserGroup"));
            if (row == null)
                return null;
            WebUserGroup result = new WebUserGroup(WebProject);
            result.Load(row);
            return result;
        }
        #endregion Public methods

        #region Public class methods (8)

        /// <summary>
        /// Always queries the database and builds new WebUser objects, sorted by SamName.
        /// </summary>
        public WebUserCollection GetAllUsers(UserRetrieveActiveMode activeMode)
        {
            // For ActiveAndInactive the placeholder becomes empty and the query has no WHERE
            // clause at all.
            string whereClause = (activeMode == UserRetrieveActiveMode.OnlyActive) ? "WHERE [Active]=$(true)" : string.Empty;
            DataTable table = WebProject.DataQuerier.ExecuteTable(
                string.Format("SELECT *\r\n" +
					"FROM [User] \r\n" +
					"{0}\r\n" +
					"ORDER BY [SamName]", whereClause)
                , new DataCacheInformation("User"));
            // A null table yields an empty collection, so callers never receive null from this
            // method.
            WebUserCollection result = new WebUserCollection();
            if (table != null)
            {
                foreach (DataRow row in table.Rows)
                {
                    WebUser user = new WebUser(WebProject);
                    user.Load(row);
                    result.Add(user);
                }
            }

            return result;
        }

        /// <summary>
        /// SQL DISTINCT gives each stored name once; DefaultCategoryName is added first so it is in
        /// the result even when no user row uses it.
        /// </summary>
        public string[] GetAllDistinctUserCategoryNames()
        {
            DataTable table = WebProject.DataQuerier.ExecuteTable(
                "SELECT DISTINCT ([CategoryName])\r\n" +
				"FROM [User] \r\n" +
				"ORDER BY [CategoryName]",
                 new DataCacheInformation("User"));
            Zeta.EnterpriseLibrary.Common.Collections.Set<string> set = new Zeta.EnterpriseLibrary.Common.Collections.Set<string>();
            set.Add(DefaultCategoryName);
            if (table != null)
            {
                string cat;
                foreach (DataRow row in table.Rows)
                {
                    // Null and empty category names are skipped. Example: rows "" and "Staff" add
                    // only "Staff" to the default name, and the sorted array holds both.
                    DBHelper.ReadField(out cat, row["CategoryName"]);
                    if (!string.IsNullOrEmpty(cat))
                        set.Add(cat);
                }
            }
            set.Sort();
            return set.ToArray();
        }

        /// <summary>
        /// Limits the names to users who are members of the given group, through the UserMembership
        /// subquery.
        /// </summary>
        public string[] GetAllDistinctUserCategoryNames(WebUserGroup group)
        {
            // group.ID is formatted into the SQL text as an integer rather than passed as a
            // parameter; a null group throws at group.ID before any query runs.
            DataTable table = WebProject.DataQuerier.ExecuteTable(
                string.Format("SELECT DISTINCT ([CategoryName])\r\n" +
					"FROM [User] \r\n" +
					"WHERE [ID] IN\r\n" +
					"(\r\n" +
					"	SELECT [UserID]\r\n" +
					"	FROM [UserMembership]\r\n" +
					"	WHERE [UserGroupID]={0}\r\n" +
					")\r\n" +
					"ORDER BY [CategoryName]", group.ID),
                 new DataCacheInformation("User", "UserMembership"));
            Zeta.EnterpriseLibrary.Common.Collections.Set<string> set = new Zeta.EnterpriseLibrary.Common.Collections.Set<string>();
            set.Add(DefaultCategoryName);
            if (table != null)
            {
                string cat;
                foreach (DataRow row in table.Rows)
                {
                    DBHelper.ReadField(out cat, row["CategoryName"]);
                    if (!string.IsNullOrEmpty(cat))
                        set.Add(cat);
                }
            }
            set.Sort();
            return set.ToArray();
        }

        /// <summary>
        /// Same steps as the user version, read from the CategoryName column of UserGroup.
        /// </summary>
        public string[] GetAllDistinctUserGroupCategoryNames()
        {
            DataTable table = WebProject.DataQuerier.ExecuteTable(
                "SELECT DISTINCT ([CategoryName])\r\n" +
				"FROM [UserGroup] \r\n" +
				"ORDER BY [CategoryName]", new DataCacheInformation("UserGroup"));
            Zeta.EnterpriseLibrary.Common.Collections.Set<string> set = new Zeta.EnterpriseLibrary.Common.Collections.Set<string>();
            set.Add(DefaultCategoryName);
            if (table != null)
            {
                string cat;
                foreach (DataRow row in table.Rows)
                {
                    DBHelper.ReadField(out cat, row["CategoryName"]);
                    if (!string.IsNullOrEmpty(cat))
                        set.Add(cat);
                }
            }
            set.Sort();
            return set.ToArray();
        }

        /// <summary>
        /// Returns every group, active or not, ordered by Name; a null table gives an empty
        /// collection.
        /// </summary>
        public WebUserGroupCollection GetAllUserGroups()
        {
            DataTable table = WebProject.DataQuerier.ExecuteTable(
                "SELECT *\r\n" +
				"FROM [UserGroup] \r\n" +
                "ORDER BY [Name]", new DataCacheInformation("UserGroup"));
            WebUserGroupCollection result = new WebUserGroupCollection();
            if (table != null)
            {
                foreach (DataRow row in table.Rows)
                {
                    WebUserGroup group = new WebUserGroup(WebProject);
                    group.Load(row);
                    result.Add(group);
                }
            }

            return result;
        }

        /// <summary>
        /// ConvertHelper turns the scalar returned by ExecuteValue into an int.
        /// </summary>
        public int GetAllUserGroupCount()
        {
            return ConvertHelper.ToInt32(WebProject.DataQuerier.ExecuteValue("SELECT COUNT (*)\r\n" +
				"FROM [UserGroup]", new DataCacheInformation("UserGroup")));
        }

        /// <summary>
        /// Returns users who belong to at least one group with the given role, sorted by SamName.
        /// </summary>
        public WebUserCollection GetUsersByRole(UserRole userRole, UserRetrieveActiveMode activeMode)
        {
            // Placeholder {0} appears twice, so OnlyActive filters both the users and the groups.
            // Example: OnlyActive with a role value of 2 gives "[Active]=$(true) AND [ID] IN
            // (...)" outside and "[Active]=$(true) AND [Role]=2" inside.
            string query = string.Format(
                "SELECT * \r\n" +
				"FROM [User] \r\n" +
				"WHERE\r\n" +
                "{0}\r\n" +
                "[ID] IN \r\n" +
                "(\r\n" +
			    "	SELECT [UserID]\r\n" +
			    "	FROM [UserMemberShip]\r\n" +
			    "	WHERE [UserGroupID] IN\r\n" +
			    "	(\r\n" +
			    "		SELECT [ID] \r\n" +
			    "		FROM [UserGroup]\r\n" +
			    "		WHERE \r\n" +
                "       {0}\r\n" +
			    "		[Role]={1}\r\n" +
			    "	)\r\n" +
                ")\r\n" +
				"ORDER BY [SamName]", 
                ((activeMode == UserRetrieveActiveMode.OnlyActive) ? "[Active]=$(true) AND" : string.Empty), 
                (int)userRole);
            // The DataCacheInformation names all three tables that the query reads.
            DataTable table = WebProject.DataQuerier.ExecuteTable(query, new DataCacheInformation("User", "UserGroup", "UserMemberShip"));
            WebUserCollection result = new WebUserCollection();
            if (table != null)
            {
                foreach (DataRow row in table.Rows)
                {
                    WebUser user = new WebUser(WebProject);
                    user.Load(row);
                    result.Add(user);
                }
            }

            return result;
        }

        /// <summary>
        /// Stores groups before users, then runs the optional passes in order. Each record is
        /// stored on its own, so a cancellation leaves whatever was stored before it in place. A
        /// null progress delegate means the import cannot be cancelled.
        /// </summary>
        public void ImportFromActiveDirectory(ActiveDirectoryImportConfiguration configuration, Zeta.EnterpriseLibrary.Common.IO.Cancelable progress)
        {
            ActiveDirectory ad = configuration.ActiveDirectory;

            //first import (and update) groups
            foreach (Guid guid in configuration.GetEffectiveGroupIDsToImport(ad))
            {
                // Asked once before each GUID; a Cancel answer throws CancelOperationException and
                // ends the whole import.
                if (progress != null)
                    if (progress(null) == Zeta.EnterpriseLibrary.Common.IO.CancelMode.Cancel)
                        throw new CancelOperationException();

                // GUIDs for which AD returns no group info are skipped without an error.
                ADGroupInfo adGroup = ad.GetGroupInfoByGuid(guid);
                if (adGroup == null)
                    continue;

                // Reuses the group stored by an earlier import of the same GUID, so running the
                // import again updates that group instead of adding a duplicate.
                WebUserGroup groupToStore = GetUserGroupByImportSourceID(adGroup.Guid) ?? new WebUserGroup(WebProject);

                groupToStore.Name = adGroup.SamName;
                // Every imported group is set active again, even if it was deactivated before.
                groupToStore.IsActive = true;
                groupToStore.ImportSourceGuid = adGroup.Guid;
                // Records which import configuration created or last updated the group.
                groupToStore.ImportConfigurationUniqueID = configuration.UniqueID;
                groupToStore.Store();
            }


            //then import (and update) users
            foreach (Guid guid in configuration.GetEffectiveUserIDsToImport(ad))
            {
                if (progress != null)
                    if (progress(null) == Zeta.EnterpriseLibrary.Common.IO.CancelMode.Cancel)
                        throw new CancelOperationException();

                // GUIDs for which AD returns no user info are skipped.
                ADUserInfo adUser = ad.GetUserInfoByGuid(guid);
                if (adUser == null)
                    continue;

                // An existing user with the same import GUID is updated; otherwise a new user is
                // created.
                WebUser userToStore = GetUserByImportSourceID(adUser.Guid) ?? new WebUser(WebProject);

                userToStore.SamName = adUser.SamName;
                userToStore.IsActive = true;
                userToStore.ImportSourceGuid = adUser.Guid;
                userToStore.ImportConfigurationUniqueID = configuration.UniqueID;
                // This flag marks the user for the three passes below, which look only at users
                // that have it set.
                userToStore.IsActiveDirectoryUser = true;
                userToStore.EMail = adUser.EMail;
                userToStore.Name = adUser.Name;
                // The domain comes from the configuration, not from the AD entry.
                userToStore.DomainName = configuration.LoginDomainName;
                userToStore.Store();
            }



            //deactivate users that are created from AD and are no longer in AD
            if (configuration.DeactivateNotFoundUsers)
            {
                // Loads inactive users too, so users deactivated earlier are checked and stored
                // again if they are still missing.
                WebUserCollection users = GetAllUsers(UserRetrieveActiveMode.ActiveAndInactive);
                if (users != null)
                {
                    foreach (WebUser user in users)
                    {
                        if (progress != null)
                            if (progress(null) == Zeta.EnterpriseLibrary.Common.IO.CancelMode.Cancel)
                                throw new CancelOperationException();
                        if (user.IsActiveDirectoryUser)
                        {
                            // Only users imported by this same configuration are deactivated, so
                            // users from other AD imports are left alone.
                            if (user.ImportConfigurationUniqueID == configuration.UniqueID)
                            {
                                ADUserInfo adUser = ad.GetUserInfoByGuid(user.ImportSourceGuid);
                                // Missing from AD means the lookup by the stored import GUID
                                // returned null.
                                if (adUser == null)
                                {
                                    LogCentral.Current.LogInfo(
                                        string.Format("User '{0}' not (anymore) found in AD. Deactivating user.", user));
                                    user.IsActive = false;
                                    user.Store();
                                }
                            }
                        }
                    }
                }
            }

            //disconnect users from member groups he's not member anymore in AD
            if (configuration.DisconnectUsersFromNonMemberGroups)
            {
                // Unlike the deactivation pass, this pass does not check
                // ImportConfigurationUniqueID, so every AD-flagged user is checked against this
                // configuration's directory.
                WebUserCollection users = GetAllUsers(UserRetrieveActiveMode.ActiveAndInactive);
                if (users != null)
                {
                    foreach (WebUser user in users)
                    {
                        if (progress != null)
                            if (progress(null) == Zeta.EnterpriseLibrary.Common.IO.CancelMode.Cancel)
                                throw new CancelOperationException();
                        if (user.IsActiveDirectoryUser)
                        {
                            ADUserInfo adUser = ad.GetUserInfoByGuid(user.ImportSourceGuid);
                            // Users no longer found in AD keep all their group memberships here.
                            if (adUser != null)
                            {
                                WebUserGroupCollection wugCol = user.Groups;
                                if (wugCol != null)
                                {
                                    foreach (WebUserGroup wug in wugCol)
                                    {
                                        // Only groups flagged as AD groups are checked;
                                        // memberships in other groups are kept.
                                        if (wug.IsActiveDirectoryGroup)
                                        {
                                            ADGroupInfo adGroup = ad.GetGroupInfoByGuid(wug.ImportSourceGuid);
                                            // A group whose GUID AD no longer returns gives a null
                                            // adGroup, which counts as not a member, so the user
                                            // is removed from it.
                                            if (!isADUserMemberOfADGroup(adUser, adGroup))
                                            {
                                                LogCentral.Current.LogInfo(
                                                    string.Format("User '{0}' is no (more) member of group '{1}'. Removing from group.", user, wug));
                                                user.RemoveFromGroup(wug);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }


            //connect user to group if they are member in ad
            if (configuration.ConnectUsersWithGroups)
            {
                // Adds links for AD memberships; groups that were never imported have no
                // WebUserGroup and are ignored.
                WebUserCollection users = GetAllUsers(UserRetrieveActiveMode.ActiveAndInactive);
                if (users != null)
                {
                    foreach (WebUser user in users)
                    {
                        if (progress != null)
                            if (progress(null) == Zeta.EnterpriseLibrary.Common.IO.CancelMode.Cancel)
                                throw new CancelOperationException();
                        if (user.IsActiveDirectoryUser)
                        {
                            ADUserInfo adUser = ad.GetUserInfoByGuid(user.ImportSourceGuid);
                            if (adUser != null)
                            {
                                ADGroupInfo[] groups = adUser.ParentGroupsEx;
                                if (groups != null)
                                {
                                    foreach (ADGroupInfo group in groups)
                                    {
                                        // Looks up each parent group by import GUID, one query per
                                        // group.
                                        WebUserGroup wug = GetUserGroupByImportSourceID(group.Guid);
                                        if (wug != null)
                                        {
                                            // Logged and AddToGroup called for every matching
                                            // group on each run, including groups the user already
                                            // belongs to.
                                            LogCentral.Current.LogInfo(
                                                string.Format("Adding user '{0}' to group '{1}'.", user, wug));
                                            user.AddToGroup(wug);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        #endregion Public class methods

        #region Private methods (1)

        // (static)
        private static bool isADUserMemberOfADGroup(ADUserInfo adUser, ADGroupInfo adGroup)
        {
            // A null user or group returns false, which the disconnect pass treats as no longer a
            // member.
            if (adUser == null || adGroup == null)
                return false;

            ADGroupInfo[] parentGroups = adUser.ParentGroupsEx;
            if (parentGroups == null)
                return false;

            // Membership means the group's GUID is among the user's ParentGroupsEx entries.
            foreach (ADGroupInfo group in parentGroups)
            {
                if (group.Guid == adGroup.Guid)
                    return true;
            }

            return false;
        }

        #endregion Private methods

        #region IActivatableCache Members

        // (not-inheritable)
        void IActivatableCache.ClearCache()
        {
            // Does nothing while the cache is inactive; when active, it keeps the list object and
            // removes only its entries.
            lock (_cacheLock)
            {
                if ((this as IActivatableCache).IsCacheActive)
                {
                    _cacheForUsers.Clear();
                }
            }
        }

        // (not-inheritable)
        DataCacheManagerStatusInformation IActivatableCache.StatusInformation
        {
            // Provides no status information.
            get { return null; }
        }

        // (not-inheritable)
        void IDataCacheManagerNotification.OnInvalidatedData(object sender, InvalidatedDataEventArgs args)
        {
        }

        // (not-inheritable)
        void IDataCacheManagerNotification.OnScavenged(object sender, EventArgs args)
        {
            // _lastScavengeTime starts at DateTime.MinValue, so the first notification always
            // clears. Example: a clear at 10:00 makes a scavenge at 10:30 do nothing and one at
            // 11:01 clear again.
            if (_lastScavengeTime + _scavengeDelta < DateTime.Now)
            {
                (this as IActivatableCache).ClearCache();
                _lastScavengeTime = DateTime.Now;
                // Counts the clears triggered by scavenge notifications.
                _scavengeCount++;
            }
        }

        #endregion

        /// <summary>
        /// Null means the cache is inactive; only the IsCacheActive setter assigns it.
        /// </summary>
        private WebUserManagerCache _cacheForUsers;

        // (readonly)
        private readonly object _cacheLock = new object();

        private void doDispose()
        {
            // Called from Dispose and from the finalizer.
            NorvoFen.RuntimeBase.Code.AppHost.Host.SafeUnregisterCache(this);
        }

        #region Nested classes

        /// <summary>
        /// A plain list with a linear search and no size limit; it has no locking of its own and
        /// relies on the caller holding _cacheLock.
        /// </summary>
        private class WebUserManagerCache
        {
            #region Fields (2)

            private readonly List<WebUser> _cachedItems = new List<WebUser>();

            // (readonly)
            private readonly WebUserManager _manager;

            #endregion Fields

            #region Constructors (1)

            public WebUserManagerCache(WebUserManager manager)
            {
                _manager = manager;
            }

            #endregion Constructors

            #region Public methods (3)

            /// <summary>
            /// Does not check for duplicates; GetUserBySamName adds a user only after a cache miss.
            /// </summary>
            public void Add(WebUser item)
            {
                _cachedItems.Add(item);
            }

            public void Clear()
            {
                _cachedItems.Clear();
            }

            /// <summary>
            /// Returns the first match or null; == on strings is ordinal and case-sensitive, so
            /// "Admin" and "admin" are different keys.
            /// </summary>
            public WebUser FindBySamName(string samName, UserRetrieveActiveMode activeMode)
            {
                return _cachedItems.Find(delegate(WebUser item)
                {
                    // ActiveAndInactive accepts any user with that name; OnlyActive also requires
                    // IsActive to be true.
                    return item.SamName == samName && (activeMode == UserRetrieveActiveMode.ActiveAndInactive || item.IsActive);
                });
            }

            #endregion Public methods
        }

        #endregion
    }

    #region WebUserCollection

    /// <summary>
    /// An untyped ArrayList underneath, so the base Add(object) can still store other objects; the
    /// typed indexer returns null for them.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    public class WebUserCollection : ArrayList
    {
        #region Constructors (3)

        public WebUserCollection()
        {
        }

        public WebUserCollection(ICollection collection)
            : base(collection)
        {
        }

        public WebUserCollection(int capacity)
            : base(capacity)
        {
        }

        #endregion Constructors

        #region Public indexers (1)

        /// <summary>
        /// Hides the base indexer so reads come back as WebUser.
        /// </summary>
        public new WebUser this[int index]
        {
            // The "as" cast gives null for any element that is not a WebUser.
            get { return base[index] as WebUser; }
            set { base[index] = value; }
        }

        #endregion Public indexers

        #region Public methods (3)

        /// <summary>
        /// Returns the index at which the user was added.
        /// </summary>
        public int Add(WebUser value)
        {
            return base.Add(value);
        }

        /// <summary>
        /// Gives the same result as the typed indexer.
        /// </summary>
        public WebUser GetItem(int index)
        {
            return this[index];
        }

        /// <summary>
        /// Joins each user's NameIntelli with ", ", for example "Ann" and "Bob" become "Ann, Bob";
        /// an empty collection gives an empty string.
        /// </summary>
        public string ToStringIntelliWithUsers()
        {
            StringBuilder builder = new StringBuilder();
            if (Count > 0)
            {
                int index = 0;
                // The foreach cast throws InvalidCastException if an element that is not a WebUser
                // was stored through the base Add.
                foreach (WebUser item in this)
                {
                    if (index > 0)
                    {
                        builder.Append(", ");
                    }
                    builder.AppendFormat("{0}", item.NameIntelli);
                    index++;
                }
            }
            // Trim removes only whitespace at the very start and end of the joined text.
            return builder.ToString().Trim();
        }

        #endregion Public methods
    }

    #endregion
}
