/*
 * Maintains cooperative edit locks on pages, articles, databases and assets in the project's Lock
 * table, and skips all database work in single-user mode. Each Lock overload resolves an element
 * type and ID and calls doLock. doLock asks setLock whether another live application window holds
 * the lock, writes a fresh lock row when none does, and wraps the outcome in a LockGuard. An owner
 * counts as live while its main window handle has a recent KeepAlive entry, and on the same
 * machine also while IsWindow still finds that handle. Deep page locks first walk all descendant
 * pages, and CleanupLocks removes rows left by closed windows or missing keep-alives.
 */
namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Locking
{
    #region Using Directives

    using System;
    using System.Data;
    using System.Data.Common;
    using System.Windows.Forms;
    using Ralvenor.VoyagerLibrary.Data;
    using Ralvenor.VoyagerLibrary.Data.Base;
    using Ralvenor.VoyagerLibrary.Data.Caching;
    using Ralvenor.VoyagerLibrary.Logging;
    using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
    using NorvoFen.LegacyRuntimeBusinessLogic.Properties;
    using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Assets.Base;
    using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Base;
    using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Articles;
    using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Common;
    using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Databases;
    using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages;
    using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;

    #endregion

    public class WebLockManager : WebManagerBase
    {
        /// <summary>
        /// A lock is honoured only while its window has a KeepAlive entry newer than twice the
        /// keep-alive interval; with a 60-second interval, that is 120 seconds.
        /// </summary>
        private const int CheckKeepAliveToleranceFactor = 2;

        /// <summary>
        /// Cleanup is more lenient than the lock check: rows are deleted only once the KeepAlive
        /// entry is older than four intervals, e.g. 240 seconds for a 60-second interval.
        /// </summary>
        private const int DeleteKeepAliveToleranceFactor = 4;

        private readonly IRuntimeBusinessLogicHost _host;

        /// <summary>
        /// Main window handle of this application instance; it is written into every lock row this
        /// manager creates and compared against rows found, so a lock held by the same window can
        /// be taken again.
        /// </summary>
        private int? _activeFormWindowHandle;

        public WebLockManager(IRuntimeBusinessLogicHost host, WebProject webProject)
            : base(webProject)
        {
            this._host = host;
        }

        internal int ActiveFormWindowHandle
        {
            get
            {
                if (!this._activeFormWindowHandle.HasValue)
                {
                    // Read from the host once, on first use; a later change to the host's main
                    // form handle is not picked up.
                    this._activeFormWindowHandle = this._host.MainFormHandle.ToInt32();
                }

                return (int)this._activeFormWindowHandle;
            }
        }

        public LockGuard Lock(
            WebPage page,
            LockDepth depth)
        {
            // Only a deep lock in multi-user mode checks descendants; the page's own lock is
            // decided by setLock inside doLock.
            if (depth == LockDepth.Deep && !this.WebProject.SettingsGeneral.IsSingleUserMode)
            {
                    this.checkForLockedSubPages(page);
            }

            // A null page becomes ID 0, which setLock treats as locked without touching the table.
            return this.doLock(LockGuardingType.Page, page == null ? 0 : page.ID);
        }

        public LockGuard Lock(WebPageItem pageItem)
        {
            // Only articles and databases can be locked through this overload; any other item
            // type, including null, throws.
            if (pageItem is WebArticle)
            {
                return this.doLock(pageItem as WebArticle);
            }

            if (pageItem is WebDatabase)
            {
                return this.doLock(pageItem as WebDatabase);
            }

            throw new Exception("Neither WebArticle nor WebDatabase. Assuming WebArticle.");
        }

        public LockGuard Lock(WebAsset asset)
        {
            return this.doLock(LockGuardingType.Asset, asset == null ? 0 : asset.ID);
        }

        /// <summary>
        /// Deletes every lock row for this type and ID, no matter which user, computer or window
        /// owns it.
        /// </summary>
        public void ClearLock(LockGuardingType type, int id)
        {
            if (!this.WebProject.SettingsGeneral.IsSingleUserMode)
            {
                this.WebProject.DataQuerier.ExecuteNonQuery(
                    @"DELETE FROM [Lock] 
					WHERE [Type]=@Type AND [ElementID]=@ID",
                    this.WebProject.DataQuerier.CreateParameterCollection(
                        this.WebProject.DataQuerier.CreateParameter("@Type", (int)type),
                        this.WebProject.DataQuerier.CreateParameter("@ID", id)),
                    new DataCacheInformation(DataCacheUsage.Cache, "Lock"));
            }
        }

        public void CleanupLocks()
        {
            if (!this.WebProject.SettingsGeneral.IsSingleUserMode)
            {
                // Only this machine's rows are read, because IsWindow can judge window handles
                // only on the local desktop.
                DataTable table = this.WebProject.DataQuerier.ExecuteTable(
                    @"SELECT *
					FROM [Lock] 
					WHERE [Computer]=@Computer",
                    this.WebProject.DataQuerier.CreateParameterCollection(
                        this.WebProject.DataQuerier.CreateParameter("@Computer", Environment.MachineName)),
                    new DataCacheInformation(DataCacheUsage.Cache, "Lock"));

                string deleteElementId = string.Empty;

                int totalCount = 0;

                if (table != null)
                {
                    foreach (DataRow row in table.Rows)
                    {
                        int mainWindowHandle;
                        DBHelper.ReadField(out mainWindowHandle, row["MainWindowHandle"]);
                        int id;
                        DBHelper.ReadField(out id, row["ID"]);

                        var handle = new IntPtr(mainWindowHandle);
                        // A handle that no longer names a window means the owning instance is
                        // gone, so its row ID is appended to a comma list such as "3,7".
                        if (!IsWindow(handle))
                        {
                            totalCount++;

                            if (deleteElementId.Length > 0)
                            {
                                deleteElementId += ",";
                            }

                            deleteElementId += Convert.ToString(id);
                        }
                    }
                }

                // The delete runs only when at least one dead row was found, which keeps the IN
                // list from being empty.
                if (totalCount > 0)
                {
                    string command2 = string.Format("DELETE FROM [Lock] WHERE [ID] IN ({0})", deleteElementId);

                    this.WebProject.DataQuerier.ExecuteNonQuery(
                        command2,
                        new DataCacheInformation(DataCacheUsage.Cache, "Lock"));
                }

                // The cutoff is now minus four keep-alive intervals, cut to whole seconds by the
                // int cast.
                var checkDate = DateTime.Now;
                checkDate -= new TimeSpan(
                    0,
                    0,
                    0,
                    (int)(this.WebProject.KeepAliveManager.KeepAliveInterval.TotalSeconds * DeleteKeepAliveToleranceFactor));
                
                // remove all entries that do not appear in keep alive and/or are outdated
                this.WebProject.DataQuerier.ExecuteNonQuery(
                    string.Format(
                        @"DELETE 
						FROM [Lock] 
						WHERE 
						NOT ([MainWindowHandle] IN 
						(
							SELECT [MainWindowHandle] 
							FROM [KeepAlive] 
							WHERE [LastDate]>={0}
						))",
                        this.WebProject.DataQuerier.FormatDateAndTime(checkDate)),
                    new DataCacheInformation(DataCacheUsage.Cache, "Lock"));
            }
        }

        private LockGuard doLock(WebArticle article)
        {
            return this.doLock(LockGuardingType.Article, article == null ? 0 : article.ID);
        }

        private LockGuard doLock(WebDatabase database)
        {
            return this.doLock(LockGuardingType.Database, database == null ? 0 : database.ID);
        }

        /// <summary>
        /// Every Lock overload ends here: setLock decides, the guard records the outcome, and the
        /// guard's CheckCanEdit runs before it is returned.
        /// </summary>
        private LockGuard doLock(LockGuardingType type, int id)
        {
            LockedByInformation lockedByInformation = this.setLock(type, id);
            LockGuard lockGuard;
            if (lockedByInformation.LockState == ItemLockState.LockWasEstablished)
            {
                // On success, the guard carries the real type and ID with an empty
                // LockedByInformation.
                lockGuard = new LockGuard(this, type, id, new LockedByInformation());
            }
            else if (lockedByInformation.LockState == ItemLockState.LockCannotBeEstablished)
            {
                // On failure, the type is None and the guard carries who holds the lock, from
                // which computer and since when.
                lockGuard = new LockGuard(this, LockGuardingType.None, id, lockedByInformation);
            }
            else
            {
                // setLock returns only the two states above, so any other state is treated as an
                // error.
                throw new Exception();
            }

            lockGuard.CheckCanEdit();

            return lockGuard;
        }

        /// <summary>
        /// Depth-first walk over every child page, active or not and visible or not. Each child
        /// goes through checkLocked before its own children, so the first lock found ends the walk
        /// with a LockException. The starting page itself is not checked here.
        /// </summary>
        private void checkForLockedSubPages(IWebPage page)
        {
            if (page != null && !this.WebProject.SettingsGeneral.IsSingleUserMode)
            {
                WebPageCollection list = this.WebProject.PageManager.GetPageChildPages(
                    page,
                    PageRetrieveActiveMode.ActiveAndInactive,
                    PageRetrieveVisibilityMode.VisibleAndInvisible);
                if (list != null)
                {
                    foreach (WebPage pageChild in list)
                    {
                        this.checkLocked(pageChild);
                        this.checkForLockedSubPages(pageChild);
                    }
                }
            }
        }

        private LockedByInformation setLock(LockGuardingType type, int id)
        {
            // An ID of 0 or below (e.g. a null element) and single-user mode both report success
            // with the current user name and write nothing.
            if (id <= 0 || this.WebProject.SettingsGeneral.IsSingleUserMode)
            {
                return new LockedByInformation(
                    ItemLockState.LockWasEstablished,
                    this.WebProject.SettingsGeneral.CurrentUserSamName);
            }

            var date = DateTime.Now;
            // The cutoff for a live owner is now minus two keep-alive intervals.
            var checkDate = date - new TimeSpan(0, 0, 0, (int)(this.WebProject.KeepAliveManager.KeepAliveInterval.TotalSeconds * CheckKeepAliveToleranceFactor));
            // Refreshes the data cache before the read, so the lookup works on current lock rows.
            this.WebProject.DatabaseInformation.RefreshDatabaseCache(true);

            // Returns a lock on this element only when its owner window has a KeepAlive entry at
            // or after the cutoff; stale locks are not returned and get overwritten below.
            DataRow row = this.WebProject.DataQuerier.ExecuteRow(
                string.Format(
                    @"SELECT * 
						FROM [Lock] L 
						WHERE 
						[Type]={0} AND 
						[ElementID]={1} AND 
						[MainWindowHandle] = 
						( 
							SELECT [MainWindowHandle] 
							FROM [KeepAlive] K 
							WHERE K.[MainWindowHandle]=L.[MainWindowHandle] 
							AND K.[LastDate]>={2}
						)",
                    (int)type,
                    id,
                    this.WebProject.DataQuerier.FormatDateAndTime(checkDate)),
                new DataCacheInformation(DataCacheUsage.Cache, "Lock"));

            if (row != null)
            {
                string computer;
                string user;
                DateTime lockDate;
                int mainWindowHandle;
                DBHelper.ReadField(out computer, row["Computer"]);
                DBHelper.ReadField(out user, row["User"]);
                DBHelper.ReadField(out lockDate, row["LockDate"]);
                DBHelper.ReadField(out mainWindowHandle, row["MainWindowHandle"]);

                var handle = new IntPtr(mainWindowHandle);
                
                var itsMyOwnComputer = string.Compare(
                                        computer,
                                        Environment.MachineName,
                                        StringComparison.OrdinalIgnoreCase) == 0;

                var handleIsStillOpen = IsWindow(handle);
                
                // A row from another computer blocks as long as its keep-alive is recent, while a
                // row from this computer blocks only while its window still exists. In both cases,
                // a row owned by this same window does not block, so an element already held can
                // be locked again.
                if ((itsMyOwnComputer && handleIsStillOpen) || (!itsMyOwnComputer))
                {
                    // Locked by another window.
                    if (mainWindowHandle != this.ActiveFormWindowHandle)
                    {
                        return new LockedByInformation(
                            ItemLockState.LockCannotBeEstablished,
                            computer,
                            user,
                            lockDate);
                    }
                }
            }

            // Reached when no live foreign lock exists: all old rows for the element, stale or our
            // own, are removed before one fresh row is written.
            this.WebProject.DataQuerier.ExecuteNonQuery(
                @"DELETE FROM [Lock] 
					WHERE [Type]=@Type AND [ElementID]=@ID",
                this.WebProject.DataQuerier.CreateParameterCollection(
                    this.WebProject.DataQuerier.CreateParameter("@Type", (int)type),
                    this.WebProject.DataQuerier.CreateParameter("@ID", id)),
                new DataCacheInformation(DataCacheUsage.Cache, "Lock"));
            
            using (var updater = this.WebProject.DataQuerier.CreateUpdater())
            {
                // The TOP 1 query only gives the updater a table shape for the new row; the
                // fetched row is left as it is.
                updater.Open(
                    new DataCacheInformation(DataCacheUsage.Cache, "Lock"),
                    "SELECT TOP 1 * FROM [Lock] ");
                row = updater.AddNewRow();
                
                row["Type"] = DBHelper.WriteField((int)type);
                row["ElementID"] = DBHelper.WriteField(id);
                row["LockDate"] = DBHelper.WriteField(DateTime.Now);
                row["User"] = DBHelper.WriteField(this.WebProject.SettingsGeneral.CurrentUserSamName);
                row["Computer"] = DBHelper.WriteField(Environment.MachineName);
                // The stored handle is what CleanupLocks and later setLock calls use to judge
                // whether this owner is still alive.
                row["MainWindowHandle"] = DBHelper.WriteField(this.ActiveFormWindowHandle);
                updater.Update(Ralvenor.VoyagerLibrary.Data.Common.IdentityControl.AutoSelectIdentity);
            }

            // The returned lock date is a second DateTime.Now read, so it can differ slightly from
            // the stored LockDate.
            return new LockedByInformation(
                ItemLockState.LockWasEstablished,
                Environment.MachineName,
                this.WebProject.SettingsGeneral.CurrentUserSamName,
                DateTime.Now);
        }

        /// <summary>
        ///   Checks if the given page is already locked by someone
        /// </summary>
        /// <param name = "page">The page to check for a lock</param>
        private void checkLocked(WebPage page)
        {
            this.WebProject.DatabaseInformation.RefreshDatabaseCache(true);

            // A page lock on the child is checked first and decides the outcome; unlike setLock,
            // this query ignores KeepAlive, so any row present counts.
            DataRow row = this.WebProject.DataQuerier.ExecuteRow(
                @"SELECT *
				FROM [Lock] 
				WHERE [Type]=@Type AND [ElementID]=@ID",
                this.WebProject.DataQuerier.CreateParameterCollection(
                    this.WebProject.DataQuerier.CreateParameter("@Type", (int)LockGuardingType.Page),
                    this.WebProject.DataQuerier.CreateParameter("@ID", page.ID)),
                new DataCacheInformation(DataCacheUsage.Cache, "Lock"));
            if (row == null)
            {
                WebPageItemCollection pageItems = this.WebProject.PageManager.GetPageItems(
                    page,
                    PageRetrieveActiveMode.ActiveAndInactive);
                // A page with no items needs no item check.
                if (pageItems != null && pageItems.Count > 0)
                {
                    // Builds one query for article and database locks on any of the page's items,
                    // ending e.g. "AND ( [ElementID]=5 OR [ElementID]=9 )".
                    var command = string.Format(
                        @"SELECT * 
						FROM [Lock] 
						WHERE ([Type]={0} OR [Type]= {1}) AND ( ", (int)LockGuardingType.Article, (int)LockGuardingType.Database);
                    string elementCondition = string.Empty;
                    foreach (WebPageItem item in pageItems)
                    {
                        if (!string.IsNullOrEmpty(elementCondition))
                        {
                            elementCondition += " OR ";
                        }

                        elementCondition += string.Format(" [ElementID]={0} ", item.ID);
                    }

                    command += elementCondition;
                    command += " ) ";
                    
                    this.WebProject.DatabaseInformation.RefreshDatabaseCache(true);

                    row = this.WebProject.DataQuerier.ExecuteRow(
                        command,
                        new DataCacheInformation(DataCacheUsage.Cache, "Lock"));

                    if (row != null)
                    {
                        // The message names the first locked item found, its parent page and the
                        // locking user.
                        var pageItem =
                            this.WebProject.PageItemManager.GetPageItemByID(
                                DBHelper.ReadFieldInteger(row["ElementID"]));
                        var parentPage = pageItem.Page;                       
                        
                        throw new LockException(
                            string.Format(Resources.Str_WebLockManager_PageIsLockedByUser, pageItem.Name, parentPage.Name, DBHelper.ReadFieldString(row["User"])));
                    }
                }
            }
            else
            {
                // A page lock was found: the message names the locked child page and its user.
                var foundPage = this.WebProject.PageManager.GetPageByID(
                    DBHelper.ReadFieldInteger(row["ElementID"]));
                throw new LockException(
                    string.Format(Resources.Str_WebLockManager_ChildPageIsLockedByUser, foundPage.Name, DBHelper.ReadFieldString(row["User"])));
            }
        }

        /// <summary>
        /// Win32 IsWindow reports whether a handle identifies an existing window on this machine;
        /// handles recorded by other computers cannot be checked this way.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern bool IsWindow(IntPtr hWnd);
    }
}
