/*
 * Records edit locks for pages, page items, assets and areas as rows in a shared [Lock] table.
 * Each row holds the type, the element ID, the user, the computer and the main window handle of
 * the process that took the lock. Every public Lock overload reduces its argument to a
 * LockGuardingType and an ID and hands them to doLock. doLock calls setLock, which either finds a
 * live lock held by another window or writes its own row, and then wraps the outcome in a
 * LockGuard. A lock counts as live only while its window handle has a [KeepAlive] row newer than
 * twice KeepAliveInterval. CleanupLocks deletes rows past four intervals and rows whose local
 * window is gone. In single-user mode no lock rows are read or written.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Threading;
using Zeta.EnterpriseLibrary.Data;
using Zeta.EnterpriseLibrary.Data.Base;
using Zeta.EnterpriseLibrary.Data.Caching;
using Zeta.EnterpriseLibrary.Data.Common;
using Zeta.EnterpriseLibrary.Data.OleDB;
using NorvoFen.Licensing.Standard.Pages;
using NorvoFen.RuntimeBusinessLogic.Code.AppHost;
using NorvoFen.RuntimeBusinessLogic.Code.Lifetime;
using NorvoFen.RuntimeBusinessLogic.Code.Logging;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Assets;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Managers;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects.I18n;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects.Theming;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects.Versioning;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.PageItems;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Code.Zssp;
using NorvoFen.RuntimeBusinessLogic.Code.Zssp.PreProcessing;
using NorvoFen.RuntimeBusinessLogic.Properties;

namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.Locking
{
	public class WebLockManager : WebManagerBase
	{
		/// <summary>
		/// Read from the host's main form on first access and cached for the lifetime of this
		/// manager. setLock writes it into every lock row it creates and compares it with the
		/// stored handle to recognise this process's own locks.
		/// </summary>
		internal int ActiveFormWindowHandle
		{
			get
			{
				if (!_activeFormWindowHandle.HasValue)
				{
					_activeFormWindowHandle = Host.Current.MainFormHandle.ToInt32();
				}

				return _activeFormWindowHandle.Value;
			}
		}

		/// <summary>
		/// setLock's liveness window as a multiple of KeepAliveInterval. With a 30-second interval,
		/// a lock's window must have a KeepAlive row dated within the last 60 seconds.
		/// </summary>
		private const int _CHECK_KEEP_ALIVE_TOLERANCE_FACTOR = 2;
		/// <summary>
		/// CleanupLocks' deletion window. With a 30-second interval, locks whose window has no
		/// KeepAlive row from the last 120 seconds are removed. Between 60 and 120 seconds, setLock
		/// already ignores a lock that cleanup has not yet deleted.
		/// </summary>
		private const int _DELETE_KEEP_ALIVE_TOLERANCE_FACTOR = 4;
		private int? _activeFormWindowHandle;
		/// <summary>
		/// Win32 IsWindow returns true only when the handle names an existing window on this
		/// machine. It is used to spot lock rows left behind by closed processes.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "IsWindow")]
		private static extern bool IsWindow(IntPtr hWnd);


		#region ctor

		public WebLockManager(WebProject webProject)
			: base(webProject)
		{
		}

		#endregion

		#region Public Lock Members

		/// <summary>
		/// Locks only the page itself; child pages are not examined.
		/// </summary>
		public LockGuard Lock(WebPage page)
		{
			return Lock(page, LockDepth.Shallow);
		}

		/// <summary>
		/// For Deep, the whole subtree is walked first (active and inactive, visible and
		/// invisible), and a LockException is thrown if any descendant page or one of its items is
		/// locked. No lock row is written in that case. Single-user mode skips the walk.
		/// </summary>
		public LockGuard Lock(WebPage page, LockDepth depth)
		{
			//
			// check for page locking in case of attempting an update of a page including subpage childs 
			//
			if (depth == LockDepth.Deep)
			{
				if (!WebProject.Settings.IsSingleUserMode)
				{
					checkForLockedSubPages(page);
				}
			}

			//
			// lock or check lock
			//
			if (page == null)
			{
				// ID 0 hits the id <= 0 branch in setLock, so a null page is reported as locked
				// without writing a row.
				return doLock(LockGuardingType.Page, 0);

			}

			return doLock(LockGuardingType.Page, page.ID);
		}

		/// <summary>
		/// Articles and databases get their own guarding types. Any other page item is locked under
		/// the Article type with its own ID.
		/// </summary>
		public LockGuard Lock(WebPageItem pageItem)
		{
			if (pageItem is WebArticle)
			{
				return doLock(pageItem as WebArticle);
			}

			if (pageItem is WebDatabase)
			{
				return doLock(pageItem as WebDatabase);
			}

			return doLock(LockGuardingType.Article, pageItem.ID);
		}

		public LockGuard Lock(WebAsset asset)
		{
			return doLock(LockGuardingType.Asset, asset.ID);
		}

		public LockGuard Lock(string areaName, WebPage page)
		{
			// Stored as an Area-type lock keyed by the page's ID alone.
			return doLock(LockGuardingType.Area, page.ID);
		}

		#endregion

		#region Public Unlock Members

		/// <summary>
		/// Deletes the row for this type and ID whichever user, computer or window holds it. Does
		/// nothing in single-user mode.
		/// </summary>
		public void ClearLock(LockGuardingType type, int id)
		{
			//
			// delete lock
			//
			if (!WebProject.Settings.IsSingleUserMode)
			{
				WebProject.DataQuerier.ExecuteNonQuery(
					@"DELETE FROM [Lock] 
					WHERE [Type]=@Type AND [ElementID]=@ID",
					WebProject.DataQuerier.CreateParameterCollection(
						WebProject.DataQuerier.CreateParameter("@Type", (int)type),
					WebProject.DataQuerier.CreateParameter("@ID", id)),
					new DataCacheInformation(DataCacheUsage.Ignore, new string[] { "Lock" }));
			}
		}

		/// <summary>
		/// First pass: deletes this computer's rows whose stored window handle no longer exists.
		/// Second pass: deletes rows from any computer whose window has no recent KeepAlive entry.
		/// </summary>
		public void CleanupLocks()
		{
			if (!WebProject.Settings.IsSingleUserMode)
			{
				DataTable lockTable = WebProject.DataQuerier.ExecuteTable(
					@"SELECT *
					FROM [Lock] 
					WHERE [Computer]=@Computer",
					WebProject.DataQuerier.CreateParameterCollection(
						WebProject.DataQuerier.CreateParameter("@Computer", Environment.MachineName)),
					new DataCacheInformation(DataCacheUsage.Ignore, new string[] { "Lock" }));

				// Collects the stale IDs as a comma list such as "12,15,20". counter keeps the
				// DELETE from running with an empty IN list.
				string idsToDelete = String.Empty;
				int counter = 0;
				if (lockTable != null)
				{
					foreach (DataRow row in lockTable.Rows)
					{
						int mainWindowHandle;
						int id;

						DBHelper.ReadField(out mainWindowHandle, row["MainWindowHandle"]);
						DBHelper.ReadField(out id, row["ID"]);
						IntPtr intPtrMainWindow = new IntPtr(mainWindowHandle);

						// This row was written on this machine, so a handle that no longer names a
						// window means the owning process's main window has closed.
						if (!IsWindow(intPtrMainWindow))
						{
							counter++;

							if (idsToDelete.Length > 0)
							{
								idsToDelete += ",";
							}

							idsToDelete += Convert.ToString(id);
						}
					}
				}

				if (counter > 0)
				{
					string sql = String.Format("DELETE FROM [Lock] WHERE [ID] IN ({0})", idsToDelete);
					WebProject.DataQuerier.ExecuteNonQuery(sql, new DataCacheInformation(DataCacheUsage.Ignore, new string[] { "Lock" }));
				}

				// Cutoff is now minus four intervals; for example, a 30-second interval deletes
				// locks whose window last reported more than 120 seconds ago.
				DateTime now = DateTime.Now;
				now -= new TimeSpan(0, 0, 0, (int)(WebProject.KeepAliveInterval.TotalSeconds * _DELETE_KEEP_ALIVE_TOLERANCE_FACTOR));

				WebProject.DataQuerier.ExecuteNonQuery(
					String.Format(
@"DELETE 
						FROM [Lock] 
						WHERE 
						NOT ([MainWindowHandle] IN 
						(
							SELECT [MainWindowHandle] 
							FROM [KeepAlive] 
							WHERE [LastDate]>={0}
						))",
WebProject.DataQuerier.FormatDateAndTime(now)),
new DataCacheInformation(DataCacheUsage.Ignore, new string[] { "Lock" }));
			}
		}
		#endregion

		#region Private Lock Members

		private LockGuard doLock(WebArticle article)
		{
			return doLock(LockGuardingType.Article, article.ID);
		}

		private LockGuard doLock(WebDatabase database)
		{
			return doLock(LockGuardingType.Database, database.ID);
		}

		/// <summary>
		/// Shared path of every Lock overload. setLock either establishes the lock or returns the
		/// holder's details.
		/// </summary>
		private LockGuard doLock(LockGuardingType type, int id)
		{
			//
			// get lock
			//
			LockedByInformation lockedBy = setLock(type, id);

			//
			// evaluate lock
			//
			LockGuard guard;

			// On success, the guard carries the requested type and an empty LockedByInformation.
			// Otherwise it carries type None plus the computer, user and date of the holder.
			if (lockedBy.LockState == ItemLockState.LockWasEstablished)
			{
				// ok
				guard = new LockGuard(this, type, id, new LockedByInformation());
			}
			else
			{
				// locked by someone else
				guard = new LockGuard(this, LockGuardingType.None, id, lockedBy);
			}

			//
			// check edit
			//
			guard.CheckCanEdit();

			// The guard reaches the caller only after CheckCanEdit has run on it, in both
			// outcomes.
			return guard;
		}

		/// <summary>
		/// Depth-first recursion over all descendants. checkLocked throws on the first lock it
		/// finds, which aborts the enclosing Lock call.
		/// </summary>
		private void checkForLockedSubPages(IWebPage page)
		{
			if (page != null)
			{
				if (!WebProject.Settings.IsSingleUserMode)
				{
					WebPageCollection childPages;

					childPages = WebProject.PageManager.GetPageChildPages(page, PageRetrieveActiveMode.ActiveAndInactive, PageRetrieveVisibilityMode.VisibleAndInvisible);

					if (childPages != null)
					{
						foreach (WebPage childPage in childPages)
						{
							checkLocked(childPage);
							checkForLockedSubPages(childPage);
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns LockCannotBeEstablished without changing the table when another live window
		/// holds the lock. Otherwise it replaces any row for this type and ID with one owned by
		/// this process.
		/// </summary>
		private LockedByInformation setLock(LockGuardingType type, int id)
		{
			// Non-positive IDs and single-user mode report success without touching the database;
			// only the user name is filled in.
			if (id <= 0 || WebProject.Settings.IsSingleUserMode)
			{
				return new LockedByInformation(ItemLockState.LockWasEstablished, WebProject.Settings.CurrentUserSamName);
			}

			DateTime now;
			DateTime dt;

			int days = 0;
			int hours = 0;
			int minutes = 0;
			now = DateTime.Now;
			dt = now;

			// Liveness cutoff: days, hours and minutes stay zero, so this is now minus
			// KeepAliveInterval × 2, e.g. 60 seconds ago for a 30-second interval.
			now = dt - new TimeSpan(days, hours, minutes, (int)(WebProject.KeepAliveInterval.TotalSeconds * _CHECK_KEEP_ALIVE_TOLERANCE_FACTOR));

			//
			// check for existing lock
			//
			AdoNetOleDBQuerier.RefreshJetCache(WebProject.MicrosoftAccessWebDatabaseFilePath);
			// The Jet cache of the Access file is refreshed first so rows written by other
			// processes are seen. The subquery matches a lock only if its window handle has a
			// KeepAlive row at or after the cutoff.
			DataRow row = WebProject.DataQuerier.ExecuteRow(
				@String.Format(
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
							WebProject.DataQuerier.FormatDateAndTime(now)),
					new DataCacheInformation(DataCacheUsage.Ignore, new string[] { "Lock" }));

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

				IntPtr intPtrMainWindow = new IntPtr(mainWindowHandle);
				bool sameComputer = String.Compare(computer, Environment.MachineName, true) == 0;
				bool sameWindow = IsWindow(intPtrMainWindow);

				// On this computer, a lock blocks only if its window still exists. From another
				// computer, the row alone blocks, because sameWindow is not consulted. In both
				// cases, a stored handle equal to ActiveFormWindowHandle is treated as this
				// process's own lock. Example: stored 1234 from another machine and ours 5678
				// means blocked; stored 5678 means re-acquired.
				if (
					(sameComputer && sameWindow)
					||
					!sameComputer)
				{
					// same main window of same process or different computer
					// find out, whether the window handle is a new one ( window became recreated in the meantime )
					if (mainWindowHandle != ActiveFormWindowHandle)
					{
						// Returns the holder's computer, user and lock date; no row is deleted or
						// written on this path.
						return new LockedByInformation(ItemLockState.LockCannotBeEstablished, computer, user, lockDate);
					}
				}
			}

			//
			// delete possible locks
			//
			WebProject.DataQuerier.ExecuteNonQuery(
				@"DELETE FROM [Lock] 
					WHERE [Type]=@Type AND [ElementID]=@ID",
				WebProject.DataQuerier.CreateParameterCollection(
					WebProject.DataQuerier.CreateParameter("@Type", (int)type),
					WebProject.DataQuerier.CreateParameter("@ID", id)),
				new DataCacheInformation(DataCacheUsage.Ignore, new string[] { "Lock" }));

			//
			// create lock
			//
			using (IAdoNetUpdater updater = WebProject.DataQuerier.CreateUpdater())
			{
				// The preceding DELETE has removed any stale, own or dead-window row for this type
				// and ID, so this insert replaces it. The updater is opened on a one-row SELECT of
				// [Lock] so AddNewRow can append to that table.
				updater.Open(new DataCacheInformation(DataCacheUsage.Ignore, new string[] { "Lock" }), "SELECT TOP 1 * \r\n" +
					@"						FROM [Lock]");

				row = updater.AddNewRow();

				row["Type"] = DBHelper.WriteField((int)type);
				row["ElementID"] = DBHelper.WriteField(id);
				row["LockDate"] = DBHelper.WriteField(DateTime.Now);

				row["User"] = DBHelper.WriteField(WebProject.Settings.CurrentUserSamName);
				row["Computer"] = DBHelper.WriteField(Environment.MachineName);
				// Lets later setLock calls from this process recognise the row as its own, and
				// lets CleanupLocks test it with IsWindow.
				row["MainWindowHandle"] = DBHelper.WriteField(ActiveFormWindowHandle);

				updater.Update(IdentityControl.ReReadIdentityOnAdd);
			}


			return new LockedByInformation(ItemLockState.LockWasEstablished, Environment.MachineName, WebProject.Settings.CurrentUserSamName, DateTime.Now);
		}

		/// <summary>
		/// Unlike setLock, this check ignores KeepAlive freshness: any row for the page, or for one
		/// of its articles or databases, counts. A match throws a LockException with a localized
		/// message naming the user.
		/// </summary>
		private void checkLocked(WebPage page)
		{
			DataRow row;

			//
			// page lock
			//
			AdoNetOleDBQuerier.RefreshJetCache(WebProject.MicrosoftAccessWebDatabaseFilePath);
			row = WebProject.DataQuerier.ExecuteRow(
@"SELECT *
				FROM [Lock] 
				WHERE [Type]=@Type AND [ElementID]=@ID",
WebProject.DataQuerier.CreateParameterCollection(
	WebProject.DataQuerier.CreateParameter("@Type", (int)LockGuardingType.Page),
	WebProject.DataQuerier.CreateParameter("@ID", page.ID)),
new DataCacheInformation(DataCacheUsage.Ignore, new string[] { "Lock" }));

			// Items are searched only when the page itself has no lock row.
			if (row == null)
			{
				//
				// page item lock
				//
				WebPageItemCollection items = page.GetPageItems(PageRetrieveActiveMode.ActiveAndInactive, PageItemRetrieveReleaseMode.ReleasedAndUnreleased, VersioningVersion.CurrentVersion);
				if (items != null && items.Count > 0)
				{

					// For items with IDs 3 and 7, the query ends as "WHERE ([Type]=a OR [Type]=d)
					// AND ( [ElementID]=3 OR [ElementID]=7 )". The query is built only when at
					// least one item exists.
					string sql = String.Format(
@"SELECT * 
						FROM [Lock] 
						WHERE ([Type]={0} OR [Type]= {1}) AND ( ", (int)LockGuardingType.Article, (int)LockGuardingType.Database);

					string inner = string.Empty;

					foreach (WebPageItem item in items)
					{
						if (!String.IsNullOrEmpty(inner))
						{
							inner += " OR ";
						}
						inner += string.Format(" [ElementID]={0} ", item.ID);
					}

					sql += inner;
					sql += " ) ";

					AdoNetOleDBQuerier.RefreshJetCache(WebProject.MicrosoftAccessWebDatabaseFilePath);
					row = WebProject.DataQuerier.ExecuteRow(
						sql,
						new DataCacheInformation(DataCacheUsage.Ignore, new string[] { "Lock" }));

					if (row != null)
					{

						WebPageItem lockedPageItem;

						// Only the first matching row is reported. The item and its page are
						// resolved again to get their names for the message.
						lockedPageItem = WebProject.PageItemManager.GetPageItemByID(DBHelper.ReadFieldInteger(row["ElementID"]), VersioningVersion.CurrentVersion);
						WebPage lockedPageItemPage = lockedPageItem.Page;

						throw new LockException(String.Format(Resources.Str_WebLockManager_PageIsLockedByUser,
							lockedPageItem.Name,
							lockedPageItemPage.Name,
							DBHelper.ReadFieldString(row["User"])));
					}
				}
			}
			else
			{
				// page lock found
				WebPage lockedPage = WebProject.PageManager.GetPageByID(DBHelper.ReadFieldInteger(row["ElementID"]));

				// Page-lock case: the message names the locked child page and the user stored in
				// the row.
				throw new LockException(String.Format(Resources.Str_WebLockManager_ChildPageIsLockedByUser,
					lockedPage.Name,
					DBHelper.ReadFieldString(row["User"])));
			}
		}



		#endregion
	}
}
