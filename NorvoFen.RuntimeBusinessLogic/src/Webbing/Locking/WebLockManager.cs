using System;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Base;
using Ralvenor.VoyagerLibrary.Data.Caching;
using NorvoFen.RuntimeBusinessLogic.Properties;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Containers.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using Ralvenor.VoyagerLibrary.Data.Common;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Locking
{
	/// <summary>
	/// Grants and checks edit locks stored in the shared [Lock] table, so only one desktop window
	/// can edit a page, article, container, paragraph, column or asset at a time. A lock stays valid only
	/// while its owning window's row in [KeepAlive] stays fresh. With user management switched off
	/// (single user), every lock is granted without touching the table.
	/// </summary>
	public class WebLockManager : WebManagerBase
	{
		/// <summary>
		/// Reading a lock tolerates two keep-alive intervals. With a 60 s interval, a lock counts
		/// as held if its window checked in within the last 120 s.
		/// </summary>
		private const int _CHECK_KEEP_ALIVE_TOLERANCE_FACTOR = 2;
		/// <summary>
		/// Cleanup waits longer, four intervals, before it deletes locks. With a 60 s interval that
		/// is 240 s, so a lock that only looks stale to a reader is not yet removed.
		/// </summary>
		private const int _DELETE_KEEP_ALIVE_TOLERANCE_FACTOR = 4;
		private int? _activeFormWindowHandle;

		[DllImport("user32.dll", EntryPoint = "IsWindow")]
		private static extern bool IsWindow(IntPtr hWnd);

		public WebLockManager(WebProject webProject)
			: base(webProject)
		{
		}

		/// <summary>
		/// The handle of the editing main window, written into every lock and keep-alive row; read once from
		/// the process's main window (the process ID where it has none) unless the host sets it.
		/// </summary>
		public int ActiveFormWindowHandle
		{
			get
			{
				if (!_activeFormWindowHandle.HasValue)
				{
					using var process = Process.GetCurrentProcess();
					var handle = process.MainWindowHandle.ToInt32();
					_activeFormWindowHandle = handle != 0 ? handle : process.Id;
				}

				return _activeFormWindowHandle.Value;
			}
			set { _activeFormWindowHandle = value; }
		}

		private bool isSingleUserMode => WebProject.SettingsGeneral.UserManagementDisabled;

		private static DataCacheInformation lockCacheInformation => new(DataCacheUsage.Ignore, new[] { @"Lock" });

		#region Public Lock Members

		public LockGuard Lock(WebPage page, LockDepth depth)
		{
			// A deep lock (for an update including the sub pages) first checks that no sub page and
			// nothing on them is locked.
			if (depth == LockDepth.Deep && !isSingleUserMode)
			{
				checkForLockedSubPages(page);
			}

			return doLock(LockGuardingType.Page, page?.ID ?? 0);
		}

		public LockGuard Lock(WebArticle article) => doLock(LockGuardingType.Article, article.ID);

		public LockGuard Lock(WebContainer container) => doLock(LockGuardingType.Container, container.ID);

		public LockGuard Lock(WebParagraph paragraph) => doLock(LockGuardingType.Paragraph, paragraph.ID);

		public LockGuard Lock(WebParagraphColumn paragraphColumn) => doLock(LockGuardingType.ParagraphColumn, paragraphColumn.ID);

		public LockGuard Lock(WebAsset asset) => doLock(LockGuardingType.Asset, asset.ID);

		#endregion

		#region Public Unlock Members

		public void ClearLock(LockGuardingType type, int id)
		{
			if (!isSingleUserMode)
			{
				WebProject.DataQuerier.ExecuteNonQuery(
					@"DELETE FROM [Lock] 
					WHERE [Type]=@Type AND [ElementID]=@ID",
					WebProject.DataQuerier.CreateParameterCollection(
						WebProject.DataQuerier.CreateParameter(@"@Type", (int)type),
						WebProject.DataQuerier.CreateParameter(@"@ID", id)),
					lockCacheInformation);
			}
		}

		/// <summary>
		/// Deletes the locks of windows of this computer that are gone, and every lock whose window has sent no
		/// keep-alive for four intervals; a read-only project (the widgets project) is left as it is.
		/// </summary>
		public void CleanupLocks()
		{
			if (isSingleUserMode || WebProject.IsReadOnly) return;

			var lockTable = WebProject.DataQuerier.ExecuteTable(
				@"SELECT *
					FROM [Lock] 
					WHERE [Computer]=@Computer",
				WebProject.DataQuerier.CreateParameterCollection(
					WebProject.DataQuerier.CreateParameter(@"@Computer", Environment.MachineName)),
				lockCacheInformation);

			var idsToDelete = lockTable?.Rows.Cast<DataRow>()
				.Where(row => !IsExistingWindow(DBHelper.ReadFieldInteger(row["MainWindowHandle"])))
				.Select(row => DBHelper.ReadFieldInteger(row["ID"]))
				.ToArray() ?? Array.Empty<int>();

			// Skipped when nothing is dead, because an empty IN () list would not be valid SQL.
			if (idsToDelete.Length > 0)
			{
				WebProject.DataQuerier.ExecuteNonQuery(
					$"DELETE FROM [Lock] WHERE [ID] IN ({string.Join(@",", idsToDelete)})",
					lockCacheInformation);
			}

			var oldest = DateTime.Now - TimeSpan.FromSeconds(WebProject.KeepAliveManager.KeepAliveInterval.TotalSeconds * _DELETE_KEEP_ALIVE_TOLERANCE_FACTOR);
			WebProject.DataQuerier.ExecuteNonQuery(
				@"DELETE 
					FROM [Lock] 
					WHERE 
					NOT ([MainWindowHandle] IN 
					(
						SELECT [MainWindowHandle] 
						FROM [KeepAlive] 
						WHERE [LastDate]>=@LastDate
					))",
				WebProject.DataQuerier.CreateParameterCollection(
					WebProject.DataQuerier.CreateParameter(@"@LastDate", oldest)),
				lockCacheInformation);
		}

		#endregion

		#region Private Lock Members

		private LockGuard doLock(LockGuardingType type, int id)
		{
			var lockedBy = setLock(type, id);

			var guard = lockedBy.LockState == ItemLockState.LockWasEstablished
				? new LockGuard(this, type, id, new LockedByInformation())
				// Locked by someone else.
				: new LockGuard(this, LockGuardingType.None, id, lockedBy);

			guard.CheckCanEdit();
			return guard;
		}

		private void checkForLockedSubPages(WebPage page)
		{
			if (page == null) return;

			foreach (WebPage childPage in page.ChildPages)
			{
				checkLocked(childPage);
				checkForLockedSubPages(childPage);
			}
		}

		private LockedByInformation setLock(LockGuardingType type, int id)
		{
			if (id <= 0 || isSingleUserMode)
			{
				return new LockedByInformation(ItemLockState.LockWasEstablished, WebProject.SettingsGeneral.CurrentUserSamName);
			}

			// Matches only locks whose window has a keep-alive within the tolerance. Locks from
			// windows that stopped sending keep-alives are ignored, and are then overwritten below.
			var oldest = DateTime.Now - TimeSpan.FromSeconds(WebProject.KeepAliveManager.KeepAliveInterval.TotalSeconds * _CHECK_KEEP_ALIVE_TOLERANCE_FACTOR);
			var row = WebProject.DataQuerier.ExecuteRow(
				@"SELECT * 
					FROM [Lock] L 
					WHERE 
					[Type]=@Type AND 
					[ElementID]=@ID AND 
					[MainWindowHandle] = 
					( 
						SELECT [MainWindowHandle] 
						FROM [KeepAlive] K 
						WHERE K.[MainWindowHandle]=L.[MainWindowHandle] 
						AND K.[LastDate]>=@LastDate
					)",
				WebProject.DataQuerier.CreateParameterCollection(
					WebProject.DataQuerier.CreateParameter(@"@Type", (int)type),
					WebProject.DataQuerier.CreateParameter(@"@ID", id),
					WebProject.DataQuerier.CreateParameter(@"@LastDate", oldest)),
				lockCacheInformation);

			if (row != null)
			{
				DBHelper.ReadField(out string computer, row["Computer"]);
				DBHelper.ReadField(out string user, row["User"]);
				DBHelper.ReadField(out int mainWindowHandle, row["MainWindowHandle"]);

				var sameComputer = string.Equals(computer, Environment.MachineName, StringComparison.OrdinalIgnoreCase);

				// A lock from a dead window on this computer is ignored. A lock from another computer
				// cannot be tested, so it counts as held unless its handle equals ours.
				if ((!sameComputer || IsExistingWindow(mainWindowHandle)) && mainWindowHandle != ActiveFormWindowHandle)
				{
					return new LockedByInformation(ItemLockState.LockCannotBeEstablished, computer, user);
				}
			}

			ClearLock(type, id);

			using (IAdoNetUpdater updater = WebProject.DataQuerier.CreateUpdater())
			{
				// Opening the updater with a SELECT is what loads the table schema for AddNewRow.
				updater.Open(lockCacheInformation, @"SELECT * FROM [Lock] WHERE [ID]=-1");
				row = updater.AddNewRow();
				row["Type"] = DBHelper.WriteField((int)type);
				row["ElementID"] = DBHelper.WriteField(id);
				row["LockDate"] = DBHelper.WriteField(DateTime.Now);
				row["User"] = DBHelper.WriteField(WebProject.SettingsGeneral.CurrentUserSamName);
				row["Computer"] = DBHelper.WriteField(Environment.MachineName);
				row["MainWindowHandle"] = DBHelper.WriteField(ActiveFormWindowHandle);
				updater.Update(IdentityControl.ReReadIdentityOnAdd);
			}

			return new LockedByInformation(ItemLockState.LockWasEstablished, Environment.MachineName, WebProject.SettingsGeneral.CurrentUserSamName);
		}

		/// <summary>
		/// Throws when the page or one of its articles is locked.
		/// </summary>
		private void checkLocked(WebPage page)
		{
			var row = WebProject.DataQuerier.ExecuteRow(
				@"SELECT *
					FROM [Lock] 
					WHERE [Type]=@Type AND [ElementID]=@ID",
				WebProject.DataQuerier.CreateParameterCollection(
					WebProject.DataQuerier.CreateParameter(@"@Type", (int)LockGuardingType.Page),
					WebProject.DataQuerier.CreateParameter(@"@ID", page.ID)),
				lockCacheInformation);

			if (row != null)
			{
				throw new LockException(string.Format(Resources.Str_WebLockManager_ChildPageIsLockedByUser,
					page.Name,
					DBHelper.ReadFieldString(row["User"])));
			}

			var articles = WebProject.ArticleManager.GetArticles(page);
			// When the page has no articles the query is skipped, because an empty IN list would be
			// invalid SQL.
			if (articles.Count == 0) return;

			row = WebProject.DataQuerier.ExecuteRow(
				$"SELECT * FROM [Lock] WHERE [Type]={(int)LockGuardingType.Article} AND [ElementID] IN ({string.Join(@",", articles.Select(a => a.ID))})",
				lockCacheInformation);

			if (row != null)
			{
				var lockedArticle = articles.First(a => a.ID == DBHelper.ReadFieldInteger(row["ElementID"]));
				throw new LockException(string.Format(Resources.Str_WebLockManager_PageIsLockedByUser,
					lockedArticle.Name,
					page.Name,
					DBHelper.ReadFieldString(row["User"])));
			}
		}

		/// <summary>
		/// Whether the window still exists; where user32 is not there (Mono on Linux) every window counts as
		/// existing, so only the keep-alive decides.
		/// </summary>
		internal static bool IsExistingWindow(int handle)
		{
			try
			{
				return IsWindow(new IntPtr(handle));
			}
			catch (Exception x) when (x is DllNotFoundException || x is EntryPointNotFoundException)
			{
				return true;
			}
		}

		#endregion
	}
}
