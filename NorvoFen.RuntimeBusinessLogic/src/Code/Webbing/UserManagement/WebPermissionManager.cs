using System;
using System.Collections.Generic;
using System.Data;
using Zeta.EnterpriseLibrary.Data;
using Zeta.EnterpriseLibrary.Data.Base;
using Zeta.EnterpriseLibrary.Data.Caching;
using NorvoFen.RuntimeBase.Code.App;
using NorvoFen.RuntimeBase.Code.Diagnostics;
using NorvoFen.RuntimeBase.Code.Caching;
using NorvoFen.RuntimeBusinessLogic.Properties;
using NorvoFen.RuntimeBusinessLogic.Code.AppHost;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Bases;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Queries;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.PageItems;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Managers;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Assets;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.StaticAccerssors;

namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.UserManagement
{
    /// <summary>
    /// Manages all the security and permission issues
    /// </summary>
    public class WebPermissionManager : WebManagerBase, IActivatableCache, IDataCacheManagerNotification, IDisposable
    {
        private readonly object _cacheLock = new object();
        private DateTime _lastScavengeTime = DateTime.MinValue;
        private int _scavengeCount;

        private static readonly TimeSpan _scavengeDelta = new TimeSpan(1, 0, 0); // 1h

        /// <summary>
        /// Initializes a new instance of the <see cref="WebPermissionManager"/> class.
        /// </summary>
        /// <param name="webProject">The web project.</param>
        public WebPermissionManager(WebProject webProject)
            : base(webProject)
        {
            Host.Current.ApplicationCacheManager.RegisterCache(this);
            isDesktopInstallation = Host.Current.IsDesktopInstallation;
        }

        ~WebPermissionManager()
        {
            doDispose();
        }

        public void Dispose()
        {
            doDispose();
            GC.SuppressFinalize(this);
        }

        private void doDispose()
        {
            Host.SafeUnregisterCache(this);
        }


        private readonly Dictionary<string, bool> _cacheForUserHasRole = new Dictionary<string, bool>();
        private readonly bool isDesktopInstallation;

        /// <summary>
        /// Determines whether the current user is in the given role.
        /// </summary>
        /// <param name="role"></param>
        /// <param name="additionalRoles"></param>
        public bool UserHasRole(UserRole role, params UserRole[] additionalRoles)
        {
            return UserHasRole(WebProject.Settings.CurrentUser, role, additionalRoles);
        }

        /// <summary>
        /// Determines whether the given user is in the given role.
        /// </summary>
        /// <param name="user"></param>
        /// <param name="role"></param>
        /// <param name="additionalRoles"></param>
        public bool UserHasRole(WebUser user, UserRole role, params UserRole[] additionalRoles)
        {
            if (isDesktopInstallation) return true;    // No restrictions on RoleAsPermission for the desktop edition
            if (WebProject.Settings.IsSingleUserMode) return true;

            lock (_cacheLock)
            {
                bool result;

                string param = string.Format("{0}|{1}|{2}", user.ID, role,
                    string.Join(",", Array.ConvertAll<UserRole, string>(additionalRoles,
                        delegate(UserRole r) { return r.ToString(); })));
                if (!_cacheForUserHasRole.TryGetValue(param, out result))
                {
                    string condition = string.Format("[Role]={0}", (int)role);
                    foreach (UserRole additionalRole in additionalRoles)
                    {
                        condition += string.Format(" OR [Role]={0}", (int)additionalRole);
                    }

                    int hasRole = Convert.ToInt32(WebProject.DataQuerier.ExecuteValue(
                        string.Format(@"SELECT COUNT (*)
										FROM [User] 
										WHERE [ID] = {0}
										AND [ID] IN 
										(
											SELECT [UserID]
											FROM [UserMemberShip]
											WHERE [UserGroupID] IN
											(
												SELECT [ID]
												FROM [UserGroup]
												WHERE {1}
											)
										)", user.ID,
                                      condition),

                        new DataCacheInformation("User", "UserMemberShip", "UserGroup")));
                    result = _cacheForUserHasRole[param] = hasRole > 0;
                }

                return result;
            }
        }

        /// <summary>
        /// Check if the current user is in the given role. If not, throw a PermissionException
        /// </summary>
        /// <param name="role"></param>
        /// <param name="additionalRoles"></param>
        public void UserCheckRole(UserRole role, params UserRole[] additionalRoles)
        {
            UserCheckRole(WebProject.Settings.CurrentUser, role, additionalRoles);
        }

        /// <summary>
        /// Check if the given user is in the given role. If not, throw a PermissionException
        /// </summary>
        /// <param name="user"></param>
        /// <param name="role"></param>
        /// <param name="additionalRoles"></param>
        public void UserCheckRole(WebUser user, UserRole role, params UserRole[] additionalRoles)
        {
            if (!UserHasRole(user, role, additionalRoles))
                throw new PermissionException(
                    Resources.Str_WebPermissionManager_MissingRequiredRoleToExecuteThisOperation);
        }


        /// <summary>
        /// Can the current user do something with the given WebPage.
        /// </summary>
        /// <param name="page"></param>
        /// <param name="permissions"></param>
        public bool UserHasPermission(WebPage page, UserPagePermission permissions)
        {
            return UserHasPermission(WebProject.Settings.CurrentUser, page, permissions);
        }

        /// <summary>
        /// Can the given user do something with the given WebPage.
        /// </summary>
        /// <param name="user"></param>
        /// <param name="page"></param>
        /// <param name="permissions"></param>
        public bool UserHasPermission(WebUser user, WebPage page, UserPagePermission permissions)
        {
            return UserHasPagePermission(user, page == null ? 0 : page.ID, permissions);
        }

        /// <summary>
        /// Can the current user do something with the given WebPage. If not, throw a PermissionException.
        /// </summary>
        /// <param name="page"></param>
        /// <param name="permissions"></param>
        public void UserCheckPermission(WebPage page, UserPagePermission permissions)
        {
            UserCheckPermission(WebProject.Settings.CurrentUser, page, permissions);
        }

        /// <summary>
        /// Can the given user do something with the given WebPage. If not, throw a PermissionException.
        /// </summary>
        /// <param name="user"></param>
        /// <param name="page"></param>
        /// <param name="permissions"></param>
        public void UserCheckPermission(WebUser user, WebPage page, UserPagePermission permissions)
        {
            if (!UserHasPermission(user, page, permissions))
                throw new PermissionException(
                    Resources.Str_WebPermissionManager_PermissionsOnThisObjectToExecuteThisOperation);
        }

        public WebUserCollection GetUsersWithPermission(WebPage page, UserPagePermission permissions)
        {
            WebUserCollection result = new WebUserCollection();
            WebUserCollection users =
                WebProject.UserManager.GetAllUsers(UserRetrieveActiveMode.OnlyActive);
            foreach (WebUser user in users)
            {
                if (userDoHasPermission(user.ID, page.ID, permissions, false, string.Empty))
                {
                    result.Add(user);
                }
            }
            return result;
        }


        /// <summary>
        /// Return if the user has the permission.
        /// </summary>
        /// <param name="pageItem"></param>
        /// <param name="permissions"></param>
        public bool UserHasPermission(WebPageItem pageItem, UserPagePermission permissions)
        {
            return UserHasPermission(WebProject.Settings.CurrentUser, pageItem, permissions);
        }

        /// <summary>
        /// Return if the user has the permission.
        /// </summary>
        /// <param name="user"></param>
        /// <param name="pageItem"></param>
        /// <param name="permissions"></param>
        public bool UserHasPermission(WebUser user, WebPageItem pageItem, UserPagePermission permissions)
        {
            return UserHasPagePermission(user, pageItem.PageID, permissions);
        }


        /// <summary>
        /// Can the current user do something with the given WebPageItem. If not, throw a PermissionException.
        /// </summary>
        /// <param name="pageItem"></param>
        /// <param name="permissions"></param>
        public void UserCheckPermission(WebPageItem pageItem, UserPagePermission permissions)
        {
            UserCheckPermission(WebProject.Settings.CurrentUser, pageItem, permissions);
        }

        /// <summary>
        /// Can the given user do something with the given WebPageItem. If not, throw a PermissionException.
        /// </summary>
        /// <param name="user"></param>
        /// <param name="pageItem"></param>
        /// <param name="permissions"></param>
        public void UserCheckPermission(WebUser user, WebPageItem pageItem, UserPagePermission permissions)
        {
            UserCheckPermission(user, pageItem.Page, permissions);
        }


        /// <summary>
        /// Return if the user has the permission.
        /// </summary>
        /// <param name="asset"></param>
        /// <param name="permissions"></param>
        public bool UserHasPermission(WebAsset asset, UserPagePermission permissions)
        {
            return UserHasPermission(WebProject.Settings.CurrentUser, asset, permissions);
        }

        /// <summary>
        /// Return if the user has the permission.
        /// </summary>
        /// <param name="user"></param>
        /// <param name="asset"></param>
        /// <param name="permissions"></param>
        public bool UserHasPermission(WebUser user, WebAsset asset, UserPagePermission permissions)
        {
            return true;
        }

        /// <summary>
        /// Can the current user do something with the given WebAsset. If not, throw a PermissionException.
        /// </summary>
        /// <param name="asset"></param>
        /// <param name="permissions"></param>
        public void UserCheckPermission(WebAsset asset, UserPagePermission permissions)
        {
            UserCheckPermission(WebProject.Settings.CurrentUser, asset, permissions);
        }

        /// <summary>
        /// Can the given user do something with the given WebAsset. If not, throw a PermissionException.
        /// </summary>
        /// <param name="user"></param>
        /// <param name="asset"></param>
        /// <param name="permissions"></param>
        public void UserCheckPermission(WebUser user, WebAsset asset, UserPagePermission permissions)
        {
            if (!UserHasPermission(user, asset, permissions))
                throw new PermissionException(
                    Resources.Str_WebPermissionManager_PermissionsOnThisObjectToExecuteThisOperation);
        }


        /// <summary>
        /// Return if the user has the permission on the given page.
        /// </summary>
        /// <param name="user"></param>
        /// <param name="pageID"></param>
        /// <param name="permissions"></param>
        public bool UserHasPagePermission(WebUser user, int pageID, UserPagePermission permissions)
        {
            if (isDesktopInstallation) return true;    // No restrictions on Permissions for the desktop edition
            if (WebProject.Settings.IsSingleUserMode) return true;

            if ((user.IsAdministrator) && ((permissions & UserPagePermission.EditPage) != 0))
            {
                // Administrators can always edit pages
                return true;
            }

            lock (_cacheLock)
            {
                bool result;
                string param = string.Format("{0}|{1}|{2}", user.ID, pageID, permissions);
                if (!_cacheForUserDoHasPermission.TryGetValue(param, out result))
                {
                    result = _cacheForUserDoHasPermission[param] =
                             userDoHasPermission(user.ID, pageID, permissions, false, string.Empty);
                }

                return result;
            }
        }

        private bool userDoHasPermission(int userID, int pageID, UserPagePermission permissions, bool entailOnly,
                                         string excludeGroupIDs)
        {
            string sql = string.Format(@"SELECT p.* 
				FROM [Permission] p, [UserMemberShip] um 
				WHERE p.[UserGroupID]=um.[UserGroupID] 
				AND um.[UserID]={0} 
				AND p.[PageID]={1} ", userID, pageID);

            if (entailOnly)
            {
                sql += " AND (p.[Entail]=$(true)) ";
            }
            if (!string.IsNullOrEmpty(excludeGroupIDs))
            {
                sql += string.Format(" AND (NOT p.[UserGroupID] IN ({0}))", excludeGroupIDs);
            }

            DataTable dt = WebProject.DataQuerier.ExecuteTable(sql,
                                                               new DataCacheInformation("Permission", "UserMemberShip"));
            if (dt != null)
            {
                foreach (DataRow row in dt.Rows)
                {
                    if ((permissions & UserPagePermission.EditPage) != 0)
                    {
                        bool p_editpage;
                        DBHelper.ReadField(out p_editpage, row["P_EditPage"]);
                        if (p_editpage) return true;
                    }
                    if ((permissions & UserPagePermission.AddSubPages) != 0)
                    {
                        bool p_addsubpages;
                        DBHelper.ReadField(out p_addsubpages, row["P_AddSubPages"]);
                        if (p_addsubpages) return true;
                    }
                    if ((permissions & UserPagePermission.EditPageItems) != 0)
                    {
                        bool p_editpageitem;
                        DBHelper.ReadField(out p_editpageitem, row["P_EditPageItem"]);
                        if (p_editpageitem) return true;
                    }
                    if ((permissions & UserPagePermission.Read) != 0)
                    {
                        bool p_read;
                        DBHelper.ReadField(out p_read, row["P_Read"]);
                        if (p_read) return true;
                    }
                    if ((permissions & UserPagePermission.Release) != 0)
                    {
                        bool p_release;
                        DBHelper.ReadField(out p_release, row["P_Release"]);
                        if (p_release) return true;
                    }
                    if ((permissions & UserPagePermission.Audience) != 0)
                    {
                        bool p_audience;
                        DBHelper.ReadField(out p_audience, row["P_Audience"]);
                        if (p_audience) return true;
                    }
                    if ((permissions & UserPagePermission.Custom1) != 0)
                    {
                        bool p_custom1;
                        DBHelper.ReadField(out p_custom1, row["P_Custom1"]);
                        if (p_custom1) return true;
                    }
                    if ((permissions & UserPagePermission.Custom2) != 0)
                    {
                        bool p_custom2;
                        DBHelper.ReadField(out p_custom2, row["P_Custom2"]);
                        if (p_custom2) return true;
                    }
                    if ((permissions & UserPagePermission.Custom3) != 0)
                    {
                        bool p_custom3;
                        DBHelper.ReadField(out p_custom3, row["P_Custom3"]);
                        if (p_custom3) return true;
                    }
                    if ((permissions & UserPagePermission.Custom4) != 0)
                    {
                        bool p_custom4;
                        DBHelper.ReadField(out p_custom4, row["P_Custom4"]);
                        if (p_custom4) return true;
                    }
                    if ((permissions & UserPagePermission.Custom5) != 0)
                    {
                        bool p_custom5;
                        DBHelper.ReadField(out p_custom5, row["P_Custom5"]);
                        if (p_custom5) return true;
                    }

                    if (!string.IsNullOrEmpty(excludeGroupIDs))
                    {
                        excludeGroupIDs += ",";
                    }
                    int userGroupID;
                    DBHelper.ReadField(out userGroupID, row["UserGroupID"]);
                    excludeGroupIDs += userGroupID;
                }
            }

            // does a parent page exist?
            int parentPageID = ConvertHelper.ToInt32(WebProject.DataQuerier.ExecuteValue(
                string.Format(@"SELECT [ParentPageID] FROM [Page] WHERE [ID]={0}", pageID),
                new DataCacheInformation("Page")));

            if (parentPageID <= 0)
                return false; // All is denied
            else
                return userDoHasPermission(userID, parentPageID, permissions, true,
                                           excludeGroupIDs); // Recursion ...
        }


        private readonly Dictionary<string, bool> _cacheForUserDoHasPermission = new Dictionary<string, bool>();

        bool IActivatableCache.IsCacheActive
        {
            get { return true; }
            set { }
        }

        void IActivatableCache.ClearCache()
        {
            // Clear cache in CurrentUser too
            if (WebProject.Settings.CurrentUser != null)
            {
                ((IActivatableCache)WebProject.Settings.CurrentUser).ClearCache();
            }

            lock (_cacheLock)
            {
                _cacheForUserHasRole.Clear();
                _cacheForUserDoHasPermission.Clear();
            }
        }

        DataCacheManagerStatusInformation IActivatableCache.StatusInformation
        {
            get { return null; }
        }

        void IDataCacheManagerNotification.OnInvalidatedData(object sender, InvalidatedDataEventArgs args)
        {
        }

        void IDataCacheManagerNotification.OnScavenged(object sender, EventArgs args)
        {
            if (_lastScavengeTime + _scavengeDelta < DateTime.Now)
            {
                ((IActivatableCache)this).ClearCache();
                _lastScavengeTime = DateTime.Now;
                _scavengeCount++;
            }
        }


        /// <summary>
        /// Return the permission with similar userGroupID of the parent pages
        /// </summary>
        /// <param name="page"></param>
        /// <param name="permission"></param>
        public WebPagePermission GetSimilarEntailedPermissionForPage(WebPage page, WebPagePermission permission)
        {
            page = page.ParentPageOrProjectFolder; // Cascding entailed permissions can only come from parent pages
            while (page != null)
            {
                WebPagePermissionCollection permissions = page.Permissions;
                if (permissions != null)
                {
                    List<WebPagePermission> permissionsList =
                        new List<WebPagePermission>(
                            (WebPagePermission[])permissions.ToArray(typeof(WebPagePermission)));

                    WebPagePermission result = permissionsList.Find(delegate(WebPagePermission a)
                    {
                        return a.Entail && a.UserGroupID == permission.UserGroupID;
                    }
                        );
                    if (result != null)
                    {
                        return result;
                    }
                }
                page = page.ParentPageOrProjectFolder;
            }
            return null;
        }

    }
}
