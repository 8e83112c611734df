/*
 * Decides whether the current user may act on a page, or on an article, container, paragraph or
 * paragraph column through the page it belongs to. Every check turns its object into a page ID and
 * passes it, with the current user, to userHasPagePermission. That method settles disabled user
 * management, a missing user and administrators directly, and otherwise calls userDoHasPermission.
 * userDoHasPermission reads the permission rows of the user's groups on the page, then walks up
 * the parent pages. Higher up it counts only inheritable rows, and it skips groups that already
 * had a row lower down.
 */
using System.Data;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.Data;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Caching;
using NorvoFen.RuntimeBase.App;
using NorvoFen.RuntimeBusinessLogic.Common;
using NorvoFen.RuntimeBusinessLogic.Properties;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Containers.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.UserManagement
{
    public class WebPermissionManager : WebManagerBase
    {
        public WebPermissionManager(WebProject webProject)
            : base(webProject)
        { }


        #region Permission checks

        internal bool CheckPerform(WebPage page, UserPagePermission permissions, bool @throw = true)
        {
            var hasPermission = userHasPagePermission(WebProject.SettingsGeneral.CurrentUser, page?.ID ?? 0, permissions);
            if (hasPermission) return true;
            if (@throw)
            {
                throw new PermissionException(Resources.Str_WebPermissionManager_PermissionsOnThisObjectToExecuteThisOperation);
            }
            return false;
        }

        internal bool CheckPerform(WebArticle article, UserPagePermission permissions, bool @throw = true)
        {
            var hasPermission = userHasPagePermission(WebProject.SettingsGeneral.CurrentUser, article?.PageID ?? 0, permissions);
            if (hasPermission) return true;
            if (@throw)
            {
                throw new PermissionException(Resources.Str_WebPermissionManager_PermissionsOnThisObjectToExecuteThisOperation);
            }
            return false;
        }

        internal bool CheckPerform(WebContainer container, UserPagePermission permissions, bool @throw = true)
        {
            var hasPermission = userHasPagePermission(WebProject.SettingsGeneral.CurrentUser, container?.PageID ?? 0, permissions);
            if (hasPermission) return true;
            if (@throw)
            {
                throw new PermissionException(Resources.Str_WebPermissionManager_PermissionsOnThisObjectToExecuteThisOperation);
            }
            return false;
        }

        /// <summary>
        /// A paragraph is checked against the page that holds it, through PageID.
        /// </summary>
        internal bool CheckPerform(WebParagraph paragraph, UserPagePermission permissions, bool @throw = true)
        {
            var hasPermission = userHasPagePermission(WebProject.SettingsGeneral.CurrentUser, paragraph?.PageID ?? 0, permissions);
            if (hasPermission) return true;
            if (@throw)
            {
                throw new PermissionException(Resources.Str_WebPermissionManager_PermissionsOnThisObjectToExecuteThisOperation);
            }
            return false;
        }

        /// <summary>
        /// A paragraph column is checked against its PageID, like the other content overloads.
        /// </summary>
        internal bool CheckPerform(WebParagraphColumn paragraphColumn, UserPagePermission permissions, bool @throw = true)
        {
            var hasPermission = userHasPagePermission(WebProject.SettingsGeneral.CurrentUser, paragraphColumn?.PageID ?? 0, permissions);
            if (hasPermission) return true;
            if (@throw)
            {
                throw new PermissionException(Resources.Str_WebPermissionManager_PermissionsOnThisObjectToExecuteThisOperation);
            }
            return false;
        }


        /// <summary>
        /// A public check by raw page ID that never throws, unlike the internal CheckPerform
        /// overloads.
        /// </summary>
        public bool HasPagePermission(int pageID, UserPagePermission permissions)
        {
            return userHasPagePermission(WebProject.SettingsGeneral.CurrentUser, pageID, permissions);
        }

        #endregion // PermissionChecks



        #region Check userHasPagePermission

        /// <summary>
        /// The order of the shortcuts matters. Disabled user management grants everything before
        /// the user is even examined, so a null user passes in that mode.
        /// </summary>
        private bool userHasPagePermission(WebUser user, int pageID, UserPagePermission permissions)
        {
            if (WebProject.SettingsGeneral.UserManagementDisabled) return true;

            if (user == null) return false;

            if (user.IsAdministrator)
                return true;

            // Starts at the page itself, with no group excluded, and also counts rows that are not
            // marked as inheritable.
            bool result = userDoHasPermission(user.ID, pageID, permissions, entailOnly: false, excludeGroupIDs: string.Empty);
            return result;
        }

        /// <summary>
        /// Works recursively, one page per call, toward the root. It returns true as soon as any
        /// row grants any requested flag, and false once the parent chain ends without a grant.
        /// excludeGroupIDs holds a comma-separated list of the groups already seen on lower pages.
        /// </summary>
        private bool userDoHasPermission(int userID, int pageID, UserPagePermission permissions, bool entailOnly, string excludeGroupIDs)
        {
            string sql = 
                $@"SELECT p.*
                FROM [Permission] p, [UserMemberShip] um
                WHERE p.[UserGroupID]=um.[UserGroupID]
                AND um.[UserID]={userID}
                AND p.[PageID]={pageID} ";

            // On ancestor pages only rows flagged in the Entail column count, so a grant without
            // that flag applies only to its own page.
            if (entailOnly) sql += @" AND (p.[Entail]=$(true)) ";
            // Leaves out groups that had a row on a lower page, so the nearest row of a group
            // decides for that group.
            if (!string.IsNullOrEmpty(excludeGroupIDs)) sql += $@" AND (NOT p.[UserGroupID] IN ({excludeGroupIDs}))";

            // If DataQuerier is null, dataTable is null, no rows are checked and the walk goes
            // straight to the parent lookup.
            var dataTable = WebProject.DataQuerier?.ExecuteTable(sql, new DataCacheInformation(new[] { "Permission", "UserMemberShip" }));

            if (dataTable != null)
            {
                foreach (DataRow row in dataTable.Rows)
                {
                    // The requested flags are combined with OR. Asking for EditPage|Read succeeds
                    // on a row that sets only P_Read.
                    if (permissions.HasFlag(UserPagePermission.EditPage))
                    {
                        var p_EditPage = false;
                        DBHelper.ReadField(out p_EditPage, row["P_EditPage"]);
                        if (p_EditPage) return true;
                    }

                    if (permissions.HasFlag(UserPagePermission.AddSubPages))
                    {
                        var p_AddSubPages = false;
                        DBHelper.ReadField(out p_AddSubPages, row["P_AddSubPages"]);
                        if (p_AddSubPages) return true;
                    }

                    // The EditArticles flag maps to the P_EditPageItem column.
                    if (permissions.HasFlag(UserPagePermission.EditArticles))
                    {
                        var p_EditPageItem = false;
                        DBHelper.ReadField(out p_EditPageItem, row["P_EditPageItem"]);
                        if (p_EditPageItem) return true;
                    }

                    if (permissions.HasFlag(UserPagePermission.Read))
                    {
                        var p_Read = false;
                        DBHelper.ReadField(out p_Read, row["P_Read"]);
                        if (p_Read) return true;
                    }

                    if (permissions.HasFlag(UserPagePermission.Audience))
                    {
                        var p_Audience = false;
                        DBHelper.ReadField(out p_Audience, row["P_Audience"]);
                        if (p_Audience) return true;
                    }


                    // A row that granted nothing adds its group to the exclusions passed upward.
                    // Example: group 5 has a non-granting row on page 10, so excludeGroupIDs
                    // becomes "5" and page 10's parent is searched without group 5.
                    if (!string.IsNullOrEmpty(excludeGroupIDs))
                    {
                        excludeGroupIDs += ",";
                    }
                    DBHelper.ReadField(out int userGroupID, row["UserGroupID"]);
                    excludeGroupIDs += userGroupID;
                }
            }

            // Reads the parent of the current page to continue the walk one level up.
            int parentPageID = ConvertHelper.ToInt32(
                WebProject.DataQuerier?.ExecuteValue("SELECT [ParentPageID] FROM [Page] WHERE [ID]=" + pageID,
                new DataCacheInformation(new[] { "Page" }))
            );

            // A parent ID of zero or less ends the walk with a denial.
            if (parentPageID <= 0)
                return false;

            // Recurses with entailOnly true and the widened exclusion list, so each group is
            // judged by its row nearest the original page.
            return userDoHasPermission(userID, parentPageID, permissions, entailOnly: true, excludeGroupIDs: excludeGroupIDs);
        }


        #endregion // Check userHasPagePermission
    }
}
