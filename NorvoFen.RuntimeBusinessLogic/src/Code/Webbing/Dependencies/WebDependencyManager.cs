/*
 * Decides which web pages must be rebuilt when pages, page items, assets, project folders or
 * template files change. It does this by setting pages to Changed, invalidating cached render code
 * and queueing file jobs for output that moved or was deleted. The CheckDependencies overloads are
 * the entry points and take a before or after check mode. The page paths compare the stored row
 * with the edited object on host thread-pool workers, then dirty navigation neighbours and
 * referencing pages and rewrite object IDs through PropagateObjectID. Reasons are queued under
 * _thisLock and written in batches by FlushDirtyReasons. Collections shared between before and
 * after steps require the before step to run first.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using Zeta.EnterpriseLibrary.Common;
using Zeta.EnterpriseLibrary.Common.Collections;
using Zeta.EnterpriseLibrary.Common.IO;
using Zeta.EnterpriseLibrary.Data;
using Zeta.EnterpriseLibrary.Data.Base;
using Zeta.EnterpriseLibrary.Data.Caching;
using Zeta.EnterpriseLibrary.Data.Common;
using Zeta.EnterpriseLibrary.Data.OleDB;
using Zeta.EnterpriseLibrary.Tools;
using Zeta.EnterpriseLibrary.Windows.Common;
using Zeta.EnterpriseLibrary.Windows.Sorting;
using NorvoFen.RuntimeBase.Code.Collections;
using NorvoFen.RuntimeBase.Code.Model;
using NorvoFen.RuntimeBase.Code.ThreadPooling;
using NorvoFen.RuntimeBusinessLogic.Code.AppHost;
using NorvoFen.RuntimeBusinessLogic.Code.Publishing;
using NorvoFen.RuntimeBusinessLogic.Code.Rendering.Caching;
using NorvoFen.RuntimeBusinessLogic.Code.Rendering.Core;
using NorvoFen.RuntimeBusinessLogic.Code.Rendering.FileOperations;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Assets;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Entities;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Managers;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects.Versioning;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.PageItems;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.Dependencies
{
	/// <summary>
	/// Central class for dependency management. Evaluates dependencies and sets pages to dirty.
	/// </summary>
	public class WebDependencyManager : WebManagerBase
	{
		// to protect instance members from multi-threaded abuse
		readonly object _thisLock = new object();

		/// <summary>
		/// Instance switch combined with the per-thread suppression flag in Enabled; it starts
		/// true, so checks run until a caller turns them off.
		/// </summary>
		private bool _enabled = true;
		/// <summary>
		/// ThreadStatic keeps one copy of this flag per thread. internalSetPageDirty raises it only
		/// on the thread that is writing a build state, so Enabled on other threads, including pool
		/// workers, is unaffected.
		/// </summary>
		[ThreadStatic]
		private static bool _suppressDependencyChecks;
		/// <summary>
		/// When true, PropagateObjectID rewrites references even when the old and new IDs are
		/// equal.
		/// </summary>
		private bool _forcePropagateObjectID = false;
		/// <summary>
		/// When true, PropagateProjectFolderPrefix re-stores descendant pages even when the prefix
		/// did not change.
		/// </summary>
		private bool _forcePropagateProjectFolderPrefix = false;
		/// <summary>
		/// Backing delegates for the PageDirty and PageItemDirty events; the synchronized accessors
		/// below combine handlers into these fields, and onPageDirty and onPageItemDirty invoke
		/// them.
		/// </summary>
		private EventHandler<PageDirtyEventArgs> PageDirtyEvent;
		private EventHandler<PageItemDirtyEventArgs> PageItemDirtyEvent;
		/// <summary>
		/// IDs of pages whose folder or root folder changed. The before-update worker adds them and
		/// the after-update worker removes them, each while locking this list.
		/// </summary>
		private readonly List<int> _needPropagatePageFolderIDs = new List<int>();
		/// <summary>
		/// In-memory queue of dirty reasons; entries are appended under _thisLock and removed only
		/// by FlushDirtyReasons, which writes them to the DependencyDirtyReason table.
		/// </summary>
		private readonly List<PageDirtyReasonInfo> _pageDirtyReasonInfos = new List<PageDirtyReasonInfo>();
		/// <summary>
		/// Cached render code per page and item. Most dirtying paths invalidate entries here, but
		/// PropagateProjectFolderTemplate and an already-Changed page in internalSetPageDirty do
		/// not.
		/// </summary>
		private readonly RenderCodeCacheManager _codeCacheManager;
		/// <summary>
		/// One keyword store reused by every updateKeywords call; access is serialized by locking
		/// this object.
		/// </summary>
		private readonly RenderedPageKeywordsStorage _keywordsStorage;

		/// <summary>
		/// Both helpers are created for the same project as the base manager and are kept for the
		/// lifetime of this instance.
		/// </summary>
		public WebDependencyManager (WebProject webProject)
		: base (webProject)
		{
			_codeCacheManager = new RenderCodeCacheManager (webProject);
			_keywordsStorage = new RenderedPageKeywordsStorage (webProject);

			// The Closing subscription lets queued reasons be written and the finalizer cancelled
			// when the project closes.
			webProject.Closing += new EventHandler (webProject_Closing);
		}

		/// <summary>
		/// The finalizer writes out queued reasons on the finalizer thread; it is suppressed once
		/// the project closes.
		/// </summary>
		~WebDependencyManager ()
		{
			FlushDirtyReasons ();
		}

		public void SetSubtreeDirty (WebPage page)
		{
			SetSubtreeDirty (page, null);
		}

		/// <summary>
		/// Only the descendants of page are marked, with PageDirtyReason.PageNavigation, through
		/// doSetSubtreeDirty; page itself keeps its build state. Both project flags are set
		/// afterwards even when page has no children.
		/// </summary>
		public void SetSubtreeDirty (WebPage page, string reason)
		{
			doSetSubtreeDirty (page, reason);
			WebProject.BuildStateModified = true;
			WebProject.AllProjectFolderBuildStatesModified = true;
		}

		/// <summary>
		/// All four SetPageDirty overloads end in internalSetPageDirty with
		/// PageDirtyReason.Unknown; the ID overloads ignore ID 0 and load the page through
		/// PageManager first.
		/// </summary>
		public void SetPageDirty (WebPage page)
		{
			internalSetPageDirty (page, null, PageDirtyReason.Unknown);
		}

		public void SetPageDirty (WebPage page, string reason)
		{
			internalSetPageDirty (page, reason, PageDirtyReason.Unknown);
		}

		public void SetPageDirty (int pageID)
		{
			internalSetPageDirty (pageID, null, PageDirtyReason.Unknown);
		}

		public void SetPageDirty (int pageID, string reason)
		{
			internalSetPageDirty (pageID, reason, PageDirtyReason.Unknown);
		}
	
		/// <summary>
		/// Walks every file in the templates folder of each active template link; a null link list
		/// does nothing. The file index restarts at 1 for each link and only feeds progress text.
		/// </summary>
		public void CheckForModifiedTemplateFiles ()
		{
			WebFileChangeManager fileChangeManager = new WebFileChangeManager (WebProject);

			WebSettingsTemplateLink[] templateLinks = WebProject.Settings.ActiveTemplateLinks;
			if (templateLinks != null)
			{
				foreach (WebSettingsTemplateLink templateLink in templateLinks)
				{
					int templateFileIndex = 0;

					foreach (FileInfo fileInfo in templateLink.TemplateProject.Settings.TemplatesFolder.GetFiles ())
					{
						templateFileIndex++;

						if (this.RenderGui != null)
						{
							this.RenderGui.SetCompleteProgressText (
								string.Format (NorvoFen.RuntimeBusinessLogic.Properties.Resources.Str_WebDependencyManager_ProcessingTemplateFile, templateFileIndex, fileInfo.FullName));
						}

						// Pages are dirtied before the change manager marks the file, so an
						// exception from setPagesDirtyByTemplateFile leaves the file unmarked.
						if (fileChangeManager.HasFileChanged (fileInfo))
						{
							setPagesDirtyByTemplateFile (fileInfo);
							fileChangeManager.MarkFileAsChanged (fileInfo);
						}
					}
				}
			}
		}

		/// <summary>
		/// Marks every page Changed through SetAllPagesDirty, then queues copying of all peripheral
		/// files for the given version; the operation manager is disposed when the using block
		/// ends.
		/// </summary>
		public void SetWebProjectRebuildAll (VersioningVersion versioningVersion)
		{
			SetAllPagesDirty ();

			using (RenderFileOperationManager fileOperationManager = new RenderFileOperationManager (WebProject, versioningVersion))
			{
				fileOperationManager.AddTodoJobCopyAllPeripheralFiles ();
			}
		}

		/// <summary>
		/// Scans only pages with a nonzero ActiveBegin or ActiveEnd. When WebHelper.IsActive for
		/// the row's dates disagrees with the stored Active column, the column is rewritten and the
		/// page is dirtied; rows that already agree cause no write.
		/// </summary>
		public void UpdatePagesActiveState ()
		{
			DataTable dataTable = WebProject.DataQuerier.ExecuteTable (@"SELECT *
				FROM [Page] 
				WHERE ([ActiveBegin] IS NOT NULL AND [ActiveBegin]<>0)
				OR ([ActiveEnd] IS NOT NULL AND [ActiveEnd]<>0)",
				new DataCacheInformation ("Page"));
			if (dataTable != null)
			{
				int pageIndex = 0;

				foreach (DataRow dataRow in dataTable.Rows)
				{
					pageIndex++;

					if (this.RenderGui != null)
					{
						 this.RenderGui.SetCompleteProgressText (
							 string.Format (NorvoFen.RuntimeBusinessLogic.Properties.Resources.Str_WebDependencyManager_ProcessingPage, pageIndex, dataRow["Name"]));
					}

					DateTime activeBegin;
					DateTime activeEnd;
					DBHelper.ReadField (out activeBegin, dataRow["ActiveBegin"]);
					DBHelper.ReadField (out activeEnd, dataRow["ActiveEnd"]);
					// The SQL filter lets through any non-null nonzero value; this second test
					// skips rows where neither date passes DBObjectBase.IsDateValid.
					if (DBObjectBase.IsDateValid (activeBegin) || DBObjectBase.IsDateValid (activeEnd))
					{
						bool isActive;
						DBHelper.ReadField (out isActive, dataRow["Active"]);

						int pageID;
						DBHelper.ReadField (out pageID, dataRow["ID"]);

						bool stateChanged = false;

						if (WebHelper.IsActive (true, activeBegin, activeEnd))
						{
							if (! isActive)
							{
								WebProject.DataQuerier.ExecuteNonQuery (
									@"UPDATE [Page]
										SET [Active]=$(true)
										WHERE [ID]=@ID",
									WebProject.DataQuerier.CreateParameterCollection (WebProject.DataQuerier.CreateParameter ("@ID", pageID)),
									new DataCacheInformation ("Page"));
								stateChanged = true;
							}
						}
						else
						{
							if (isActive)
							{
								WebProject.DataQuerier.ExecuteNonQuery (
									@"UPDATE [Page]
										SET [Active]=$(false)
										WHERE [ID]=@ID",
									WebProject.DataQuerier.CreateParameterCollection (WebProject.DataQuerier.CreateParameter ("@ID", pageID)),
									new DataCacheInformation ("Page"));
								stateChanged = true;
							}
						}

						if (stateChanged)
						{
							// The page is loaded after its Active column was updated. Navigation
							// neighbours are dirtied first, then pages that reference it, and
							// finally the page itself with PageSelfModified.
							WebPage dirtyPage = WebProject.PageManager.GetPageByID (pageID);
							setNavDirty (dirtyPage);
							setRefDirty (dirtyPage);

							internalSetPageDirty (dirtyPage, null, PageDirtyReason.PageSelfModified);
						}
					}
				}
			}
		}

		/// <summary>
		/// Same scan as UpdatePagesActiveState, but for page items. Rows are read from the
		/// LatestVersion table, while the Active update is written to the table named for
		/// CurrentVersion. Each changed row goes to SetPageItemDirty(int), which also dirties the
		/// owning page.
		/// </summary>
		public void UpdatePageItemsActiveState ()
		{
			DataTable dataTable = WebProject.DataQuerier.ExecuteTable (
				string.Format (@"SELECT *
					FROM [{0}] 
					WHERE ([ActiveBegin] IS NOT NULL AND [ActiveBegin]<>0)
					OR ([ActiveEnd] IS NOT NULL AND [ActiveEnd]<>0)",
					WebPageItem.GetTableNameFromVersioningVersion (VersioningVersion.LatestVersion)),
				new DataCacheInformation ("PageItem", "PageItemVersion"));
			if (dataTable != null)
			{
				int pageItemIndex = 0;

				foreach (DataRow dataRow in dataTable.Rows)
				{
					pageItemIndex++;

					if (this.RenderGui != null)
					{
						this.RenderGui.SetCompleteProgressText (
							string.Format (NorvoFen.RuntimeBusinessLogic.Properties.Resources.Str_WebDependencyManager_ProcessingPageItem, pageItemIndex, dataRow["Name"]));
					}

					DateTime activeBegin;
					DateTime activeEnd;
					DBHelper.ReadField (out activeBegin, dataRow["ActiveBegin"]);
					DBHelper.ReadField (out activeEnd, dataRow["ActiveEnd"]);
					if (DBObjectBase.IsDateValid (activeBegin) || DBObjectBase.IsDateValid (activeEnd))
					{
						bool isActive;
						DBHelper.ReadField (out isActive, dataRow["Active"]);

						if (WebHelper.IsActive (true, activeBegin, activeEnd))
						{
							if (! isActive)
							{
								// The row's ID column is read into pageID and handed to
								// SetPageItemDirty(int), which treats it as an item ID.
								int pageID;
								DBHelper.ReadField (out pageID, dataRow["ID"]);

								WebProject.DataQuerier.ExecuteNonQuery (
									string.Format (@"UPDATE [{0}]
										SET [Active]=$(true)
										WHERE [ID]=@ID",
									WebPageItem.GetTableNameFromVersioningVersion (VersioningVersion.CurrentVersion)),
									WebProject.DataQuerier.CreateParameterCollection (WebProject.DataQuerier.CreateParameter ("@ID", pageID)),
									new DataCacheInformation ("PageItem", "PageItemVersion"));

								SetPageItemDirty (pageID);
							}
						}
						else
						{
							if (isActive)
							{
								int pageID;
								DBHelper.ReadField (out pageID, dataRow["ID"]);

								WebProject.DataQuerier.ExecuteNonQuery (
									string.Format (@"UPDATE [{0}]
										SET [Active]=$(false)
										WHERE [ID]=@ID",
									WebPageItem.GetTableNameFromVersioningVersion (VersioningVersion.CurrentVersion)),
									WebProject.DataQuerier.CreateParameterCollection (WebProject.DataQuerier.CreateParameter ("@ID", pageID)),
									new DataCacheInformation ("PageItem", "PageItemVersion"));

								SetPageItemDirty (pageID);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Uses the same WHERE clause as UpdatePagesActiveState, so the count equals the rows that
		/// method iterates, including rows its date-validity test later skips.
		/// </summary>
		public int GetPagesActiveStateCount ()
		{
			return ConvertHelper.ToInt32 (WebProject.DataQuerier.ExecuteValue (@"SELECT COUNT(*)
				FROM [Page] 
				WHERE ([ActiveBegin] IS NOT NULL AND [ActiveBegin]<>0)
				OR ([ActiveEnd] IS NOT NULL AND [ActiveEnd]<>0)",
				new DataCacheInformation ("Page")));
		}

		/// <summary>
		/// Counts with the same filter and the same LatestVersion table as
		/// UpdatePageItemsActiveState, so it matches the rows that method iterates.
		/// </summary>
		public int GetPageItemsActiveStateCount ()
		{
			return ConvertHelper.ToInt32 (WebProject.DataQuerier.ExecuteValue (
				string.Format (@"SELECT COUNT(*)
					FROM [{0}] 
					WHERE ([ActiveBegin] IS NOT NULL AND [ActiveBegin]<>0)
					OR ([ActiveEnd] IS NOT NULL AND [ActiveEnd]<>0)",
					WebPageItem.GetTableNameFromVersioningVersion (VersioningVersion.LatestVersion)),
				new DataCacheInformation ("PageItem", "PageItemVersion")));
		}

		/// <summary>
		/// Empty pages are ignored; otherwise the Built state is written at once and a Built-type
		/// reason is queued with the page's ID and name.
		/// </summary>
		public void SetPageBuilt (WebPage page)
		{
			if (! WebPage.IsNullOrEmpty (page))
			{
				page.StoreBuildState (PageBuildState.Built);
				storeDirtyReason (page, NorvoFen.RuntimeBusinessLogic.Properties.Resources.Str_WebDependencyManager_SettingPageToBuilt, DependencyDirtyReasonType.Built);
			}
		}

		/// <summary>
		/// Batch form: PageManager writes the state for all IDs at once, then one Built reason per
		/// ID is queued. No page objects are loaded, so these reasons carry no page name.
		/// </summary>
		public void SetPagesBuilt (int[] pageIDs)
		{
			WebProject.PageManager.StorePagesBuildState (pageIDs, PageBuildState.Built);
			storeDirtyReasons (pageIDs, NorvoFen.RuntimeBusinessLogic.Properties.Resources.Str_WebDependencyManager_SettingPageToBuilt, DependencyDirtyReasonType.Built);
		}

		/// <summary>
		/// Order matters: handlers see the item before anything changes, then its cached code is
		/// invalidated, and then the page given by item.PageID is dirtied. An item whose PageID is
		/// 0 still fires the event and loses its cache, but no page is dirtied.
		/// </summary>
		public void SetPageItemDirty (WebPageItem item)
		{
			if (! WebPageItem.IsNullOrEmpty (item))
			{
				onPageItemDirty (item);
				_codeCacheManager.InvalidatePageItemCode (item.ID, PageDirtyReason.PageItemModified);
				internalSetPageDirty (item.PageID, null, PageDirtyReason.PageItemModified);
			}
		}

		/// <summary>
		/// ID 0 is ignored; otherwise the current version is loaded, and an empty result is then
		/// ignored by the overload above.
		/// </summary>
		public void SetPageItemDirty (int itemID)
		{
			if (itemID != 0)
			{
				WebPageItem dirtyItem = WebProject.PageItemManager.GetPageItemByID (itemID, VersioningVersion.CurrentVersion);
				SetPageItemDirty (dirtyItem);
			}
		}
 
		public void SetAllPagesDirty ()
		{
			SetAllPagesDirty (null);
		}

		/// <summary>
		/// Bypasses internalSetPageDirty. A single UPDATE sets every page to Changed, so no
		/// PageDirty event fires, and one reason with PageID 0 is queued instead of one per page. A
		/// null or empty reason uses the plain resource text; otherwise the text is formatted
		/// around the given reason.
		/// </summary>
		public void SetAllPagesDirty (string reason)
		{
			_codeCacheManager.InvalidateAllPageCodes ();

			string reason2;
			if (string.IsNullOrEmpty (reason))
				reason2 = NorvoFen.RuntimeBusinessLogic.Properties.Resources.Str_WebDependencyManager_SettingAllPagesToDirty;
			else
				reason2 = string.Format (NorvoFen.RuntimeBusinessLogic.Properties.Resources.Str_WebDependencyManager_SettingAllPagesToDirtyReason, reason);
			storeDirtyReason (null, reason2, DependencyDirtyReasonType.Dirty);

			WebProject.DataQuerier.ExecuteNonQuery (@"UPDATE [Page] 
				SET [BuildState]=@State",
				WebProject.DataQuerier.CreateParameterCollection (WebProject.DataQuerier.CreateParameter ("@State", (int) PageBuildState.Changed)),
				new DataCacheInformation ("Page"));

			WebProject.ModifyDate = DateTime.Now;
			WebProject.BuildStateModified = true;
			WebProject.AllProjectFolderBuildStatesModified = true;
		}

		public void SetAllProjectFolderPagesDirty (WebProjectFolder projectFolder)
		{
			SetAllProjectFolderPagesDirty (projectFolder, null);
		}

		/// <summary>
		/// An empty folder falls back to SetAllPagesDirty. Otherwise only pages whose
		/// ProjectFolderID matches are set Changed, but cached code for all pages is invalidated.
		/// The project's and this folder's build-state flags are set, but
		/// AllProjectFolderBuildStatesModified is not.
		/// </summary>
		public void SetAllProjectFolderPagesDirty (WebProjectFolder projectFolder, string reason)
		{
			if (WebPage.IsNullOrEmpty (projectFolder))
			{
				SetAllPagesDirty (reason);
			}
			else
			{
			    _codeCacheManager.InvalidateAllPageCodes ();

                string reason2;
                if (string.IsNullOrEmpty(reason))
                    reason2 = string.Format(NorvoFen.RuntimeBusinessLogic.Properties.Resources.SR_WebDependencyManager_SetAllProjectFolderPagesDirty_OfProjectFolderIDDirty, projectFolder.NameOrTitle, projectFolder.ID);
                else
                    reason2 = string.Format(NorvoFen.RuntimeBusinessLogic.Properties.Resources.SR_WebDependencyManager_SetAllProjectFolderPagesDirty_PagesOfProjectFolderIDDirtyReason, projectFolder.NameOrTitle, projectFolder.ID, reason);
                storeDirtyReason(null, reason2, DependencyDirtyReasonType.Dirty);

				WebProject.DataQuerier.ExecuteNonQuery (@"UPDATE [Page] 
					SET [BuildState]=@State
					WHERE [ProjectFolderID]=@ProjectFolderID",
					WebProject.DataQuerier.CreateParameterCollection (WebProject.DataQuerier.CreateParameter ("@State", (int) PageBuildState.Changed),
					WebProject.DataQuerier.CreateParameter ("@ProjectFolderID", projectFolder.ID)),
					new DataCacheInformation ("Page"));

				WebProject.ModifyDate = DateTime.Now;
				WebProject.BuildStateModified = true;
				projectFolder.BuildStateModified = true;
			}
		}

		/// <summary>
		/// Queues a publish copy job for the current version; no page is dirtied.
		/// </summary>
		public void NotifyFileCreated (FileInfo filePath)
		{
			using (PublishFileOperationManager fileOperationManager = new PublishFileOperationManager (WebProject, VersioningVersion.CurrentVersion))
			{
				fileOperationManager.AddTodoJobCopy (filePath);
			}
		}

		/// <summary>
		/// Queues a publish delete job for the current version; like NotifyFileCreated, it does not
		/// touch page build states.
		/// </summary>
		public void NotifyFileDeleted (FileInfo filePath)
		{
			using (PublishFileOperationManager fileOperationManager = new PublishFileOperationManager (WebProject, VersioningVersion.CurrentVersion))
			{
				fileOperationManager.AddTodoJobDelete (filePath);
			}
		}

		/// <summary>
		/// Recomputes keywords for every page, whether active or inactive, dirty or clean, one page
		/// at a time under the keyword-storage lock. A null ID list does nothing.
		/// </summary>
		public void UpdateAllKeywords ()
		{
			IntCollection allPageIDs = WebProject.PageManager.GetAllPageIDs (PageRetrieveActiveMode.ActiveAndInactive,
				PageRetrieveDirtyMode.DirtyAndClean);
			if (allPageIDs != null)
			{
				foreach (int pageID in allPageIDs)
				{
					updateKeywords (pageID);
				}
			}
		}

		public void PropagateObjectID (string oldObjectID, string newObjectID)
		{
			PropagateObjectID (oldObjectID, newObjectID, false);
		}

		/// <summary>
		/// Runs when forced by the argument or the property, or when the two IDs differ by ordinal
		/// comparison. Six table passes follow. Only the Page.TargetUrl pass and the
		/// PageItemVersion pass dirty anything (navigation and items respectively); the asset,
		/// text, attribute and page-settings passes only rewrite stored values.
		/// </summary>
		public void PropagateObjectID (string oldObjectID, string newObjectID, bool force)
		{
			if (force || _forcePropagateObjectID || oldObjectID != newObjectID)
			{
				// Quotes are doubled so the ID can sit inside SQL string literals, and null
				// becomes empty. For example, O'Neil becomes O''Neil, and the LIKE pattern becomes
				// %O''Neil%.
				string sqlObjectID = (oldObjectID ?? string.Empty).Replace ("'", "''");
				string stringToSearch = string.Format ("%{0}%", sqlObjectID);
				// LIKE only pre-filters rows; this regex replaces only occurrences bounded by word
				// boundaries. For example, with old ID abc and value "abc abcd", only the first
				// word is replaced and abcd stays.
				Regex regexCompleteWord = new Regex ("\\b" + StringHelper.EscapeRXCharacters (oldObjectID) + "\\b", RegexOptions.Singleline);

				// NavLinks
				using (IAdoNetUpdater navLinksUpdater = WebProject.DataQuerier.CreateUpdater ())
				{
					// Navigation links must equal the old ID exactly. Every matching row gets the
					// new ID and its page's navigation is dirtied; then one Update writes all
					// rows.
					navLinksUpdater.Open (
						new DataCacheInformation ("Page"),
						string.Format (@"SELECT * 
							FROM [Page] 
							WHERE [TargetUrl]='{0}'", sqlObjectID));
					if (navLinksUpdater.Rows.Count > 0)
					{
						foreach (DataRow dataRow in navLinksUpdater.Rows)
						{
							dataRow["TargetUrl"] = newObjectID;

							int pageID;
							DBHelper.ReadField (out pageID, dataRow["ID"]);
							setNavDirty (pageID);
						}

						navLinksUpdater.Update (IdentityControl.TryRefillIdentityColumnAuto);
					}
				}

				// PageItemRefs and ItemAttributes
				using (IAdoNetUpdater parameterTextUpdater = WebProject.DataQuerier.CreateUpdater ())
				{
					// Rows are fetched only when FieldValues matches the LIKE pattern, but on
					// those rows both FieldValues and Index are rewritten with the same regex.
					parameterTextUpdater.Open (
						new DataCacheInformation ("PageItemVersion"),
						string.Format (@"SELECT *
							FROM [PageItemVersion] 
							WHERE [FieldValues] LIKE '{0}'", stringToSearch));
					if (parameterTextUpdater.Rows.Count > 0)
					{
						foreach (DataRow dataRow in parameterTextUpdater.Rows)
						{
							string newValues = regexCompleteWord.Replace (DBHelper.ReadFieldString (dataRow["FieldValues"]), newObjectID);
							dataRow["FieldValues"] = DBHelper.WriteField (newValues);

							string newIndex = regexCompleteWord.Replace (DBHelper.ReadFieldString (dataRow["Index"]), newObjectID);
							dataRow["Index"] = DBHelper.WriteField (newIndex);

							// Unlike the other passes, this one writes after each row. The item to
							// dirty comes from VersionAssociatedID, and SetPageItemDirty reloads
							// that item's current version.
							parameterTextUpdater.Update (IdentityControl.TryRefillIdentityColumnAuto);

							int pageItemID;
							DBHelper.ReadField (out pageItemID, dataRow["VersionAssociatedID"]);

							SetPageItemDirty (pageItemID);
						}
					}
				}

				// Asset parameters
				using (IAdoNetUpdater assetParametersUpdater = WebProject.DataQuerier.CreateUpdater ())
				{
					// Each of the three form URL columns is replaced only on exact equality with
					// the old ID; the others are written back unchanged.
					assetParametersUpdater.Open (new DataCacheInformation ("Asset"),
						string.Format (@"SELECT * 
							FROM [Asset] 
							WHERE [FormSuccessUrl]='{0}' OR 
							[FormErrorUrl]='{0}' OR 
							[FormActionUrl]='{0}'", sqlObjectID));
					if (assetParametersUpdater.Rows.Count > 0)
					{
						foreach (DataRow dataRow in assetParametersUpdater.Rows)
						{
							string formSuccessUrl = DBHelper.ReadFieldString (dataRow["FormSuccessUrl"]);
							string formErrorUrl = DBHelper.ReadFieldString (dataRow["FormErrorUrl"]);
							string formActionUrl = DBHelper.ReadFieldString (dataRow["FormActionUrl"]);

							if (formSuccessUrl == oldObjectID)
								formSuccessUrl = newObjectID;
							if (formErrorUrl == oldObjectID)
								formErrorUrl = newObjectID;
							if (formActionUrl == oldObjectID)
								formActionUrl = newObjectID;

							dataRow["FormSuccessUrl"] = DBHelper.WriteField (formSuccessUrl);
							dataRow["FormErrorUrl"] = DBHelper.WriteField (formErrorUrl);
							dataRow["FormActionUrl"] = DBHelper.WriteField (formActionUrl);
						}

						assetParametersUpdater.Update (IdentityControl.TryRefillIdentityColumnAuto);
					}
				}

				// text assets
				using (IAdoNetUpdater textAssetUpdater = WebProject.DataQuerier.CreateUpdater ())
				{
					// Only versions whose owning Asset row has Type 1 are searched; {0} takes that
					// number and {1} the LIKE pattern. Values are rewritten with the word-boundary
					// regex.
					textAssetUpdater.Open (new DataCacheInformation ("AssetVersion"),
						string.Format (@"SELECT *
							FROM [AssetVersion] 
							WHERE [Value] LIKE '{1}' AND [VersionAssociatedID] IN
							(
								SELECT [ID]
								FROM [Asset]
								WHERE [Type]={0}
							)", 1, stringToSearch));

					if (textAssetUpdater.Rows.Count > 0)
					{
						foreach (DataRow dataRow in textAssetUpdater.Rows)
						{
							string newValue = regexCompleteWord.Replace (DBHelper.ReadFieldString (dataRow["Value"]), newObjectID);
							dataRow["Value"] = DBHelper.WriteField (newValue);
						}

						textAssetUpdater.Update (IdentityControl.TryRefillIdentityColumnAuto);
					}
				}

				// file/image asset versions parameters
				using (IAdoNetUpdater assetVersionsParametersUpdater = WebProject.DataQuerier.CreateUpdater ())
				{
					// Attribute values of any type are searched here, whereas GetReferencesTo
					// restricts attributes to Type 1.
					assetVersionsParametersUpdater.Open (new DataCacheInformation ("Attribute"),
						string.Format (@"SELECT *
							FROM [Attribute] 
							WHERE [Value] LIKE '{0}'", stringToSearch));
					if (assetVersionsParametersUpdater.Rows.Count > 0)
					{
						foreach (DataRow dataRow in assetVersionsParametersUpdater.Rows)
						{
							string newValue = regexCompleteWord.Replace (DBHelper.ReadFieldString (dataRow["Value"]), newObjectID);
							dataRow["Value"] = DBHelper.WriteField (newValue);
						}

						assetVersionsParametersUpdater.Update (IdentityControl.TryRefillIdentityColumnAuto);
					}
				}

				// Page parameters
				using (IAdoNetUpdater pageParametersUpdater = WebProject.DataQuerier.CreateUpdater ())
				{
					// Page Settings text is rewritten in place; these pages are not dirtied by
					// this pass.
					pageParametersUpdater.Open (
						new DataCacheInformation ("Page"),
						string.Format (@"SELECT *
							FROM [Page] 
							WHERE [Settings] LIKE '{0}'", stringToSearch));
					if (pageParametersUpdater.Rows.Count > 0)
					{
						foreach (DataRow dataRow in pageParametersUpdater.Rows)
						{
							string newValue = regexCompleteWord.Replace (DBHelper.ReadFieldString (dataRow["Settings"]), newObjectID);
							dataRow["Settings"] = DBHelper.WriteField (newValue);
						}

						pageParametersUpdater.Update (IdentityControl.TryRefillIdentityColumnAuto);
					}
				}
			}
		}

		/// <summary>
		/// oldPrefix and newPrefix only decide whether to run. When it runs, every descendant page
		/// of pf, active or not and dirty or clean, is loaded and stored again.
		/// </summary>
		public void PropagateProjectFolderPrefix (WebProjectFolder pf, string oldPrefix, string newPrefix)
		{
			if (_forcePropagateProjectFolderPrefix || oldPrefix != newPrefix)
			{
				IntCollection allChildPageIDsDeep = WebProject.PageManager.GetAllChildPageIDsDeep (pf.ID, PageRetrieveActiveMode.ActiveAndInactive, PageRetrieveDirtyMode.DirtyAndClean);
				if (allChildPageIDsDeep != null)
				{
					foreach (int pageID in allChildPageIDsDeep)
					{
						// The folder's own ID is skipped in case the deep child list contains it.
						if (pageID != pf.ID)
						{
							WebPage page = WebProject.PageManager.GetPageByID (pageID);
							page.Store ();
						}
					}
				}
			}
		}

		/// <summary>
		/// Only pages in the folder with no template of their own (null or empty) are set Changed.
		/// No event fires, no cached code is invalidated and no reason is queued.
		/// </summary>
		public void PropagateProjectFolderTemplate (WebProjectFolder pf)
		{
			WebProject.DataQuerier.ExecuteNonQuery (@"UPDATE [Page] 
				SET [BuildState]=@State
				WHERE ([Template] IS NULL OR [Template]='')
				AND [ProjectFolderID]=@ID",
				WebProject.DataQuerier.CreateParameterCollection (WebProject.DataQuerier.CreateParameter ("@State", (int) PageBuildState.Changed),
				WebProject.DataQuerier.CreateParameter ("@ID", pf.ID)),
				new DataCacheInformation ("Page"));
		}

		/// <summary>
		/// Each non-null set is cleared and refilled, and a null set skips its query. With null or
		/// empty targets nothing runs, and the sets keep whatever they held before.
		/// </summary>
		public void GetReferencesTo (string[] targets, Set<int> refPageIDs, Set<int> refPageItemIDs, Set<int> refFormIDs, Set<int> refTextIDs, Set<int> refAttributeIDs)
		{
			if ((targets != null) && (targets.Length > 0))
			{
				// Pages
				if (refPageIDs != null)
				{
					refPageIDs.Clear ();

					// For example, targets a and b'c give WHERE TargetUrl='a' OR TargetUrl='b''c'.
					string commandText = @"SELECT * FROM [Page] WHERE " +
						convertListToOr (targets, "TargetUrl='~~xx~~'");
					DataTable dataTable = WebProject.DataQuerier.ExecuteTable (commandText, new DataCacheInformation ("Page"));

					if (dataTable != null)
					{
						foreach (DataRow dataRow in dataTable.Rows)
						{
							int id = DBHelper.ReadFieldInteger (dataRow["ID"]);
							refPageIDs.Add (id);
						}
					}
				}

				// PageItems
				if (refPageItemIDs != null)
				{
					refPageItemIDs.Clear ();

					// Targets are regex-escaped and joined into alternatives. For example, a and b
					// give \b(a\b)|(\bb\b), so either target must stand as a whole word.
					Regex regexCompleteWord = new Regex ("\\b(" +
						convertListToOr (targets, "~~xx~~", @"\b)|(\b", true) + @"\b)",
						RegexOptions.Singleline);

					// LIKE pre-filters and the regex confirms each row. String.Format fills {0}
					// with the table name everywhere, including inside each OR fragment. For every
					// confirmed item its owning page is also added to refPageIDs, so that set
					// holds both navigation-link pages and item owners; the set was cleared above,
					// before these adds.
					string commandText = string.Format (@"SELECT [{0}].[ID] AS ID, [PageID], [{0}].[FieldValues] AS DatabaseFieldValues FROM [{0}] WHERE " +
						convertListToOr (targets, "[{0}].[FieldValues] LIKE '%~~xx~~%' "), WebPageItem.GetTableNameFromVersioningVersion (VersioningVersion.CurrentVersion));
					DataTable dataTable = WebProject.DataQuerier.ExecuteTable (commandText, new DataCacheInformation ("PageItem", "PageItemVersion"));

					if (dataTable != null)
					{
						foreach (DataRow dataRow in dataTable.Rows)
						{
							string fieldValues = DBHelper.ReadFieldString (dataRow["DatabaseFieldValues"]);
							bool found = regexCompleteWord.IsMatch (fieldValues);
							if (found)
							{
								int id = DBHelper.ReadFieldInteger (dataRow["ID"]);
								refPageItemIDs.Add (id);

								if (refPageIDs != null)
								{
									int pageID = DBHelper.ReadFieldInteger (dataRow["PageID"]);
									refPageIDs.Add (pageID);
								}
							}
						}
					}
				}

				// Forms
				if (refFormIDs != null)
				{
					refFormIDs.Clear ();

					// Form URLs are searched across all asset versions. Any of the three URL
					// columns equal to a target counts, and no regex check follows because the SQL
					// comparison is already exact.
					string commandText = string.Format (@"SELECT * FROM [{0}] WHERE {1}",
						WebAsset.GetTableNameFromVersioningVersion (VersioningVersion.AllVersions),
						convertListToOr (targets, @"[FormSuccessUrl]='~~xx~~' OR [FormErrorUrl]='~~xx~~' OR [FormActionUrl]='~~xx~~' "));
					DataTable dataTable = WebProject.DataQuerier.ExecuteTable (commandText, new DataCacheInformation ("Asset", "AssetVersion"));
					if (dataTable != null)
					{
						foreach (DataRow dataRow in dataTable.Rows)
						{
							int id = DBHelper.ReadFieldInteger (dataRow["ID"]);
							refFormIDs.Add (id);
						}
					}
				}

				// Texts
				if (refTextIDs != null)
				{
					refTextIDs.Clear ();

					Regex regexCompleteWord = new Regex ("\\b(" +
						convertListToOr (targets, "~~xx~~", @"\b)|(\b", true) + @"\b)",
						RegexOptions.Singleline);

					// Text assets are Asset rows of Type 1; LIKE pre-filters and the shared
					// word-boundary regex confirms each row.
					string commandText =
						string.Format (@"SELECT [ID], [Value] FROM [Asset] WHERE [Type]={0} AND ",
						1) + convertListToOr (targets, @"[Value] LIKE '%~~xx~~%' ");
					DataTable dataTable = WebProject.DataQuerier.ExecuteTable (commandText, new DataCacheInformation ("Asset", "AssetItemVersion"));
					if (dataTable != null)
					{
						foreach (DataRow dataRow in dataTable.Rows)
						{
							bool found = regexCompleteWord.IsMatch (DBHelper.ReadFieldString (dataRow["Value"]));
							if (found)
							{
								int id = DBHelper.ReadFieldInteger (dataRow["ID"]);
								refTextIDs.Add (id);
							}
						}
					}
				}

				// Attributes
				if (refAttributeIDs != null)
				{
					refAttributeIDs.Clear ();

					Regex regexCompleteWord = new Regex ("\\b(" +
						convertListToOr (targets, "~~xx~~", @"\b)|(\b", true) + @"\b)",
						RegexOptions.Singleline);

					// Attributes of Type 1 use the same LIKE-then-regex pattern as text assets.
					string commandText = string.Format (@"SELECT [ID], [Value] FROM [Attribute] WHERE [Type]={0} AND ", 1) +
						convertListToOr (targets, @"[Value] LIKE '%~~xx~~%' ");
					DataTable dataTable = WebProject.DataQuerier.ExecuteTable (commandText, new DataCacheInformation ("Attribute"));
					if (dataTable != null)
					{
						foreach (DataRow dataRow in dataTable.Rows)
						{
							bool found = regexCompleteWord.IsMatch (DBHelper.ReadFieldString (dataRow["Value"]));
							if (found)
							{
								int id = DBHelper.ReadFieldInteger (dataRow["ID"]);
								refAttributeIDs.Add (id);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Joins with " OR " and doubles quotes, which suits SQL fragments.
		/// </summary>
		private static string convertListToOr (ICollection<string> targets, string fragment)
		{
			return convertListToOr (targets, fragment, " OR ");
		}

		/// <summary>
		/// Joins with the given separator, without regex escaping.
		/// </summary>
		private static string convertListToOr (ICollection<string> targets, string fragment, string or)
		{
			return convertListToOr (targets, fragment, or, false);
		}

		/// <summary>
		/// Replaces the placeholder ~~xx~~ in fragment with each target and joins the results. A
		/// separator is added only once dest is non-empty, so an empty first result, such as an
		/// empty target with a bare placeholder fragment, gets no separator after it. Regex
		/// escaping takes the place of quote doubling. A null or empty collection returns an empty
		/// string.
		/// </summary>
		private static string convertListToOr (ICollection<string> targets, string fragment, string or, bool doRegularExpressionEscape)
		{
			string dest = string.Empty;

			if (targets != null && targets.Count > 0)
			{
				foreach (string target in targets)
				{
					if (! string.IsNullOrEmpty (dest))
					{
						dest += or;
					}

					string target2 = target;
					if (doRegularExpressionEscape)
					{
						target2 = StringHelper.EscapeRXCharacters (target2);
					}
					else if (target2 != null)
					{
						// Without regex escaping, a null target reaches String.Replace as null,
						// which removes the placeholder from the fragment.
						target2 = target2.Replace ("'", "''");
					}

					string fragment2 = fragment.Replace ("~~xx~~", target2);
					dest += fragment2;
				}
			}

			return dest;
		}

		/// <summary>
		/// Returns false when checks are switched off, or when this thread is inside
		/// internalSetPageDirty's state write. The setter locks, but the getter reads without a
		/// lock.
		/// </summary>
		public bool Enabled
		{
			get { return _enabled && ! _suppressDependencyChecks; }
			set
			{
				lock (_thisLock)
				{
					_enabled = value;
				}
			}
		}

		/// <summary>
		/// Read by PropagateObjectID; stored as a plain field without locking.
		/// </summary>
		public bool ForcePropagateObjectID
		{
			get { return _forcePropagateObjectID; }
			set { _forcePropagateObjectID = value; }
		}

		/// <summary>
		/// Read by PropagateProjectFolderPrefix; stored as a plain field without locking.
		/// </summary>
		public bool ForcePropagateProjectFolderPrefix
		{
			get { return _forcePropagateProjectFolderPrefix; }
			set { _forcePropagateProjectFolderPrefix = value; }
		}

		/// <summary>
		/// Queues a project-wide reason with PageID 0 and type Undefined; does nothing while the
		/// project setting is off.
		/// </summary>
		public void StoreDirtyReason (string reason)
		{
			if (this.storeDependencyDirtyReason)
			{
				StoreDirtyReason (null, reason);
			}
		}

		/// <summary>
		/// Queues a reason of type Undefined for page, or a project-wide reason when page is null.
		/// </summary>
		public void StoreDirtyReason (WebPage page, string reason)
		{
			if (this.storeDependencyDirtyReason)
			{
				storeDirtyReason (page, reason, DependencyDirtyReasonType.Undefined);
			}
		}

		/// <summary>
		/// Both dictionaries are keyed by project folder ID. The before-update step records the
		/// stored ObjectID and TemplateFile, and the after-update step compares them with the new
		/// values. They are accessed without a lock.
		/// </summary>
		readonly Dictionary<int, string> _projectFolderObjectIDs = new Dictionary<int, string> ();
		readonly Dictionary<int, string> _projectFolderTemplateFiles = new Dictionary<int, string> ();
		/// <summary>
		/// Maps an item ID to the page it was stored on before being moved. BeforeStore of articles
		/// and databases writes it, the keyword worker consumes each entry once, and both lock the
		/// dictionary.
		/// </summary>
		readonly Dictionary<int, int> _pageItemMovedOldPageID = new Dictionary<int, int> ();

		/// <summary>
		/// ID 0 is ignored; otherwise the page is loaded and passed to the WebPage overload, which
		/// also ignores empty pages.
		/// </summary>
		private void internalSetPageDirty (int pageID, string reason, PageDirtyReason dirtyReason)
		{
			if (pageID != 0)
			{
				WebPage page = WebProject.PageManager.GetPageByID (pageID);
				internalSetPageDirty (page, reason, dirtyReason);
			}
		}

		/// <summary>
		/// Only queues the reason in memory; nothing reaches the database until FlushDirtyReasons.
		/// A null page gives PageID 0 and no name, which is how project-wide reasons are recorded.
		/// </summary>
		private void storeDirtyReason (IWebPage page, string reason, DependencyDirtyReasonType type)
		{
			if (this.storeDependencyDirtyReason)
			{
				PageDirtyReasonInfo pageDirtyReasonInfo = new PageDirtyReasonInfo ();
				pageDirtyReasonInfo.Type = type;
				pageDirtyReasonInfo.PageID = page == null ? 0 : page.ID;
				pageDirtyReasonInfo.PageName = page == null ? null : page.Name;
				pageDirtyReasonInfo.Reason = reason;

				lock (_thisLock)
				{
					_pageDirtyReasonInfos.Add (pageDirtyReasonInfo);
				}
			}
		}

		/// <summary>
		/// Holding the lock across the whole loop keeps all entries of one call together in the
		/// queue.
		/// </summary>
		private void storeDirtyReasons (IEnumerable<int> pageIDs, string reason, DependencyDirtyReasonType type)
		{
			if (this.storeDependencyDirtyReason)
			{
				lock (_thisLock)
				{
					foreach (int pageID in pageIDs)
					{
						PageDirtyReasonInfo pageDirtyReasonInfo = new PageDirtyReasonInfo ();
						pageDirtyReasonInfo.Type = type;
						pageDirtyReasonInfo.PageID = pageID;
						pageDirtyReasonInfo.Reason = reason;

						_pageDirtyReasonInfos.Add (pageDirtyReasonInfo);
					}
				}
			}
		}

		/// <summary>
		/// Writes all queued reasons in one batch and empties the queue. It does not check the
		/// project setting, since entries are only queued while that setting is on.
		/// </summary>
		public void FlushDirtyReasons ()
		{
			lock (_thisLock)
			{
				if (_pageDirtyReasonInfos.Count > 0)
				{
					using (IAdoNetUpdater updater = WebProject.DataQuerier.CreateUpdater ())
					{
						// The query fetches at most one existing row; the loop below only appends
						// new rows to the updater.
						updater.Open (
							new DataCacheInformation ("DependencyDirtyReason"),
							@"SELECT TOP 1 * 
							FROM [DependencyDirtyReason]");

						foreach (PageDirtyReasonInfo pageDirtyReasonInfo in _pageDirtyReasonInfos)
						{
							DataRow dataRow = updater.AddNewRow ();

							dataRow["Type"] = DBHelper.WriteField (pageDirtyReasonInfo.Type);
							dataRow["PageID"] = DBHelper.WriteField (pageDirtyReasonInfo.PageID);
							dataRow["PageName"] = DBHelper.WriteField (pageDirtyReasonInfo.PageName);
							dataRow["Reason"] = DBHelper.WriteField (pageDirtyReasonInfo.Reason);
							dataRow["Date"] = DBHelper.WriteField (pageDirtyReasonInfo.Date);
							// User, machine and Windows account are taken at flush time, so they
							// describe the flushing thread's context rather than the moment the
							// reason was queued.
							dataRow["LoggedInUserName"] = DBHelper.WriteField (WebProject.Settings.CurrentUserSamName);
							dataRow["WindowsMachineName"] = DBHelper.WriteField (System.Environment.MachineName);
							dataRow["WindowsUserName"] = DBHelper.WriteField (string.Format ("{0}\\{1}", System.Environment.UserDomainName, System.Environment.UserName));
						}

						// The queue is cleared before Update runs, so an exception from Update
						// drops these entries instead of keeping them for a later flush.
						_pageDirtyReasonInfos.Clear ();

						updater.Update (IdentityControl.TryRefillIdentityColumnAuto);
					}
				}
			}
		}

		/// <summary>
		/// Flushes first so queued reasons are included. Returns null if the setting is off or the
		/// query returns no table. The LEFT JOIN supplies the page Name, which is empty for
		/// project-wide rows. Rows are newest first, Trim removes the final line break, and no rows
		/// give an empty string.
		/// </summary>
		public string GetAllDirtyReasons ()
		{
			FlushDirtyReasons ();

			if (! this.storeDependencyDirtyReason)
				return null;

			DataTable dataTable = WebProject.DataQuerier.ExecuteTable (@"SELECT r.*, p.* 
				FROM [DependencyDirtyReason] r 
				LEFT OUTER JOIN [Page] p 
				ON r.PageID=p.ID 
				ORDER BY r.[Date] DESC",
				new DataCacheInformation ("Page", "DependencyDirtyReason"));
			if (dataTable == null)
				return null;

			string result = string.Empty;

			foreach (DataRow dataRow in dataTable.Rows)
			{
				string r = string.Format (Properties.Resources.Str_WebDependencyManager_WebDependencyManagerGetAllDirtyReasons + Environment.NewLine, 
					DBHelper.ReadFieldDateTime (dataRow["Date"]), 
					StringHelper.GetEnumDescription ((DependencyDirtyReasonType) DBHelper.ReadFieldInteger (dataRow["Type"])),
					DBHelper.ReadFieldString (dataRow["Name"]), 
					DBHelper.ReadFieldInteger (dataRow["PageID"]), 
					DBHelper.ReadFieldString (dataRow["Reason"]));
				result += r;
			}

			return result.Trim ();
		}

		/// <summary>
		/// Flushes first, then returns only the Reason texts for page.ID, newest first and one per
		/// line; page must not be null, since its ID is read.
		/// </summary>
		public string GetDirtyReason (WebPage page)
		{
			FlushDirtyReasons ();
			
			if (! this.storeDependencyDirtyReason)
				return null;

			DataTable dataTable = WebProject.DataQuerier.ExecuteTable (
				@"SELECT *
					FROM [DependencyDirtyReason] 
					WHERE [PageID]=@PageID
					ORDER BY [Date] DESC",
				WebProject.DataQuerier.CreateParameterCollection (WebProject.DataQuerier.CreateParameter ("@PageID", page.ID)),
				new DataCacheInformation ("DependencyDirtyReason"));
			if (dataTable == null)
				return null;

			string result = string.Empty;

			foreach (DataRow dataRow in dataTable.Rows)
			{
				result += DBHelper.ReadFieldString (dataRow["Reason"]) + Environment.NewLine;
			}

			return result.Trim ();
		}

		/// <summary>
		/// Flushing first means reasons still queued for this page are also deleted rather than
		/// written afterwards.
		/// </summary>
		public void ClearDirtyReason (WebPage page)
		{
			FlushDirtyReasons ();
			
			if (! this.storeDependencyDirtyReason)
				return;

			WebProject.DataQuerier.ExecuteNonQuery (
				@"DELETE FROM [DependencyDirtyReason] 
					WHERE [PageID]=@ID",
				WebProject.DataQuerier.CreateParameterCollection (WebProject.DataQuerier.CreateParameter ("@ID", page.ID)),
				new DataCacheInformation ("DependencyDirtyReason"));
		}

		/// <summary>
		/// Flushes and then deletes every stored reason; queued reasons therefore do not survive
		/// either.
		/// </summary>
		public void ClearAllDirtyReasons ()
		{
			FlushDirtyReasons ();
			
			if (! this.storeDependencyDirtyReason)
				return;

			WebProject.DataQuerier.ExecuteNonQuery (
				@"DELETE 
					FROM [DependencyDirtyReason]",
				new DataCacheInformation ("DependencyDirtyReason"));
		}

		/// <summary>
		/// Above 5000 stored rows, everything is deleted; otherwise only the 500 highest IDs are
		/// kept. For example, 1200 rows leave the newest 500, 5000 rows also leave 500, and 5001
		/// rows leave none.
		/// </summary>
		public void CleanupOldDirtyReasons ()
		{
			FlushDirtyReasons ();
			
			if (! this.storeDependencyDirtyReason)
				return;

			int count = Convert.ToInt32 (WebProject.DataQuerier.ExecuteValue (
				@"SELECT COUNT(*) 
					FROM [DependencyDirtyReason]",
				new DataCacheInformation ("DependencyDirtyReason")));
			if (count > 5000)
			{
				ClearAllDirtyReasons ();
			}
			else
			{
				WebProject.DataQuerier.ExecuteNonQuery (
					@"DELETE  
						FROM [DependencyDirtyReason]  
						WHERE NOT [ID] IN  
						(  
							SELECT TOP 500 [ID]  
							FROM [DependencyDirtyReason]  
							ORDER BY [ID] DESC  
						)",
					new DataCacheInformation ("DependencyDirtyReason"));
			}
		}

		/// <summary>
		/// BeforeStore and BeforeDelete take the before path. Every other mode takes the after
		/// path, where data is read as a changed flag that defaults to false.
		/// </summary>
		public void CheckDependencies (WebPage item, DependencyCheckMode checkMode, VersioningVersion versioningVersion, object data)
		{
			if (! this.Enabled)
				return;

			if (WebPage.IsNullOrEmpty (item))
				return;

			if (checkMode == DependencyCheckMode.BeforeStore || checkMode == DependencyCheckMode.BeforeDelete)
			{
				checkDependenciesBeforeUpdate (item, checkMode, versioningVersion);
			}
			else
			{
				checkDependenciesAfterUpdate (item, data);
			}
		}

		/// <summary>
		/// Passes null data, so the after path never dirties the page itself as changed; only
		/// folder propagation and keywords run.
		/// </summary>
		public void CheckDependenciesPosition (WebPage item, DependencyCheckMode checkMode, VersioningVersion versioningVersion)
		{
			CheckDependencies (item, checkMode, versioningVersion, null);
		}
	
		/// <summary>
		/// A wait cursor is shown while checking. Besides the page logic, the before path records
		/// the stored ObjectID and template, and the after path compares them.
		/// </summary>
		public void CheckDependencies (WebProjectFolder item, DependencyCheckMode checkMode, VersioningVersion versioningVersion)
		{
			if (! this.Enabled)
				return;

			if (WebPage.IsNullOrEmpty (item))
				return;

			using (new WaitCursor ())
			{
				if (checkMode == DependencyCheckMode.BeforeStore || checkMode == DependencyCheckMode.BeforeDelete)
				{
					checkDependenciesBeforeUpdate (item, checkMode, versioningVersion);
				}
				else
				{
					checkDependenciesAfterUpdate (item);
				}
			}
		}

		public void CheckDependenciesPosition (WebProjectFolder item, DependencyCheckMode checkMode, VersioningVersion versioningVersion)
		{
			CheckDependencies (item, checkMode, versioningVersion);
		}

		/// <summary>
		/// The IDs are copied when the work item is queued, so the worker uses the item's page at
		/// that time even if the item object changes later.
		/// </summary>
		class UpdateKeywordsThreadQueueWorkItemCallbackParameters : ThreadQueueWorkItemCallbackParameters
		{
			public int ItemID { get; set; }
			
			public int PageID { get; set; }
		}

		/// <summary>
		/// The item itself is not checked for null or empty here. On BeforeStore, item.PageID is
		/// already the new page, so SetPageItemDirty dirties that page. If the stored item sits on
		/// another page, the old page is recorded and dirtied and the method returns. Any other
		/// mode queues a keyword refresh.
		/// </summary>
		public void CheckDependencies (WebArticle item, DependencyCheckMode checkMode, VersioningVersion versioningVersion)
		{
			if (! this.Enabled)
				return;

			if (checkMode == DependencyCheckMode.BeforeStore)
			{
				SetPageItemDirty (item);

				WebArticle storedItem = WebProject.PageItemManager.GetArticleByID (item.ID, VersioningVersion.CurrentVersion);
				if (storedItem != null && storedItem.PageID != item.PageID)
				{
					lock (_pageItemMovedOldPageID)
					{
						_pageItemMovedOldPageID[item.ID] = storedItem.PageID;
					}
					internalSetPageDirty (storedItem.PageID, null, PageDirtyReason.PageItemModified);
					return;
				}
			}
			else
			{
				ThreadPoolManager threadPoolManager = Host.Current.ThreadPoolManager;
				AsynchronousMode asyncMode = AsynchronousMode.Thread;
				// The worker refreshes keywords for the item's current page, then for its old page
				// if a move was recorded, removing that entry so it is used only once.
				threadPoolManager.QueueWorkItem (
					asyncMode,
					delegate (ThreadQueueWorkItemCallbackParameters parameters) {
						UpdateKeywordsThreadQueueWorkItemCallbackParameters p = (UpdateKeywordsThreadQueueWorkItemCallbackParameters) parameters;
						AdoNetOleDBQuerier.RefreshJetCache (WebProject.MicrosoftAccessWebDatabaseFilePath);
						updateKeywords (p.PageID);
						lock (_pageItemMovedOldPageID)
						{
							if (_pageItemMovedOldPageID.ContainsKey (p.ItemID))
							{
								updateKeywords (_pageItemMovedOldPageID[p.ItemID]);
								_pageItemMovedOldPageID.Remove (p.ItemID);
							}
						}
					},
					new UpdateKeywordsThreadQueueWorkItemCallbackParameters
					{
						ItemID = item.ID,
						PageID = item.PageID
					});
			}
		}

		/// <summary>
		/// Only marks the item dirty on BeforeStore; moves are not tracked and no keyword refresh
		/// is queued.
		/// </summary>
		public void CheckDependenciesPosition (WebArticle item, DependencyCheckMode checkMode, VersioningVersion versioningVersion)
		{
			if (! this.Enabled)
				return;

			if (checkMode == DependencyCheckMode.BeforeStore)
			{
				SetPageItemDirty (item);
			}
		}

		/// <summary>
		/// Same flow as the WebArticle overload, except that the stored item is checked with
		/// IsNullOrEmpty instead of a null test.
		/// </summary>
		public void CheckDependencies (WebDatabase item, DependencyCheckMode checkMode, VersioningVersion versioningVersion)
		{
			if (! this.Enabled)
				return;

			if (checkMode == DependencyCheckMode.BeforeStore)
			{
				SetPageItemDirty (item);

				WebDatabase storedItem = WebProject.PageItemManager.GetDatabaseByID (item.ID, VersioningVersion.CurrentVersion);
				if (! WebDatabase.IsNullOrEmpty (storedItem) && storedItem.PageID != item.PageID)
				{
					lock (_pageItemMovedOldPageID)
					{
						_pageItemMovedOldPageID[item.ID] = storedItem.PageID;
					}
					internalSetPageDirty (storedItem.PageID, null, PageDirtyReason.PageItemModified);
					return;
				}
			}
			else
			{
				ThreadPoolManager threadPoolManager = Host.Current.ThreadPoolManager;
				AsynchronousMode asyncMode = AsynchronousMode.Thread;
				threadPoolManager.QueueWorkItem (
					asyncMode,
					delegate (ThreadQueueWorkItemCallbackParameters parameters) {
						UpdateKeywordsThreadQueueWorkItemCallbackParameters p = (UpdateKeywordsThreadQueueWorkItemCallbackParameters) parameters;
						AdoNetOleDBQuerier.RefreshJetCache (WebProject.MicrosoftAccessWebDatabaseFilePath);
						updateKeywords (p.PageID);
						lock (_pageItemMovedOldPageID)
						{
							if (_pageItemMovedOldPageID.ContainsKey (p.ItemID))
							{
								updateKeywords (_pageItemMovedOldPageID[p.ItemID]);
								_pageItemMovedOldPageID.Remove (p.ItemID);
							}
						}
					},
					new UpdateKeywordsThreadQueueWorkItemCallbackParameters
					{
						ItemID = item.ID,
						PageID = item.PageID
					});
			}
		}

		/// <summary>
		/// Items that are neither articles nor databases are ignored.
		/// </summary>
		public void CheckDependenciesPosition (WebPageItem item, DependencyCheckMode checkMode, VersioningVersion versioningVersion)
		{
			if (item is WebArticle)
			{
				CheckDependenciesPosition (item as WebArticle, checkMode, versioningVersion);
			}
			else if (item is WebDatabase)
			{
				CheckDependenciesPosition (item as WebDatabase, checkMode, versioningVersion);
			}
		}

		/// <summary>
		/// Same as the article position check: only BeforeStore marks the item dirty.
		/// </summary>
		public void CheckDependenciesPosition (WebDatabase item, DependencyCheckMode checkMode, VersioningVersion versioningVersion)
		{
			if (! this.Enabled)
				return;

			if (checkMode == DependencyCheckMode.BeforeStore)
			{
				SetPageItemDirty (item);
			}
		}

		/// <summary>
		/// The first matching type wins, so an object matching several of these types is handled by
		/// the earliest branch.
		/// </summary>
		public void CheckDependencies (WebAsset item, DependencyCheckMode checkMode, VersioningVersion versioningVersion)
		{
			if (item is WebImageAsset)
			{
				CheckDependencies (item as WebImageAsset, checkMode, versioningVersion);
			}
			else if (item is WebFileAsset)
			{
				CheckDependencies (item as WebFileAsset, checkMode, versioningVersion);
			}
			else if (item is WebFormAsset)
			{
				CheckDependencies (item as WebFormAsset, checkMode, versioningVersion);
			}
			else if (item is WebFolderAsset)
			{
				CheckDependencies (item as WebFolderAsset, checkMode, versioningVersion);
			}
			else if (item is WebTextAsset)
			{
				CheckDependencies (item as WebTextAsset, checkMode, versioningVersion);
			}
		}

		/// <summary>
		/// Enabled is not checked here, so the BeforeDelete dirtying and the AfterStore page
		/// dirtying run even while checks are switched off; only the type-specific overloads check
		/// it. After a store, the owning page is dirtied and its modify date is set to now through
		/// item.Page.
		/// </summary>
		public void CheckDependencies (WebPageItem item, DependencyCheckMode checkMode, VersioningVersion versioningVersion)
		{
			if (checkMode == DependencyCheckMode.BeforeDelete)
			{
				SetPageItemDirty (item);
			}

			if (item is WebArticle)
			{
				CheckDependencies (item as WebArticle, checkMode, versioningVersion);
			}
			else if (item is WebDatabase)
			{
				CheckDependencies (item as WebDatabase, checkMode, versioningVersion);
			}

			if (checkMode == DependencyCheckMode.AfterStore)
			{
				internalSetPageDirty (item.PageID, null, PageDirtyReason.PageItemModified);

				WebPage modifiedPage = item.Page;
				modifiedPage.StoreModifyDate (DateTime.Now);
			}
		}

		/// <summary>
		/// BeforeDelete queues deletion of the asset's output. BeforeStore rewrites references from
		/// the stored object ID to the new one. An output-folder change then queues deletion of the
		/// old output.
		/// </summary>
		public void CheckDependencies (WebFileAsset item, DependencyCheckMode checkMode, VersioningVersion versioningVersion)
		{
			if (! this.Enabled)
				return;

			if (WebFileAsset.IsNullOrEmpty (item))
				return;

			using (RenderFileOperationManager fileOperationManager = new RenderFileOperationManager (WebProject, versioningVersion))
			{
				if ( checkMode == DependencyCheckMode.BeforeDelete)
				{
					fileOperationManager.AddTodoJobDeleteFileAsset (item);
				}
				else
				{
					if (checkMode == DependencyCheckMode.BeforeStore)
					{
						WebFileAsset storedItem = WebProject.AssetManager.GetFileAssetByID (item.ID, versioningVersion, DataCacheUsage.Unknown);
						// force is true, so references are rewritten even when both ID strings are
						// equal.
						PropagateObjectID (WebHelper.BuildObjectIDString (storedItem), WebHelper.BuildObjectIDString (item), true);
					}

					// Because && binds tighter than ||, this runs for every BeforeStore, and for
					// AfterStore only when item.WasEmpty.
					if (checkMode == DependencyCheckMode.BeforeStore || checkMode == DependencyCheckMode.AfterStore && item.WasEmpty)
					{
						WebFileAsset freshItem = WebProject.AssetManager.GetFileAssetByID (item.ID, versioningVersion, DataCacheUsage.Unknown);

						string oldOutputFolder = freshItem.AlternativeVirtualRelativeOutputFolder;
						string newOutputFolder = item.AlternativeVirtualRelativeOutputFolder;

						// Null and empty are treated alike, and the comparison below ignores case.
						// For example, Img against img, or null against empty, queues no delete.
						if (string.IsNullOrEmpty (oldOutputFolder))
							oldOutputFolder = string.Empty;

						if (string.IsNullOrEmpty (newOutputFolder))
							newOutputFolder = string.Empty;

						if (! WebAsset.IsNullOrEmpty (freshItem) && string.Compare (oldOutputFolder, newOutputFolder, true) != 0)
						{
							fileOperationManager.AddTodoJobDeleteFileAsset (freshItem);
						}
					}
				}
			}
		}

		/// <summary>
		/// BeforeDelete queues deletion of the image's output and BeforeStore rewrites references;
		/// unlike file assets, there is no output-folder comparison.
		/// </summary>
		public void CheckDependencies (WebImageAsset item, DependencyCheckMode checkMode, VersioningVersion versioningVersion)
		{
			if (! this.Enabled)
				return;

			if (WebImageAsset.IsNullOrEmpty (item))
				return;

			using (RenderFileOperationManager fileOperationManager = new RenderFileOperationManager (WebProject, versioningVersion))
			{
				if ( checkMode == DependencyCheckMode.BeforeDelete)
				{
					fileOperationManager.AddTodoJobDeleteImageAsset (item);
				}
				else
				{
					if (checkMode == DependencyCheckMode.BeforeStore)
					{
						WebImageAsset storedItem = WebProject.AssetManager.GetImageAssetByID (item.ID, versioningVersion, DataCacheUsage.Unknown);
						PropagateObjectID (WebHelper.BuildObjectIDString (storedItem), WebHelper.BuildObjectIDString (item), true);
					}
				}
			}
		}

		// not an issue, because parent page folders are rendered anyway
		public void CheckDependencies (WebFolderAsset item, DependencyCheckMode checkMode, VersioningVersion versioningVersion)
		{
			// Only the Enabled and empty checks run; no dependency work is done for folder assets.
			if (! this.Enabled)
				return;

			if (WebFolderAsset.IsNullOrEmpty (item))
				return;
		}

		/// <summary>
		/// Only BeforeStore does anything; the stored form is read without a version argument and
		/// its object ID references are rewritten with force.
		/// </summary>
		public void CheckDependencies (WebFormAsset item, DependencyCheckMode checkMode, VersioningVersion versioningVersion)
		{
			if (! this.Enabled)
				return;

			if (WebFormAsset.IsNullOrEmpty (item))
				return;

			if (checkMode == DependencyCheckMode.BeforeStore)
			{
				WebFormAsset storedItem = WebProject.AssetManager.GetFormAssetByID (item.ID, DataCacheUsage.Unknown);
				PropagateObjectID (WebHelper.BuildObjectIDString (storedItem), WebHelper.BuildObjectIDString (item), true);
			}
		}

		/// <summary>
		/// Only BeforeStore does anything: references to the stored text asset's object ID are
		/// rewritten with force.
		/// </summary>
		public void CheckDependencies (WebTextAsset item, DependencyCheckMode checkMode, VersioningVersion versioningVersion)
		{
			if (! this.Enabled)
				return;

			if (WebTextAsset.IsNullOrEmpty (item))
				return;

			if (checkMode == DependencyCheckMode.BeforeStore)
			{
				WebTextAsset storedItem = WebProject.AssetManager.GetTextAssetByID (item.ID);
				PropagateObjectID (WebHelper.BuildObjectIDString (storedItem), WebHelper.BuildObjectIDString (item), true);
			}
		}

		/// <summary>
		/// Finds items in the given version's table whose Style equals the style name, and marks
		/// each dirty. SetPageItemDirty(int) then loads the CurrentVersion item whatever version
		/// was searched.
		/// </summary>
		public void CheckDependencies (WebDatabaseStyle item, DependencyCheckMode checkMode, VersioningVersion versioningVersion)
		{
			if (! this.Enabled)
				return;

			if (string.IsNullOrEmpty (item.Name))
				return;

			DataTable dataTable = WebProject.DataQuerier.ExecuteTable (
				string.Format (@"SELECT *
						FROM [{0}] 
						WHERE [Style]=@Style",
					WebPageItem.GetTableNameFromVersioningVersion (versioningVersion)),
				WebProject.DataQuerier.CreateParameterCollection (WebProject.DataQuerier.CreateParameter ("@Style", item.Name)),
				new DataCacheInformation ("PageItem", "PageItemVersion"));
			if (dataTable != null)
			{
				foreach (DataRow dataRow in dataTable.Rows)
				{
					int pageItemID;
					DBHelper.ReadField (out pageItemID, dataRow["ID"]);
					SetPageItemDirty (pageItemID);
				}
			}
		}
	
		/// <summary>
		/// Only image and file object IDs are dispatched; other detected types are ignored.
		/// pathOrId is whatever DetectObjectType returns for the lookup.
		/// </summary>
		public void CheckDependencies (string itemObjectID, DependencyCheckMode checkMode, VersioningVersion versioningVersion)
		{
			string pathOrId;
			ObjectType objectType = WebHelper.DetectObjectType (itemObjectID, out pathOrId);

			switch (objectType)
			{
				case ObjectType.Image:
				{
					WebImageAsset imageAsset = WebProject.AssetManager.GetImageAssetByObjectID (pathOrId, versioningVersion);
					CheckDependencies (imageAsset, checkMode, versioningVersion);
				}
				break;

				case ObjectType.File:
				{
					WebFileAsset fileAsset = WebProject.AssetManager.GetFileAssetByObjectID (pathOrId, versioningVersion);
					CheckDependencies (fileAsset, checkMode, versioningVersion);
				}
				break;
			}
		}

		/// <summary>
		/// Synchronized instance accessors lock on this object while a handler is added or removed.
		/// </summary>
		public event EventHandler<PageDirtyEventArgs> PageDirty
		{
			[MethodImpl (MethodImplOptions.Synchronized)]
			add { PageDirtyEvent += value; }
			[MethodImpl (MethodImplOptions.Synchronized)]
			remove { PageDirtyEvent -= value; }
		}

		public event EventHandler<PageItemDirtyEventArgs> PageItemDirty
		{
			[MethodImpl (MethodImplOptions.Synchronized)]
			add { PageItemDirtyEvent += value; }
			[MethodImpl (MethodImplOptions.Synchronized)]
			remove { PageItemDirtyEvent -= value; }
		}

		/// <summary>
		/// Handlers run synchronously on the calling thread, which may be a thread-pool worker.
		/// </summary>
		private void onPageDirty (WebPage page)
		{
			if (PageDirtyEvent != null)
			{
				// Create event args to pass to the event.
				PageDirtyEventArgs e = new PageDirtyEventArgs (page);

				// Fire the event by invoking the delegate.
				PageDirtyEvent (this, e);
			}
		}

		private void onPageItemDirty (WebPageItem pageItem)
		{
			if (PageItemDirtyEvent != null)
			{
				// Create event args to pass to the event.
				PageItemDirtyEventArgs e = new PageItemDirtyEventArgs (pageItem);

				// Fire the event by invoking the delegate.
				PageItemDirtyEvent (this, e);
			}
		}

		/// <summary>
		/// Every page that uses the template file gets its cached code invalidated and its state
		/// set to Changed. A single project-wide reason is queued for the whole set.
		/// </summary>
		private void setPagesDirtyByTemplateFile (FileSystemInfo fileName)
		{
			string reason;

			string name = PathHelper.GetNameWithoutExtension (fileName.FullName).ToLowerInvariant ();
			string whereClause;
			// For example, Default.htm becomes default and matches pages with no template or a
			// template starting with default. Home.html becomes home and matches [Template]='home'
			// exactly.
			if (name == "default")
				whereClause = "[Template] IS NULL OR [Template]='' OR [Template] LIKE 'default%'";
			else
				whereClause = string.Format ("[Template]='{0}'", name.Replace ("'", "''"));

			string commandText = string.Format (@"SELECT [ID] FROM [Page] WHERE {0}", whereClause);

			DataTable dataTable = WebProject.DataQuerier.ExecuteTable (commandText, new DataCacheInformation ("Page"));
			if (dataTable != null)
			{
				foreach (DataRow dataRow in dataTable.Rows)
				{
					// The same whereClause drives this SELECT and the UPDATE below, so the
					// invalidated pages and the pages set to Changed are the same set.
					_codeCacheManager.InvalidatePageCodes (DBHelper.ReadFieldInteger (dataRow["ID"]), PageDirtyReason.PageTemplateFileModified, VersioningVersion.AllVersions);
				}
			}

			reason = string.Format (Properties.Resources.Str_WebDependencyManager_TemplateFileWasChanged, fileName.Name);
			storeDirtyReason (null, reason, DependencyDirtyReasonType.Dirty);

			// A single UPDATE with the state embedded as a number; no PageDirty event fires for
			// these pages.
			commandText = string.Format (@"UPDATE [Page] 
				SET [BuildState]={0} 
				WHERE {1}",
				(int) PageBuildState.Changed,
				whereClause);

			WebProject.DataQuerier.ExecuteNonQuery (commandText, new DataCacheInformation ("Page"));

			WebProject.BuildStateModified = true;
			WebProject.AllProjectFolderBuildStatesModified = true;
		}

		/// <summary>
		/// Depth-first: each child is dirtied before its own children are visited, covering active,
		/// inactive, visible and invisible pages at every level.
		/// </summary>
		private void doSetSubtreeDirty (IWebPage page, string reason)
		{
			WebPageCollection pageCollection = WebProject.PageManager.GetPageChildPages (page,
				PageRetrieveActiveMode.ActiveAndInactive, PageRetrieveVisibilityMode.VisibleAndInvisible);
			if (pageCollection != null)
			{
				foreach (WebPage childPage in pageCollection)
				{
					internalSetPageDirty (childPage, reason, PageDirtyReason.PageNavigation);
					doSetSubtreeDirty (childPage, reason);
				}
			}
		}
		
		/// <summary>
		/// Carries both the edited and the stored page objects to the worker; the worker reads
		/// their fields later, not when the item is queued.
		/// </summary>
		class CheckDependenciesBeforeUpdateWorkItemCallbackParams : ThreadQueueWorkItemCallbackParameters
		{
			public WebPage Page { get; set; }
			
			public WebPage StoredPage { get; set; }
			
			public DependencyCheckMode CheckMode { get; set; }
			
			public VersioningVersion VersioningVersion { get; set; }
		}

		/// <summary>
		/// Throws ApplicationException when the stored row is gone. The comparisons between stored
		/// and edited values run later on a pool worker.
		/// </summary>
		private void checkDependenciesBeforeUpdate (WebPage page, DependencyCheckMode checkMode, VersioningVersion versioningVersion)
		{
			// truely load page, because we're gonna check modifications
			WebPage storedPage = WebProject.PageManager.GetPageByID (page.ID, DataCacheUsage.Unknown);
			if (WebPage.IsNullOrEmpty (storedPage))
			{
				throw new ApplicationException (string.Format (NorvoFen.RuntimeBusinessLogic.Properties.Resources.Str_WebDependencyManager_PageWasDeletedByAnotherUser, page.ID));
			}

			// DontStore changes only the in-memory BuildState of the edited page; the database row
			// is not written here.
			internalSetPageDirty (page, null, PageDirtyReason.PageSelfModified, PageDirtyOption.DontStore);

			CheckDependenciesBeforeUpdateWorkItemCallbackParams p = new CheckDependenciesBeforeUpdateWorkItemCallbackParams
			{
				Page = page,
				StoredPage = storedPage,
				VersioningVersion = versioningVersion,
				CheckMode = checkMode
			};
			// The caller returns before any comparison runs, so p.Page is read later on the worker
			// thread.
			Host.Current.ThreadPoolManager.QueueWorkItem (checkDependenciesBeforeUpdate_WorkItemCallback, p);
		}

		private void checkDependenciesBeforeUpdate_WorkItemCallback (ThreadQueueWorkItemCallbackParameters state)
		{
			CheckDependenciesBeforeUpdateWorkItemCallbackParams p = (CheckDependenciesBeforeUpdateWorkItemCallbackParams) state;
			AdoNetOleDBQuerier.RefreshJetCache (WebProject.MicrosoftAccessWebDatabaseFilePath);

			bool forcePageNavDirty = false;
			bool forcePageRefDirty = false;
			// A DependencyDirtyHint in the page's Tag can force navigation or reference dirtying
			// regardless of the field comparisons below.
			if (p.Page.Tag is DependencyDirtyHint)
			{
				DependencyDirtyHint dependencyDirtyHint = (DependencyDirtyHint) p.Page.Tag;
				if ((dependencyDirtyHint & DependencyDirtyHint.ForcePageNavDirty) != 0)
				{
					forcePageNavDirty = true;
				}
				if ((dependencyDirtyHint & DependencyDirtyHint.ForcePageRefDirty) != 0)
				{
					forcePageRefDirty = true;
				}
			}

			bool pageNavDirty = false;

			// A parent change dirties the old parent's navigation through the stored page.
			// pageNavDirty becomes true only when setNavDirty dirtied a whole project folder.
			if (p.StoredPage.ParentPageID != p.Page.ParentPageID)
			{
				pageNavDirty = setNavDirty (p.StoredPage);
				forcePageNavDirty = true;
			}

			// A folder change wins over a file change: the old output is deleted once, and page
			// folders are re-propagated by the after-update callback for the same page through
			// _needPropagatePageFolderIDs.
			if (p.StoredPage.FolderName != p.Page.FolderName || p.StoredPage.RootFolderName != p.Page.RootFolderName)
			{
				using (RenderFileOperationManager fileOperationManager = new RenderFileOperationManager (WebProject, p.VersioningVersion))
				{
					 fileOperationManager.AddTodoJobDeletePage (p.StoredPage);
				}

				lock (_needPropagatePageFolderIDs)
				{
					_needPropagatePageFolderIDs.Add (p.Page.ID);
				}
			}
			else if (p.StoredPage.FileName != p.Page.FileName || p.StoredPage.FileType != p.Page.FileType)
			{
				using (RenderFileOperationManager fileOperationManager = new RenderFileOperationManager (WebProject, p.VersioningVersion))
				{
					 fileOperationManager.AddTodoJobDeletePage (p.StoredPage);
				}
			}

			// Any of these differences means menus that show this page must be rebuilt.
			if (! forcePageNavDirty)
			{
				if (	safeCompareNonEqual (p.StoredPage.ParentPageID, p.Page.ParentPageID) ||
					safeCompareNonEqual (p.StoredPage.OrderPosition, p.Page.OrderPosition) ||
					safeCompareNonEqual (p.StoredPage.IsActive, p.Page.IsActive) ||
					safeCompareNonEqual (p.StoredPage.ActiveBegin, p.Page.ActiveBegin) ||
					safeCompareNonEqual (p.StoredPage.ActiveEnd, p.Page.ActiveEnd) ||
					safeCompareNonEqual (p.StoredPage.IsVisible, p.Page.IsVisible) ||
					safeCompareNonEqual (p.StoredPage.Name, p.Page.Name) ||
					safeCompareNonEqual (p.StoredPage.Title, p.Page.Title) ||
					safeCompareNonEqual (p.StoredPage.Description, p.Page.Description) ||
					safeCompareNonEqual (p.StoredPage.TargetUrl, p.Page.TargetUrl) ||
					safeCompareNonEqual (p.StoredPage.TargetTarget, p.Page.TargetTarget) ||
					safeCompareNonEqual (p.StoredPage.ImageFileName, p.Page.ImageFileName) ||
					safeCompareNonEqual (p.StoredPage.ImageFileNameActive, p.Page.ImageFileNameActive) ||
					safeCompareNonEqual (p.StoredPage.ImageFileNameHover, p.Page.ImageFileNameHover) ||
					safeCompareNonEqual (p.StoredPage.ImageFileNameOpen, p.Page.ImageFileNameOpen) ||
					safeCompareNonEqual (p.StoredPage.FileName, p.Page.FileName) ||
					safeCompareNonEqual (p.StoredPage.FileType, p.Page.FileType) ||
					safeCompareNonEqual (p.StoredPage.FolderName, p.Page.FolderName) ||
					safeCompareNonEqual (p.StoredPage.RootFolderName, p.Page.RootFolderName))
				{
					forcePageNavDirty = true;
				}
			}

			// Deletion always counts. Otherwise, changes to the URL, the active window or the path
			// mean that pages linking here must be rebuilt.
			if (! forcePageRefDirty)
			{
				if (p.CheckMode == DependencyCheckMode.BeforeDelete ||
					safeCompareNonEqual (p.StoredPage.ObjectID, p.Page.ObjectID) ||
					safeCompareNonEqual (p.StoredPage.IsActive, p.Page.IsActive) ||
					safeCompareNonEqual (p.StoredPage.ActiveBegin, p.Page.ActiveBegin) ||
					safeCompareNonEqual (p.StoredPage.ActiveEnd, p.Page.ActiveEnd) ||
					safeCompareNonEqual (p.StoredPage.FileName, p.Page.FileName) ||
					safeCompareNonEqual (p.StoredPage.FileType, p.Page.FileType) ||
					safeCompareNonEqual (p.StoredPage.FolderName, p.Page.FolderName) ||
					safeCompareNonEqual (p.StoredPage.RootFolderName, p.Page.RootFolderName))
				{
					forcePageRefDirty = true;
				}
			}

			// Skipped when setNavDirty already returned true, because the whole project folder is
			// dirty by then.
			if (forcePageNavDirty || p.CheckMode == DependencyCheckMode.BeforeDelete)
			{
				if (! pageNavDirty)
				{
					pageNavDirty = setNavDirty (p.Page);
				}
			}

			// Not forced: this pass runs only when the object IDs differ, or when
			// ForcePropagateObjectID is set.
			PropagateObjectID (WebHelper.BuildObjectIDString (p.StoredPage), WebHelper.BuildObjectIDString (p.Page));

			// if path settings changed: refresh modifydate of those pages referencing the page because url has changed
			// only if pageNav has changed we don't need this, because every target is redirected (same problem as "pageChanged")
			if (forcePageRefDirty && ! pageNavDirty)
			{
				// The stored page is used so that references to its previous object ID are found.
				setRefDirty (p.StoredPage);
			}

			// Deletion or deactivation queues removal of the old output; this can queue a second
			// delete of the same stored page when a folder or file change was detected above.
			if (p.CheckMode == DependencyCheckMode.BeforeDelete || (p.StoredPage.IsActive && ! p.Page.IsActive))
			{
				using (RenderFileOperationManager fileOperationManager = new RenderFileOperationManager (WebProject, p.VersioningVersion))
				{
					 fileOperationManager.AddTodoJobDeletePage (p.StoredPage);
				}
			}

			FlushDirtyReasons ();
		}

		/// <summary>
		/// safeCompareNonEqual returns true when the two values differ. The string overload treats
		/// null and empty as equal, while the int and bool overloads compare directly.
		/// </summary>
		private static bool safeCompareNonEqual (int a, int b)
		{
			return ! (a == b);
		}

		private static bool safeCompareNonEqual (bool a, bool b)
		{
			return ! (a == b);
		}

		/// <summary>
		/// For example, null against empty gives false, while "a" against "A" gives true, because
		/// the comparison is ordinal.
		/// </summary>
		private static bool safeCompareNonEqual (string a, string b)
		{
			if (string.IsNullOrEmpty (a) && string.IsNullOrEmpty (b))
				return false;

			return a != b;
		}

		/// <summary>
		/// DateTime equality compares ticks only and ignores Kind.
		/// </summary>
		private static bool safeCompareNonEqual (DateTime a, DateTime b)
		{
			return a != b;
		}

		class CheckDependenciesAfterUpdateWorkItemCallbackParams : ThreadQueueWorkItemCallbackParameters
		{
			public WebPage Page { get; set; }

			public object Data { get; set; }
		}

		/// <summary>
		/// Only queues the work; the callback below does all of it on a pool worker.
		/// </summary>
		private void checkDependenciesAfterUpdate (WebPage page, object data)
		{
			CheckDependenciesAfterUpdateWorkItemCallbackParams p = new CheckDependenciesAfterUpdateWorkItemCallbackParams ();
			p.Page = page;
			p.Data = data;

			Host.Current.ThreadPoolManager.QueueWorkItem (checkDependenciesAfterUpdate_WorkItemCallback, p);
		}

		private void checkDependenciesAfterUpdate_WorkItemCallback (ThreadQueueWorkItemCallbackParameters state)
		{
			CheckDependenciesAfterUpdateWorkItemCallbackParams p =  (CheckDependenciesAfterUpdateWorkItemCallbackParams) state;
			AdoNetOleDBQuerier.RefreshJetCache (WebProject.MicrosoftAccessWebDatabaseFilePath);

			// The page ID is recorded by the before-update worker and consumed by the
			// after-update callback for the same page.
			bool needPropagate;
			lock (_needPropagatePageFolderIDs)
			{
				// Remove returns whether the ID was present and removes only one occurrence, so a
				// folder change recorded twice needs two after-updates to clear.
				needPropagate = _needPropagatePageFolderIDs.Remove (p.Page.ID);
			}
			if (needPropagate)
			{
				WebProject.PageManager.PropagatePageFolders (p.Page.ID);
			}

			updateKeywords (p.Page);

			bool hasChanged;
			// Null or unconvertible data gives false, so the page is dirtied as self-modified only
			// when the caller passes a true value.
			hasChanged = ConvertHelper.ToBoolean (p.Data, false);

			if (hasChanged)
			{
				// page itself changed: update "modified"
				internalSetPageDirty (p.Page, null, PageDirtyReason.PageSelfModified);

				// update navigation for changed page
				if (p.Page.IsVisible)
				{
					setNavDirty (p.Page);
				}
			}

			FlushDirtyReasons ();
		}

		/// <summary>
		/// Throws when the folder row is gone, then runs the page logic, and afterwards records the
		/// stored ObjectID and TemplateFile for the after step.
		/// </summary>
		private void checkDependenciesBeforeUpdate (WebProjectFolder projectFolder, DependencyCheckMode checkMode, VersioningVersion versioningVersion)
		{
			WebProjectFolder storedPage = WebProject.PageManager.GetProjectFolderByID (projectFolder.ID, DataCacheUsage.Unknown);
			if (WebPage.IsNullOrEmpty (storedPage))
			{
				throw new ApplicationException (string.Format (NorvoFen.RuntimeBusinessLogic.Properties.Resources.Str_WebDependencyManager_PageWasDeletedByAnotherUser, projectFolder.ID));
			}

			checkDependenciesBeforeUpdate ((WebPage) projectFolder, checkMode, versioningVersion);
			
			_projectFolderObjectIDs[projectFolder.ID] = storedPage.ObjectID;
			
			_projectFolderTemplateFiles[projectFolder.ID] = storedPage.TemplateFile;
		}

		/// <summary>
		/// The page after-update is only queued, while the prefix and template propagation run
		/// synchronously here. They can therefore finish before that worker runs. Without a
		/// recorded before step, both comparisons are skipped.
		/// </summary>
		private void checkDependenciesAfterUpdate (WebProjectFolder projectFolder)
		{
			WebPage page = (WebPage) projectFolder;
			checkDependenciesAfterUpdate (page, null);
			
			if (_projectFolderObjectIDs.ContainsKey (projectFolder.ID))
			{
				PropagateProjectFolderPrefix (projectFolder, _projectFolderObjectIDs[projectFolder.ID], projectFolder.ObjectID);
			}
			
			if (_projectFolderTemplateFiles.ContainsKey (projectFolder.ID) && _projectFolderTemplateFiles[projectFolder.ID] != projectFolder.TemplateFile)
			{
				PropagateProjectFolderTemplate (projectFolder);
			}
		}

		/// <summary>
		/// Returns true only in the project-root case, where the whole project folder was dirtied.
		/// The other cases dirty a subtree and return false.
		/// </summary>
		private bool setNavDirty (WebPage page)
		{
			// root of project

			if (page.IsParentEmpty && page.Type == PageType.ProjectFolder)
			{
                string reason = string.Format(NorvoFen.RuntimeBusinessLogic.Properties.Resources.Str_WebDependencyManager_TheNavigationOfTheRootPageWasModified, page.Name, page.ID);
				SetAllProjectFolderPagesDirty (page.ProjectFolder, reason);
				return true;
			}

			// if we're in the root page of a sub-folder
			if (page.WebProject.PageManager.IsAProjectFolderID (page.ParentPageID) ||
				page.ParentPageID == page.ProjectFolderID)
			{
				WebProjectFolder projectFolder = page.WebProject.PageManager.GetProjectFolderByID (page.ParentPageID);
				SetSubtreeDirty (projectFolder);

				return false;
			}

			// Otherwise the parent itself is dirtied with PageNavigation, then all its
			// descendants, which include this page and its siblings.
			WebPage parentPage = page.ParentPage;

			internalSetPageDirty (parentPage, null, PageDirtyReason.PageNavigation);
			SetSubtreeDirty (parentPage);

			return false;
		}

		private void setNavDirty (int pageID)
		{
			WebPage page = WebProject.PageManager.GetPageByID (pageID);
			setNavDirty (page);
		}

		/// <summary>
		/// Collects pages that link to page's object ID, either by navigation target or through a
		/// page item, and dirties them with PageReference. The item IDs are gathered but only their
		/// owning pages are used.
		/// </summary>
		private void setRefDirty (WebPage page)
		{
			List<string> target = new List<string> ();
			target.Add (WebHelper.BuildObjectIDString (page));

			Set<int> refPageIDs = new Set<int> ();
			Set<int> refPageItemIDs = new Set<int> ();

			GetReferencesTo (target.ToArray (), refPageIDs, refPageItemIDs, null, null, null);

			foreach (int id in refPageIDs)
			{
				internalSetPageDirty (id, null, PageDirtyReason.PageReference);
			}
		}

		private void internalSetPageDirty (WebPage page, string reason, PageDirtyReason dirtyReason)
		{
			internalSetPageDirty (page, reason, dirtyReason, PageDirtyOption.Unknown);
		}

		enum PageDirtyOption
		{
			Unknown = 0,
			DontStore = 1,
		}

		/// <summary>
		/// Empty pages are ignored. The PageDirty event fires even when the page is already
		/// Changed.
		/// </summary>
		private void internalSetPageDirty (WebPage page, string reason, PageDirtyReason dirtyReason, PageDirtyOption dirtyOption)
		{
			if (! WebPage.IsNullOrEmpty (page))
			{
				onPageDirty (page);

				// An already-Changed page only gets an "already dirty" reason: its state is not
				// written again and its cached code is not invalidated. For example, reason "x"
				// becomes "x (" plus the resource text and ")".
				if (page.BuildState == PageBuildState.Changed)
				{
					string alreadyDirty = String.Format (NorvoFen.RuntimeBusinessLogic.Properties.Resources.Str_WebDependencyManager_PageAlreadyDirty,
						StringHelper.GetEnumDescription (dirtyReason), dirtyReason);
					if (string.IsNullOrEmpty (reason))
						reason = alreadyDirty;
					else
						reason = string.Format ("{0} ({1})", reason, alreadyDirty);
					storeDirtyReason (page, reason, DependencyDirtyReasonType.Dirty);
				}
				else
				{
					// update
					bool wasSuppressed = _suppressDependencyChecks;
					_suppressDependencyChecks = true;
					try
					{
						if (dirtyOption == PageDirtyOption.DontStore)
						{
							page.BuildState = PageBuildState.Changed;
						}
						else
						{
							page.StoreBuildState (PageBuildState.Changed);
						}

						string dirty = String.Format (NorvoFen.RuntimeBusinessLogic.Properties.Resources.Str_WebDependencyManager_DirtyReason,
							StringHelper.GetEnumDescription (dirtyReason), dirtyReason);
						if (string.IsNullOrEmpty (reason))
							reason = dirty;
						else
							reason = string.Format ("{0} ({1})", reason, dirty);
						storeDirtyReason (page, reason, DependencyDirtyReasonType.Dirty);
					}
					finally
					{
						_suppressDependencyChecks = wasSuppressed;
					}

					// Cached code for all versions is dropped only after the state change, and
					// only when the page was not already Changed.
					_codeCacheManager.InvalidatePageCodes (page.ID, dirtyReason, VersioningVersion.AllVersions);
				}
			}
		}

		private void updateKeywords (WebPage page)
		{
			// One shared storage object is used: previous contents are discarded, keywords are
			// collected, then flushed. Keyword updates running at the same time on several workers
			// share it under a lock.
			lock (_keywordsStorage)
			{
				// A null page still discards and flushes the storage, with no keywords added.
				_keywordsStorage.Discard ();

				if (page != null)
				{
					_keywordsStorage.AddKeywords (page, page.Name);
					_keywordsStorage.AddKeywords (page, page.Title);
					_keywordsStorage.AddKeywords (page, page.Description);
					// Only active items count; for articles and databases, their Index text is
					// added. The type is checked and then the item is cast.
					WebPageItemCollection items = page.GetPageItems (PageRetrieveActiveMode.OnlyActive, PageItemRetrieveReleaseMode.ReleasedAndUnreleased, VersioningVersion.CurrentVersion);
					if (items != null)
					{
						foreach (WebPageItem i in items)
						{
							if (i.Type == PageItemType.Article)
							{
								WebArticle a = i as WebArticle;
								if (a != null)
									_keywordsStorage.AddKeywords (page, a.Index);
							}
							else if (i.Type == PageItemType.Database)
							{
								WebDatabase d = i as WebDatabase;
								if (d != null)
									_keywordsStorage.AddKeywords (page, d.Index);
							}
						}
					}
				}

				_keywordsStorage.Flush ();
			}
		}

		/// <summary>
		/// Loads the page by ID; a missing page reaches the overload above as null.
		/// </summary>
		private void updateKeywords (int pageID)
		{
			WebPage page = WebProject.PageManager.GetPageByID (pageID);
			updateKeywords (page);
		}

		/// <summary>
		/// Writes queued reasons and cancels the finalizer so that they are not written a second
		/// time.
		/// </summary>
		private void webProject_Closing (object sender, EventArgs e)
		{
			FlushDirtyReasons ();
			GC.SuppressFinalize (this);
		}

		/// <summary>
		/// Reads the project setting on every access, so a change to it takes effect at once.
		/// </summary>
		private bool storeDependencyDirtyReason
		{
			get { return WebProject.Settings.StoreDependencyDirtyReason; }
		}
	}
}
