/*
 * Decides which rendered pages must be rebuilt when pages, project folders, page items, assets,
 * attributes or styles change, and records this by setting page build states to Changed in the
 * database and queuing file copy and delete jobs. Callers invoke the CheckDependencies overloads
 * with a DependencyCheckMode around a store or delete. Before-phase calls compare the incoming
 * object with a copy read from the database without cache. After-phase calls queue follow-up work,
 * such as keyword indexing, on the thread pool. Values captured in the before phase are kept in
 * instance dictionaries until the matching after phase consumes them: old article values, the old
 * page of a moved item, a project folder's old object ID and template file, and pages whose folder
 * changed. A thread-static flag turns dependency checks off while a page's own build state is
 * written.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using ZetaLongPaths;
using NorvoFen.CommonInterfaces;
using NorvoFen.LegacyRuntimeBase.Collections;
using NorvoFen.LegacyRuntimeBase.Logging;
using NorvoFen.LegacyRuntimeBase.Model;
using NorvoFen.LegacyRuntimeBase.Sys;
using NorvoFen.LegacyRuntimeBase.ThreadPooling;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Core;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.FileOperations;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Assets;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Assets.Base;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Assets.Files;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Assets.Folders;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Assets.Forms;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Assets.Images;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Attributes;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Base;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.FileChange;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Misc;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Articles;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Common;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Databases;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Paragraphs;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Styles;
using NorvoFen.LegacyRuntimeBusinessLogic.TemplateWebbingConnection;
using NorvoFen.LegacyRuntimeBusinessLogic.Publishing;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Caching;
using Ralvenor.VoyagerLibrary.Data.Common;
using Ralvenor.VoyagerLibrary.Tools;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Dependencies
{
	/// <summary>
	/// WebProject and RenderGui are not declared here, so they come from WebManagerBase; every
	/// query and store below goes through that project's DataQuerier and managers.
	/// </summary>
	public class WebDependencyManager : WebManagerBase
	{
		/// <summary>
		/// Runs the deferred parts of dependency checks; queued lambdas capture the item and
		/// StoreInformation of the call, so they act on those objects after the calling method has
		/// returned.
		/// </summary>
		private readonly ThreadPoolManager _threadPoolManager;
	    /// <summary>
	    /// Static, so it is shared by every instance and thread. When true, SetSubtreeDirty, both
	    /// SetPageDirty overloads, CheckForModifiedTemplateFiles and SetWebProjectRebuildAll return
	    /// at once, and Enabled reads false.
	    /// </summary>
	    public static bool IsDisabled { get; set; }
		/// <summary>
		/// Per-instance switch written through the Enabled setter; it can only narrow Enabled,
		/// never widen it past IsDisabled or the thread flag.
		/// </summary>
		private bool _enabled = true;
		/// <summary>
		/// Each thread has its own copy, starting false; internalSetPageDirty sets it around a
		/// build-state write so that checks triggered on that thread see Enabled as false.
		/// </summary>
		[ThreadStatic]
		private static bool _isSettingPageDirty;
		/// <summary>
		/// Article ID to a clone of the article's stored values, written in the BeforeStore check
		/// and removed by the AfterStore work item, which compares old with new values to delete
		/// images no longer used. Accessed under a lock on the dictionary, because the reader runs
		/// on a pool thread.
		/// </summary>
		private readonly Dictionary<int, StringObjectDictionary> _pageItemOldArticleValues = new Dictionary<int, StringObjectDictionary>();
		/// <summary>
		/// Project folder ID to the object ID the folder had in the database before the store;
		/// checkDependenciesAfterUpdate passes it to PropagateProjectFolderPrefix as the old
		/// prefix.
		/// </summary>
		private readonly Dictionary<int, string> _projectFolderObjectIDs = new Dictionary<int, string>();
		/// <summary>
		/// Project folder ID to the stored template file before the store; a different value after
		/// the store triggers PropagateProjectFolderTemplate.
		/// </summary>
		private readonly Dictionary<int, string> _projectFolderTemplateFiles = new Dictionary<int, string>();
		/// <summary>
		/// Page item ID to the page it sat on before a move, recorded before the store so the
		/// after-store work item can also re-index keywords of the page the item left; the entry is
		/// removed once used.
		/// </summary>
		private readonly Dictionary<int, int> _pageItemMovedOldPageID = new Dictionary<int, int>();
		/// <summary>
		/// IDs of pages whose folder or root folder name changed, added by the before-update
		/// callback and removed by the after-update callback, which then propagates page folders.
		/// Locked on itself.
		/// </summary>
		private readonly HashSet<int> _needPropagatePageFolders = new HashSet<int>();
		/// <summary>
		/// Shared keyword buffer; updateKeywords is synchronized because it discards and flushes
		/// this one instance.
		/// </summary>
		private readonly RenderedPageKeywordsStorage _keywordsStorage;

		/// <summary>
		/// Both arguments are stored; the keyword storage is created once per manager for the same
		/// project.
		/// </summary>
		public WebDependencyManager(ThreadPoolManager threadPoolManager, WebProject webProject) :
			base(webProject)
		{
			_threadPoolManager = threadPoolManager;
			_keywordsStorage = new RenderedPageKeywordsStorage(webProject);
		}

		/// <summary>
		/// Marks every descendant of the page Changed, but not the page itself, then flags the
		/// project and all its project folders as having modified build states.
		/// </summary>
		public void SetSubtreeDirty(WebPage page, StoreInformation storeInformation)
		{
            if (IsDisabled)
            {
                return;
            }
            // Recurses depth-first through active and inactive, visible and invisible children.
            doSetSubtreeDirty(page, storeInformation);
			WebProject.BuildStateModified = true;
			WebProject.AllProjectFolderBuildStatesModified = true;
		}

		/// <summary>
		/// Not gated by Enabled, only by IsDisabled, so it also runs while the thread flag is set;
		/// the build state is written through StorePageBuildState.
		/// </summary>
		public void SetPageDirty(WebPage page, StoreInformation storeInformation)
		{
            if (IsDisabled)
            {
                return;
            }          
            internalSetPageDirty(page, storeInformation);
		}

	    /// <summary>
	    /// An ID of 0 is ignored by internalSetPageDirty, and a page that cannot be found is
	    /// skipped when IsNullOrEmpty holds for it.
	    /// </summary>
	    public void SetPageDirty(int pageID, StoreInformation storeInformation)
		{
            if (IsDisabled)
            {
                return;
            }	        
            internalSetPageDirty(pageID, PageDirtyOption.Unknown, storeInformation);
		}

		/// <summary>
		/// For each template link, scans the files of the linked template project's templates
		/// folder; each file the change manager reports as changed dirties the pages that use it.
		/// Missing folders and a null link list are skipped.
		/// </summary>
		public void CheckForModifiedTemplateFiles()
		{
            if (IsDisabled)
            {
                return;
            }
            var fileChangeManager = new WebFileChangeManager(WebProject);
			var templateLinks = WebProject.SettingsTemplateLink.TemplateLinks;
			if (templateLinks != null)
			{
				foreach (var templateLink in templateLinks)
				{
					// The counter restarts for each link, so the progress text shows the file's
					// position within its own folder.
					var count = 0;

					var templatesFolder = templateLink.GetTemplateProject().Settings.TemplatesFolder;
					if (templatesFolder.Exists)
					{
						foreach (var file in templatesFolder.GetFiles())
						{
							count++;
							if (RenderGui != null)
							{
								RenderGui.SetCompleteProgressText(string.Format(Properties.Resources.Str_WebDependencyManager_ProcessingTemplateFile, count, file.FullName));
							}
							// Pages are dirtied before the file is marked, so a failure while
							// dirtying leaves the file reported as changed on the next scan.
							if (fileChangeManager.HasFileChanged(file))
							{
								setPagesDirtyByTemplateFile(file);
								fileChangeManager.MarkFileAsChanged(file);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Dirties every page and queues a copy of all peripheral files; the job is added inside a
		/// using block, so the manager is disposed as soon as the job is added.
		/// </summary>
		public void SetWebProjectRebuildAll(StoreInformation storeInformation)
		{
            if (IsDisabled)
            {
                return;
            }
            SetAllPagesDirty();
			using (var fileOperationManager = new RenderFileOperationManager(WebProject, storeInformation))
			{
				fileOperationManager.AddTodoJobCopyAllPeripheralFiles();
			}
		}

		/// <summary>
		/// Re-evaluates pages that have a scheduled activity window. Rows whose Active flag
		/// disagrees with WebHelper.IsActive(true, begin, end) are updated, and the page, its
		/// navigation neighbours and the pages referencing it are dirtied. Not gated by IsDisabled.
		/// </summary>
		public void UpdatePagesActiveState(StoreInformation storeInformation)
		{
            // Both parameters carry the same fixed lower bound, so rows whose begin and end are
            // both NULL or not after it are never loaded.
            var table = WebProject.DataQuerier.ExecuteTable(@"SELECT *
				FROM [Page] 
				WHERE ([ActiveBegin] IS NOT NULL AND [ActiveBegin]>@D1)
				OR ([ActiveEnd] IS NOT NULL AND [ActiveEnd]>@D2)", WebProject.DataQuerier.CreateParameterCollection(WebProject.DataQuerier.CreateParameter("@D1", new DateTime(1900, 1, 1)), WebProject.DataQuerier.CreateParameter("@D2", new DateTime(1900, 1, 1))),
                                                             new DataCacheInformation("Page"));
            if (table != null)
			{
                var count = 0;
				foreach (DataRow row in table.Rows)
				{
					count++;
					if (RenderGui != null)
					{
						RenderGui.SetCompleteProgressText(string.Format(Properties.Resources.Str_WebDependencyManager_ProcessingPage, count, row["Name"]));
					}
					DBHelper.ReadField(out DateTime activeBegin, row["ActiveBegin"]);
					DBHelper.ReadField(out DateTime activeEnd, row["ActiveEnd"]);
                    // Rows where neither date passes DateTimeHelper.IsDateValid are skipped
                    // without touching Active.
                    if (DateTimeHelper.IsDateValid(activeBegin) || DateTimeHelper.IsDateValid(activeEnd))
                    {
                        DBHelper.ReadField(out bool active, row["Active"]);
                    
                        DBHelper.ReadField(out int id, row["ID"]);

                        // Example: Active is false and IsActive now returns true, so the row is
                        // set to true and needUpdate triggers the dirtying; if Active already
                        // matches, nothing is written.
                        var needUpdate = false;
                        if (WebHelper.IsActive(true, activeBegin, activeEnd))
                        {
                            if (active == false)
                            {
                                WebProject.DataQuerier.ExecuteNonQuery(@"UPDATE [Page]
									SET [Active]=$(true)
									WHERE [ID]=@ID",
                                                                       WebProject.DataQuerier.CreateParameterCollection(WebProject.DataQuerier.CreateParameter("@ID", id)),
                                                                       new DataCacheInformation("Page"));
                                needUpdate = true;
                            }
                        }
                        else
                        {
                            if (active)
                            {
                                WebProject.DataQuerier.ExecuteNonQuery(@"UPDATE [Page]
									SET [Active]=$(false)
									WHERE [ID]=@ID",
                                                                       WebProject.DataQuerier.CreateParameterCollection(WebProject.DataQuerier.CreateParameter("@ID", id)),
                                                                       new DataCacheInformation("Page"));
                                needUpdate = true;
                            }
                        }
                        if (needUpdate)
                        {
                            // The page is read after the UPDATE so the dirtying works on the new
                            // Active value; navigation is dirtied first, then referencing pages,
                            // then the page itself.
                            var page = WebProject.PageManager.GetPageByID(id);
                            setNavDirty(page, storeInformation);
                            setRefDirty(page, storeInformation);
                            internalSetPageDirty(page, storeInformation);
                        }
                    }
				}
			}
		}

		/// <summary>
		/// Same as UpdatePagesActiveState for page items. The ID is read only when Active must
		/// flip, and only the page holding the item is dirtied, with no navigation or reference
		/// pass.
		/// </summary>
		public void UpdatePageItemsActiveState(StoreInformation storeInformation)
		{
            var table = WebProject.DataQuerier.ExecuteTable(@"SELECT *
					FROM [PageItem] 
					WHERE ([ActiveBegin] IS NOT NULL AND [ActiveBegin]>@D1)
					OR ([ActiveEnd] IS NOT NULL AND [ActiveEnd]>@D2)", WebProject.DataQuerier.CreateParameterCollection(WebProject.DataQuerier.CreateParameter("@D1", new DateTime(1900, 1, 1)), WebProject.DataQuerier.CreateParameter("@D2", new DateTime(1900, 1, 1))),
                                                             new DataCacheInformation("PageItem"));
		    if (table != null)
			{
                var count = 0;
				foreach (DataRow row in table.Rows)
				{
					count++;
					if (RenderGui != null)
					{
						RenderGui.SetCompleteProgressText(string.Format(Properties.Resources.Str_WebDependencyManager_ProcessingPageItem, count, row["Name"]));
					}
					DBHelper.ReadField(out DateTime activeBegin, row["ActiveBegin"]);
					DBHelper.ReadField(out DateTime activeEnd, row["ActiveEnd"]);
                    if (DateTimeHelper.IsDateValid(activeBegin) || DateTimeHelper.IsDateValid(activeEnd))
                    {
                        DBHelper.ReadField(out bool active, row["Active"]);
                        if (WebHelper.IsActive(true, activeBegin, activeEnd))
                        {
                            if (active == false)
                            {
                                DBHelper.ReadField(out int id, row["ID"]);

                                WebProject.DataQuerier.ExecuteNonQuery(@"UPDATE [PageItem]
										SET [Active]=$(true)
										WHERE [ID]=@ID",
                                                                       WebProject.DataQuerier.CreateParameterCollection(WebProject.DataQuerier.CreateParameter("@ID", id)),
                                                                       new DataCacheInformation("PageItem"));

                                SetPageItemDirty(id, storeInformation);
                            }
                        }
                        else
                        {
                            if (active)
                            {
                                DBHelper.ReadField(out int id, row["ID"]);

                                WebProject.DataQuerier.ExecuteNonQuery(@"UPDATE [PageItem]
										SET [Active]=$(false)
										WHERE [ID]=@ID",
                                                                       WebProject.DataQuerier.CreateParameterCollection(WebProject.DataQuerier.CreateParameter("@ID", id)),
                                                                       new DataCacheInformation("PageItem"));

                                SetPageItemDirty(id, storeInformation);
                            }
                        }
                    } 
				}
			}
		}

        /// <summary>
        /// Uses the same filter and parameters as UpdatePagesActiveState, so the count equals the
        /// number of rows that method iterates at that moment.
        /// </summary>
        public int GetPagesActiveStateCount()
        {
            var count = ConvertHelper.ToInt32(WebProject.DataQuerier.ExecuteValue(@"SELECT COUNT(*)
					FROM [Page] 
					WHERE ([ActiveBegin] IS NOT NULL AND [ActiveBegin]>@D1)
					OR ([ActiveEnd] IS NOT NULL AND [ActiveEnd]>@D2)", WebProject.DataQuerier.CreateParameterCollection(WebProject.DataQuerier.CreateParameter("@D1", new DateTime(1900, 1, 1)), WebProject.DataQuerier.CreateParameter("@D2", new DateTime(1900, 1, 1))),
                                                                              new DataCacheInformation("Page")));
            return count;
        }

        /// <summary>
        /// Counterpart of GetPagesActiveStateCount for the PageItem query used by
        /// UpdatePageItemsActiveState.
        /// </summary>
        public int GetPageItemsActiveStateCount()
        {
            var count = ConvertHelper.ToInt32(WebProject.DataQuerier.ExecuteValue(@"SELECT COUNT(*)
						FROM [PageItem] 
						WHERE ([ActiveBegin] IS NOT NULL AND [ActiveBegin]>@D1)
						OR ([ActiveEnd] IS NOT NULL AND [ActiveEnd]>@D2)", WebProject.DataQuerier.CreateParameterCollection(WebProject.DataQuerier.CreateParameter("@D1", new DateTime(1900, 1, 1)), WebProject.DataQuerier.CreateParameter("@D2", new DateTime(1900, 1, 1))),
                                                                                  new DataCacheInformation("PageItem")));
            return count;
        }

		/// <summary>
		/// Marks the given pages Built through the page manager; no IsDisabled or Enabled check
		/// applies.
		/// </summary>
		public void SetPagesBuilt(int[] pageIDs, StoreInformation storeInformation)
		{
			WebProject.PageManager.StorePagesBuildState(pageIDs, PageBuildState.Built, storeInformation);
		}
	    
        /// <summary>
        /// Dirties the page that holds the item, not the item; an empty item is ignored. Not gated
        /// by Enabled.
        /// </summary>
        private void SetPageItemDirty(WebPageItem item, StoreInformation storeInformation)
		{
            if (!item.IsNullOrEmpty())
			{
				internalSetPageDirty(item.PageID, PageDirtyOption.Unknown, storeInformation);
			}
		}
	    
        /// <summary>
        /// An ID of 0 is ignored; otherwise the item is loaded and handed to the overload, which
        /// skips it when it is empty.
        /// </summary>
        private void SetPageItemDirty(int itemID, StoreInformation storeInformation)
		{
            if (itemID != 0)
			{
                var item = WebProject.PageItemManager.GetPageItemByID(itemID);
				SetPageItemDirty(item, storeInformation);
			}
		}

		/// <summary>
		/// One statement sets both output and preview build states of every page to Changed, then
		/// stamps the project's modify date with the current time and sets both build-state flags.
		/// Not gated by IsDisabled.
		/// </summary>
		public void SetAllPagesDirty()
		{
            WebProject.DataQuerier.ExecuteNonQuery(
                string.Format(@"UPDATE [Page] 
					SET [BuildState]={0}, [PreviewBuildState]={1}", (int)PageBuildState.Changed, (int)PageBuildState.Changed),
                new DataCacheInformation("Page"));
            WebProject.ModifyDate = DateTime.Now;
			WebProject.BuildStateModified = true;
			WebProject.AllProjectFolderBuildStatesModified = true;
		}

		/// <summary>
		/// A null or empty folder falls back to dirtying the whole project. Otherwise only pages
		/// whose ProjectFolderID equals the folder's ID are changed, and only that folder's
		/// BuildStateModified flag is set besides the project's.
		/// </summary>
		private void SetAllProjectFolderPagesDirty(WebProjectFolder projectFolder)
		{
			if (projectFolder.IsNullOrEmpty())
			{
				SetAllPagesDirty();
				return;
			}
            WebProject.DataQuerier.ExecuteNonQuery(
                string.Format(@"UPDATE [Page] 
						SET [BuildState]={0}, [PreviewBuildState]={1}
						WHERE [ProjectFolderID]={2}", (int)PageBuildState.Changed, (int)PageBuildState.Changed, projectFolder.ID),
                new DataCacheInformation("Page"));
            WebProject.ModifyDate = DateTime.Now;
			WebProject.BuildStateModified = true;
			projectFolder.BuildStateModified = true;
		}

		/// <summary>
		/// Queues a publish copy of the file; disposing the manager ends the using block right
		/// after the job is added.
		/// </summary>
		public void NotifyFileCreated(ZlpFileInfo filePath, StoreInformation storeInformation)
		{
			using (var publishFileOperationManager = new PublishFileOperationManager(WebProject, storeInformation))
			{
				publishFileOperationManager.AddTodoJobCopy(filePath);
			}
		}

		/// <summary>
		/// Queues a publish delete of the file, mirroring NotifyFileCreated.
		/// </summary>
		public void NotifyFileDeleted(ZlpFileInfo filePath, StoreInformation storeInformation)
		{
			using (var publishFileOperationManager = new PublishFileOperationManager(WebProject, storeInformation))
			{
				publishFileOperationManager.AddTodoJobDelete(filePath);
			}
		}

		/// <summary>
		/// Runs the propagation only when the two object IDs differ.
		/// </summary>
		private void PropagateObjectID(string oldObjectID, string newObjectID, StoreInformation storeInformation)
		{
			PropagateObjectID(oldObjectID, newObjectID, false, storeInformation);
		}

        /// <summary>
        /// Rewrites references to oldObjectID in page TargetUrl and Settings, page item FieldValues
        /// and Index, asset form URLs and attribute values. With force set it runs even when the
        /// IDs are equal. Each table is opened, changed in memory and written back through its own
        /// updater.
        /// </summary>
        private void PropagateObjectID(string oldObjectID, string newObjectID, bool force, StoreInformation storeInformation)
		{
			if (force || oldObjectID != newObjectID)
			{
                // Single quotes are doubled for the SQL literals, the LIKE pattern is %old% as a
                // coarse filter, and the regex with word boundaries does the replacing. Example:
                // old x12 and new x13 turn the text "x12 x123" into "x13 x123", because \b does
                // not match between 2 and 3.
                var sqlOldObjectID = escapeSqlLiteral(oldObjectID);
                var findString = string.Format("%{0}%", sqlOldObjectID);
                var rx = new Regex(@"\b" + StringHelper.EscapeRXPattern(oldObjectID) + @"\b", RegexOptions.Singleline);
                
				//Pages (TargetUrl)
				using (var updater = WebProject.DataQuerier.CreateUpdater())
				{
					// TargetUrl must equal the old ID exactly; substrings are not touched here.
					updater.Open(new DataCacheInformation("Page"),
                                     string.Format(@"SELECT * 
								FROM [Page] 
								WHERE [TargetUrl]='{0}'",
                                                   sqlOldObjectID));
					if (updater.Rows.Count > 0)
					{
						foreach (DataRow row in updater.Rows)
						{
							row["TargetUrl"] = newObjectID;
						    DBHelper.ReadField(out int pageID, row["ID"]);
                            // Every page whose link target was renamed also gets its navigation
                            // dirtied, since setNavDirty reloads the page by ID.
                            setNavDirty(pageID, storeInformation);
						}
						updater.Update();
					}
				}

                //PageItems (FieldValues, Index)
				using (var updater = WebProject.DataQuerier.CreateUpdater())
				{
					updater.Open(new DataCacheInformation("PageItem"),
                                     string.Format(@"SELECT *
								FROM [PageItem] 
								WHERE [FieldValues] LIKE '{0}'",
                                                   findString));
					if (updater.Rows.Count > 0)
					{
                        var pageIDs = new List<int>();
						foreach (DataRow row in updater.Rows)
						{
							var oldFieldValues = DBHelper.ReadFieldString(row["FieldValues"]);
							// FieldValues and Index are both rewritten, so stored content and the
							// indexed text keep the same ID.
							var newFieldValues = rx.Replace(oldFieldValues, newObjectID);
							row["FieldValues"] = DBHelper.WriteField(newFieldValues);

							var oldIndex = DBHelper.ReadFieldString(row["Index"]);
							var newIndex = rx.Replace(oldIndex, newObjectID);
                            row["Index"] = DBHelper.WriteField(newIndex);

							DBHelper.ReadField(out int pageID, row["PageID"]);
								pageIDs.Add(pageID);
						}
						updater.Update();
                        pageIDs.ForEach(id => SetPageItemDirty(id, storeInformation));
					}
				}

				//Assets (FormSuccessUrl, FormErrorUrl, FormActionUrl)
				using (var updater = WebProject.DataQuerier.CreateUpdater())
				{
					// Each of the three form URL columns is replaced only when it equals the old
					// ID exactly; the others are written back unchanged.
					updater.Open(new DataCacheInformation("Asset"),
                                     string.Format(@"SELECT * 
								FROM [Asset] 
								WHERE [FormSuccessUrl]='{0}' OR 
								[FormErrorUrl]='{0}' OR 
								[FormActionUrl]='{0}'",
                                                   sqlOldObjectID));
					if (updater.Rows.Count > 0)
					{
						foreach (DataRow row in updater.Rows)
						{
							var formSuccessUrl = DBHelper.ReadFieldString(row["FormSuccessUrl"]);
                            var formErrorUrl = DBHelper.ReadFieldString(row["FormErrorUrl"]);
                            var formActionUrl = DBHelper.ReadFieldString(row["FormActionUrl"]);

							if (formSuccessUrl == oldObjectID)
							{
								formSuccessUrl = newObjectID;
							}
							if (formErrorUrl == oldObjectID)
							{
								formErrorUrl = newObjectID;
							}
							if (formActionUrl == oldObjectID)
							{
								formActionUrl = newObjectID;
							}

							row["FormSuccessUrl"] = DBHelper.WriteField(formSuccessUrl);
							row["FormErrorUrl"] = DBHelper.WriteField(formErrorUrl);
							row["FormActionUrl"] = DBHelper.WriteField(formActionUrl);
						}
						updater.Update();
					}
				}

				//Attributes (Value)
				using (var updater = WebProject.DataQuerier.CreateUpdater())
				{
					// Attribute values get the same whole-word replacement as page item field
					// values; no page is dirtied for them here.
					updater.Open(new DataCacheInformation("Attribute"),
                                     string.Format(@"SELECT *
								FROM [Attribute] 
								WHERE [Value] LIKE '{0}'",
                                                   findString));
					if (updater.Rows.Count > 0)
					{
						foreach (DataRow row in updater.Rows)
						{
							var oldValue = DBHelper.ReadFieldString(row["Value"]);
							var newValue = rx.Replace(oldValue, newObjectID);
							row["Value"] = DBHelper.WriteField(newValue);
						}
						updater.Update();
					}
				}

				//Pages (Settings)
				using (var updater = WebProject.DataQuerier.CreateUpdater())
				{
					// Page Settings are rewritten with the same regex; this pass dirties no pages.
					updater.Open(new DataCacheInformation("Page"),
                                     string.Format(@"SELECT *
								FROM [Page] 
								WHERE [Settings] LIKE '{0}'",
                                                   findString));
					if (updater.Rows.Count > 0)
					{
						foreach (DataRow row in updater.Rows)
						{
							var oldValue = DBHelper.ReadFieldString(row["Settings"]);
							var newValue = rx.Replace(oldValue, newObjectID);
							row["Settings"] = DBHelper.WriteField(newValue);
						}
						updater.Update();
					}
				}
			}
		}

		/// <summary>
		/// Precondition: the folder must already carry newPrefix as its ObjectID, otherwise an
		/// exception is thrown. When the prefix changed, every descendant page, active or inactive,
		/// dirty or clean, except the folder itself is loaded and stored again.
		/// </summary>
		private void PropagateProjectFolderPrefix(WebProjectFolder pf, string oldPrefix, string newPrefix, StoreInformation storeInformation)
		{
			if (pf.ObjectID != newPrefix)
			{
				throw new Exception(string.Format("Project folder '{0}' with object ID '{1}' should have object ID '{2}'.", pf, pf.ObjectID, newPrefix));
			}
			if (oldPrefix != newPrefix)
			{
                var childPageIDs = WebProject.PageManager.GetAllChildPageIDsDeep(pf.ID,
                                                                                          PageRetrieveActiveMode.
                                                                                              ActiveAndInactive,
                                                                                          PageRetrieveDirtyMode.
                                                                                              DirtyAndClean,storeInformation);
                if (childPageIDs != null)
                {
                    foreach (int childPageID in childPageIDs)
                    {
                        if (childPageID != pf.ID)
                        {
                            var page = WebProject.PageManager.GetPageByID(childPageID);

                            page.Store(storeInformation);
                        }
                    }
                }
			}
		}

		/// <summary>
		/// Dirties only the folder's pages that have no Template of their own, NULL or empty; pages
		/// naming a template keep their build state.
		/// </summary>
		private void PropagateProjectFolderTemplate(WebProjectFolder pf)
		{
			WebProject.DataQuerier.ExecuteNonQuery(
                string.Format(@"UPDATE [Page] 
					SET [BuildState]={0}, [PreviewBuildState]={1}
					WHERE ([Template] IS NULL OR [Template]='')
					AND [ProjectFolderID]={2}", (int)PageBuildState.Changed, (int)PageBuildState.Changed, pf.ID),
                new DataCacheInformation("Page"));
		}

		/// <summary>
		/// Collects IDs of pages, page items, form assets and attributes that reference any of the
		/// targets. Each non-null set is cleared first and filled; null sets are skipped. With null
		/// or empty targets nothing happens and the sets are not cleared.
		/// </summary>
		private void GetReferencesTo(ICollection<string> targets, HashSet<int> refPageIDs, HashSet<int> refPageItemIDs, HashSet<int> refFormIDs, HashSet<int> refAttributeIDs)
		{
			if (targets != null && targets.Count > 0)
			{
                var sqlTargets = targets.Select(target => escapeSqlLiteral(target)).ToList();

                if (refPageIDs != null)
                {
                    refPageIDs.Clear();

                    // ~~xx~~ is the placeholder that convertListToOr replaces per target; for
                    // targets a and b the WHERE becomes TargetUrl='a' OR TargetUrl='b'.
                    var where = "TargetUrl='~~xx~~'";
                    var query = "SELECT * FROM [Page] WHERE " + convertListToOr(sqlTargets, where);
                    var table = WebProject.DataQuerier.ExecuteTable(query,
                                                                     new DataCacheInformation("Page"));
                    if (table != null)
                    {
                        foreach (DataRow row in table.Rows)
                        {
                            var id = DBHelper.ReadFieldInteger(row["ID"]);
                            refPageIDs.Add(id);
                        }
                    }
                }

                if (refPageItemIDs != null)
                {
                    refPageItemIDs.Clear();

                    var databaseFieldValues = "[PageItem].[FieldValues] AS DatabaseFieldValues";
                    // The regex uses the raw targets, regex-escaped, while the SQL uses the
                    // quote-escaped ones. For targets a and b the pattern is \b(a\b)|(\bb\b), a
                    // whole-word match of either.
                    var rx = new Regex(string.Format(@"\b({0}\b)", convertListToOr(targets, "~~xx~~", @"\b)|(\b", true)), RegexOptions.Singleline);
                    var where = "[PageItem].[FieldValues] LIKE '%~~xx~~%' ";
                    // FieldValues is selected under the alias DatabaseFieldValues, which is the
                    // column name read below.
                    var query = string.Format(@"SELECT [PageItem].[ID] AS ID, [PageID], {0} FROM [PageItem] WHERE " + convertListToOr(sqlTargets, where), databaseFieldValues);
                    var table = WebProject.DataQuerier.ExecuteTable(query,
                                                                     new DataCacheInformation("PageItem"));
                    if (table != null)
                    {
                        foreach (DataRow row in table.Rows)
                        {
						    var databaseFieldValuesCurrentRow = DBHelper.ReadFieldString(row["DatabaseFieldValues"]);
                            // The LIKE filter also matches inside longer words; the regex drops
                            // those rows.
                            var isMatch = rx.IsMatch(databaseFieldValuesCurrentRow);
                            if (isMatch)
                            {
                                var itemID = DBHelper.ReadFieldInteger(row["ID"]);
                                refPageItemIDs.Add(itemID);
                                // A matching item also adds its page, so refPageIDs ends up
                                // holding both linking pages and pages whose content names a
                                // target.
                                if (refPageIDs != null)
                                {
                                    var pageID = DBHelper.ReadFieldInteger(row["PageID"]);
                                    refPageIDs.Add(pageID);
                                }
                            }
                        }
                    }
				}

                if (refFormIDs != null)
                {
                    refFormIDs.Clear();

                    // The three form URL columns are ORed per target, and the groups for several
                    // targets are joined with OR again.
                    var where = "[FormSuccessUrl]='~~xx~~' OR " +
                        "[FormErrorUrl]='~~xx~~' OR " +
                        "[FormActionUrl]='~~xx~~' ";
                    var query = string.Format(@"SELECT * FROM [Asset] WHERE {0}", convertListToOr(sqlTargets, where));
                    var table = WebProject.DataQuerier.ExecuteTable(query,
                                                                     new DataCacheInformation("Asset"));
                    if (table != null)
                    {
                        foreach (DataRow row in table.Rows)
                        {
                            var id = DBHelper.ReadFieldInteger(row["ID"]);
                            refFormIDs.Add(id);
                        }
                    }
                }

                if (refAttributeIDs != null)
                {
                    refAttributeIDs.Clear();

                    // Same whole-word confirmation as for page items, applied to attribute values.
                    var rx = new Regex(@"\b(" + convertListToOr(targets, "~~xx~~", @"\b)|(\b", true) + @"\b)", RegexOptions.Singleline);
                    var where = "[Value] LIKE '%~~xx~~%' ";
                    var query = "SELECT [ID], [Value] FROM [Attribute] WHERE " + convertListToOr(sqlTargets, where);
                    var table = WebProject.DataQuerier.ExecuteTable(query,
                                                                     new DataCacheInformation("Attribute"));
                    if (table != null)
                    {
                        foreach (DataRow row in table.Rows)
                        {
						    var rowValue = DBHelper.ReadFieldString(row["Value"]);
                            var isMatch = rx.IsMatch(rowValue);
                            if (isMatch)
                            {
                                var id = DBHelper.ReadFieldInteger(row["ID"]);
                                refAttributeIDs.Add(id);
                            }
                        }
                    }
                }
            }
		}


		/// <summary>
		/// True only when this instance is enabled, the static IsDisabled switch is off and this
		/// thread is not writing a page's build state. Setting it to true cannot override IsDisabled.
		/// </summary>
		internal bool Enabled
		{
			get
			{
				return (_enabled && !IsDisabled && !_isSettingPageDirty);
			}
			set
			{
				_enabled = value;
			}
		}

		/// <summary>
		/// An ID of 0 is ignored; otherwise the page is loaded and passed on with the given option.
		/// </summary>
		private void internalSetPageDirty(int pageID, PageDirtyOption dirtyOption, StoreInformation storeInformation)
		{
			if (pageID != 0)
			{
			    var page = WebProject.PageManager.GetPageByID(pageID);
				internalSetPageDirty(page, dirtyOption, storeInformation);
			}
		}

		/// <summary>
		/// Acts only after a store when the attribute's DependencyCheckData has
		/// PropagateFieldToChildren set. On a pool thread it copies UIName, CategoryName and a
		/// clone of FieldStyle to same-named attributes and stores each one. It uses all such
		/// attributes in global mode, or only those under the attribute's page otherwise.
		/// </summary>
		public void CheckDependencies(WebAttribute item, DependencyCheckMode checkMode, StoreInformation storeInformation)
		{
			if (Enabled && !item.IsNullOrEmpty() && checkMode == DependencyCheckMode.AfterStore && ConvertHelper.ToBoolean(item.DependencyCheckData.GetValue("PropagateFieldToChildren")))
			{
				_threadPoolManager.QueueWorkItem(parameters =>
				                                 	{
				                                 		var parameter = (PropagateFieldToChildrenThreadQueueWorkItemCallbackParameters) parameters;
				                                 		WebAttributeCollection attributes;
				                                 		if (parameter.Attribute.Mode == AttributeMode.Global)
				                                 		{
				                                 			attributes = parameter.Attribute.WebProject.AttributeManager.
				                                 				GetAllAttributesWithName(item.Name);
				                                 		}
				                                 		else
				                                 		{
				                                 			attributes = parameter.Attribute.WebProject.AttributeManager.
				                                 				GetAllChildAttributesWithName(item.PageID, item.Name);
				                                 		}
				                                 		foreach (var childAttribute in attributes)
				                                 		{
				                                 			// The lookup can return the source attribute itself;
				                                 			// skipping it keeps the source from being
				                                 			// overwritten and stored again.
				                                 			if (childAttribute.ID != item.ID)
				                                 			{
				                                 				childAttribute.UIName = item.UIName;
				                                 				childAttribute.CategoryName = item.CategoryName;
				                                 				childAttribute.FieldStyle =
				                                 					(WebArticleStyle)
				                                 					item.FieldStyle.Clone(
				                                 						storeInformation,
				                                 						item.FieldStyle.WebProject);
				                                 				childAttribute.Store(storeInformation);
				                                 			}
				                                 		}
				                                 	},new PropagateFieldToChildrenThreadQueueWorkItemCallbackParameters{Attribute = item});
			}
		}

		/// <summary>
		/// BeforeStore and BeforeDelete compare the page with its stored copy; any other mode runs
		/// the after-update path, where data is read as a bool that requests full dirtying.
		/// </summary>
		public void CheckDependencies(WebPage item, DependencyCheckMode checkMode, StoreInformation storeInformation, object data)
		{
			if (Enabled && !item.IsNullOrEmpty())
			{
				if (checkMode == DependencyCheckMode.BeforeStore || checkMode == DependencyCheckMode.BeforeDelete)
				{
					checkDependenciesBeforeUpdate(item, checkMode, storeInformation);
				}
				else
				{
					checkDependenciesAfterUpdate(item, data, storeInformation);
				}
			}
		}

		/// <summary>
		/// Passes null as data to the after-update path.
		/// </summary>
		public void CheckDependenciesPosition(WebPage item, DependencyCheckMode checkMode, StoreInformation storeInformation)
		{
			CheckDependencies(item, checkMode, storeInformation, null);
		}

		/// <summary>
		/// Same split as the page overload; the project-folder variants also record and apply
		/// object-ID and template changes.
		/// </summary>
		public void CheckDependencies(WebProjectFolder item, DependencyCheckMode checkMode, StoreInformation storeInformation)
		{
			if (Enabled && !item.IsNullOrEmpty())
			{
				if (checkMode == DependencyCheckMode.BeforeStore || checkMode == DependencyCheckMode.BeforeDelete)
				{
					checkDependenciesBeforeUpdate(item, checkMode, storeInformation);
				}
				else
				{
					checkDependenciesAfterUpdate(item, storeInformation);
				}
			}
		}

		public void CheckDependenciesPosition(WebProjectFolder item, DependencyCheckMode checkMode, StoreInformation storeInformation)
		{
			CheckDependencies(item, checkMode, storeInformation);
		}

		/// <summary>
		/// BeforeStore dirties the current page, records the old page if the article moved, and
		/// snapshots its stored values. Any other mode, BeforeDelete included, queues a work item
		/// that re-indexes keywords. After a delete the work item also deletes images the article
		/// used; after a store it deletes images dropped from its values.
		/// </summary>
		private void checkDependencies(WebArticle item, DependencyCheckMode checkMode, StoreInformation storeInformation)
		{
			if (Enabled)
			{
				if (checkMode == DependencyCheckMode.BeforeStore)
				{
					SetPageItemDirty(item, storeInformation);
					var oldArticle = WebProject.PageItemManager.GetArticleByID(item.ID);
					if (oldArticle != null)
					{
						//try to find old page if page was moved
						if (oldArticle.PageID != item.PageID)
						{
							lock (_pageItemMovedOldPageID)
							{
								_pageItemMovedOldPageID[item.ID] = oldArticle.PageID;
							}
							// The page the article is leaving is dirtied now, because after the
							// store the article no longer points to it.
							internalSetPageDirty(oldArticle.PageID, PageDirtyOption.Unknown, storeInformation);
						}

						//try to find old article values to find updated paragraphs
						lock (_pageItemOldArticleValues)
						{
							// The values are cloned so later edits to the loaded article cannot
							// change the snapshot.
							_pageItemOldArticleValues[item.ID] = (StringObjectDictionary) oldArticle.Values.Clone();
						}
					}
				}
				else
				{
					// Both flags are read before queueing, so the work item sees the article's
					// state at the time of this call.
					var isNormalArticle = !item.HasAnyInheritanceValues;
					var isEntailRootArticle = item.IsEntailRootArticle;

					_threadPoolManager.QueueWorkItem(parameters =>
					                                 	{
					                                 		var parameter = (UpdateKeywordsThreadQueueWorkItemCallbackParameters) parameters;

					                                 		// The cache is refreshed first so keyword indexing
					                                 		// reads rows as stored.
					                                 		WebProject.DatabaseInformation.RefreshDatabaseCache(true);
					                                 		updateKeywords(parameter.PageID);
					                                 		// If the item moved, the old page is re-indexed too
					                                 		// and its entry removed; otherwise the lookup fails
					                                 		// and nothing more happens.
					                                 		var movedOldPageID = -1;
					                                 		lock (_pageItemMovedOldPageID)
					                                 		{
					                                 			if (_pageItemMovedOldPageID.TryGetValue(parameter.ItemID, out movedOldPageID))
					                                 			{
					                                 				updateKeywords(movedOldPageID);
					                                 				_pageItemMovedOldPageID.Remove(parameter.ItemID);
					                                 			}
					                                 		}
					                                 		if (checkMode == DependencyCheckMode.AfterDelete)
					                                 		{
					                                 			// Only articles without inheritance values, or
					                                 			// entail root articles, delete their images.
					                                 			if (isNormalArticle || isEntailRootArticle)
					                                 			{
					                                 				ImageAssetDeletionHelper.DeleteReferedImages(WebProject, parameter.ItemID,
					                                 				                                             item.Values, isEntailRootArticle);
					                                 			}
					                                 		}
					                                 		else if (checkMode == DependencyCheckMode.AfterStore)
					                                 		{
					                                 			// The snapshot is taken out under the lock. Old
					                                 			// stays null when BeforeStore recorded none, for
					                                 			// example for an article that had no stored copy,
					                                 			// and then no delta deletion runs.
					                                 			StringObjectDictionary old;
					                                 			lock (_pageItemOldArticleValues)
					                                 			{
					                                 				if (_pageItemOldArticleValues.TryGetValue(parameter.ItemID, out old))
					                                 				{
					                                 					_pageItemOldArticleValues.Remove(parameter.ItemID);
					                                 				}
					                                 				else
					                                 				{
					                                 					old = null;
					                                 				}
					                                 			}

					                                 			if (old != null)
					                                 			{
					                                 				if (isNormalArticle || isEntailRootArticle)
					                                 				{
					                                 					ImageAssetDeletionHelper.DeleteReferedDeltaImages(WebProject, parameter.ItemID, old, item.Values, isEntailRootArticle);
					                                 				}
					                                 			}
					                                 		}
					                                 	},new UpdateKeywordsThreadQueueWorkItemCallbackParameters{ItemID = item.ID, PageID = item.PageID});
				}
			}
		}

		/// <summary>
		/// Position changes only dirty the article's page before the store; no work item is queued.
		/// </summary>
		private void CheckDependenciesPosition(WebArticle item, DependencyCheckMode checkMode, StoreInformation storeInformation)
		{
			if (Enabled)
			{
				if (checkMode == DependencyCheckMode.BeforeStore)
				{
					SetPageItemDirty(item, storeInformation);
				}
			}
		}

		/// <summary>
		/// Same flow as the article overload without the value snapshot or image deletion:
		/// BeforeStore dirties pages and records a move, other modes queue keyword re-indexing of
		/// the new and old page.
		/// </summary>
		private void checkDependencies(WebDatabase item, DependencyCheckMode checkMode, StoreInformation storeInformation)
		{
			if (Enabled)
			{
				if (checkMode == DependencyCheckMode.BeforeStore)
				{
					SetPageItemDirty(item, storeInformation);
					var oldDatabase = WebProject.PageItemManager.GetDatabaseByID(item.ID);
					if (!oldDatabase.IsNullOrEmpty())
					{
						//try to find old page if page was moved
						if (oldDatabase.PageID != item.PageID)
						{
							lock (_pageItemMovedOldPageID)
							{
								_pageItemMovedOldPageID[item.ID] = oldDatabase.PageID;
							}
							internalSetPageDirty(oldDatabase.PageID, PageDirtyOption.Unknown, storeInformation);
						}
					}
				}
				else
				{
					_threadPoolManager.QueueWorkItem(parameters =>
					                                 	{
					                                 		var parameter = (UpdateKeywordsThreadQueueWorkItemCallbackParameters) parameters;

					                                 		WebProject.DatabaseInformation.RefreshDatabaseCache(true);
					                                 		updateKeywords(parameter.PageID);
					                                 		var movedOldPageID = -1;
					                                 		lock (_pageItemMovedOldPageID)
					                                 		{
					                                 			if (_pageItemMovedOldPageID.TryGetValue(parameter.ItemID, out movedOldPageID))
					                                 			{
					                                 				updateKeywords(movedOldPageID);
					                                 				_pageItemMovedOldPageID.Remove(parameter.ItemID);
					                                 			}
					                                 		}
					                                 	}, new UpdateKeywordsThreadQueueWorkItemCallbackParameters { ItemID = item.ID, PageID = item.PageID });
				}
			}
		}

		private void CheckDependenciesPosition(WebDatabase item, DependencyCheckMode checkMode, StoreInformation storeInformation)
		{
			if (Enabled)
			{
				if (checkMode == DependencyCheckMode.BeforeStore)
				{
					SetPageItemDirty(item, storeInformation);
				}
			}
		}

		/// <summary>
		/// Routes to the article or database position check; any other page item type throws.
		/// </summary>
		public void CheckDependenciesPosition(WebPageItem item, DependencyCheckMode checkMode, StoreInformation storeInformation)
		{
			if (item is WebArticle)
			{
				CheckDependenciesPosition(item as WebArticle, checkMode, storeInformation);
			}
			else if (item is WebDatabase)
			{
				CheckDependenciesPosition(item as WebDatabase, checkMode, storeInformation);
			}
			else
			{
				throw new Exception(string.Format("Web page item '{0}' is neither article nor database.", item));
			}
		}

		/// <summary>
		/// Before a delete, and after a store, the item's page is dirtied even when Enabled is
		/// false, because these calls bypass that check. After a store the page's modify date is
		/// also set to the current time.
		/// </summary>
		public void CheckDependencies(WebPageItem item, DependencyCheckMode checkMode, StoreInformation storeInformation)
		{
			if (checkMode == DependencyCheckMode.BeforeDelete)
			{
				SetPageItemDirty(item, storeInformation);
			}

			if (item is WebArticle)
			{
				checkDependencies(item as WebArticle, checkMode, storeInformation);
			}
			else if (item is WebDatabase)
			{
				checkDependencies(item as WebDatabase, checkMode, storeInformation);
			}
			else
			{
				throw new Exception(string.Format("Web page item '{0}' is neither article nor database.", item));
			}

			if (checkMode == DependencyCheckMode.AfterStore)
			{
                internalSetPageDirty(item.PageID, PageDirtyOption.Unknown, storeInformation);

				var page = item.Page;
				page.StoreModifyDate(DateTime.Now);
			}
		}

		/// <summary>
		/// Before a delete, the asset's output is queued for deletion. Before a store, its object
		/// ID is propagated with force, so references are rewritten even when the ID string is
		/// unchanged. Before a store, or after storing a new asset (WasEmpty), the asset is queued
		/// for copying.
		/// </summary>
		public void CheckDependencies(WebFileAsset item, DependencyCheckMode checkMode, StoreInformation storeInformation)
		{
			if (Enabled && !item.IsNullOrEmpty())
			{
                using (var fileAssetFileOperationManager = new RenderFileOperationManager(WebProject, storeInformation))
                {
                    if (checkMode == DependencyCheckMode.BeforeDelete)
                    {
                        fileAssetFileOperationManager.AddTodoJobDeleteFileAsset(item);
                    }
                    else
                    {
                        if (checkMode == DependencyCheckMode.BeforeStore)
                        {
                            var itemInDatabase = WebProject.AssetManager.GetFileAssetByID(item.ID,DataCacheUsage.NoCacheReadNoCacheWrite);
                            if (itemInDatabase != null)
                            {
                                PropagateObjectID(WebHelper.BuildObjectIDString(itemInDatabase),
                                                  WebHelper.BuildObjectIDString(item), true,storeInformation);
                            }
                        }
                        if (checkMode == DependencyCheckMode.BeforeStore ||
                            checkMode == DependencyCheckMode.AfterStore && item.WasEmpty)
                        {
							// Read again without cache so the output folder compared is the stored
							// one, not the edited object's.
							var itemDB = WebProject.AssetManager.GetFileAssetByID(item.ID, DataCacheUsage.NoCacheReadNoCacheWrite);
							var path = itemDB == null ? null : itemDB.AlternativeVirtualRelativeOutputFolder;
							var newPath = item.AlternativeVirtualRelativeOutputFolder;
							// Null and empty folders are treated the same. Example: stored Docs
							// and new docs compare equal, so the old output is kept; stored docs
							// and new null differ, so the old output is deleted and then copied.
							if (string.IsNullOrEmpty(path))
							{
								path = string.Empty;
							}
							if (string.IsNullOrEmpty(newPath))
							{
								newPath = string.Empty;
							}
							if (!itemDB.IsNullOrEmpty() && string.Compare(path, newPath, StringComparison.OrdinalIgnoreCase) != 0)
							{
								fileAssetFileOperationManager.AddTodoJobDeleteFileAsset(itemDB);
							}
							fileAssetFileOperationManager.AddTodoJobCopyFileAsset(item);
                        }
                    }
                }
            }
		}

		/// <summary>
		/// Dispatches by runtime type; the folder overload takes only the item, and any other asset
		/// type throws.
		/// </summary>
		public void CheckDependencies(WebAsset item, DependencyCheckMode checkMode, StoreInformation storeInformation)
		{
			if (item is WebImageAsset)
			{
				CheckDependencies(item as WebImageAsset, checkMode, storeInformation);
			}
			else if (item is WebFileAsset)
			{
				CheckDependencies(item as WebFileAsset, checkMode, storeInformation);
			}
			else if (item is WebFormAsset)
			{
				CheckDependencies(item as WebFormAsset, checkMode, storeInformation);
			}
			else if (item is WebFolderAsset)
			{
				CheckDependencies(item as WebFolderAsset);
			}
			else
			{
				throw new Exception(string.Format("Asset is of unexpected type '{0}'.", item));
			}
		}

		/// <summary>
		/// Same as the file asset overload without the output-folder comparison, so before a store
		/// the image is always queued for copying.
		/// </summary>
		public void CheckDependencies(WebImageAsset item, DependencyCheckMode checkMode, StoreInformation storeInformation)
		{
			if (Enabled && !item.IsNullOrEmpty())
			{
                using (var imageAssetFileOperationManager = new RenderFileOperationManager(WebProject, storeInformation))
                {
                    if (checkMode == DependencyCheckMode.BeforeDelete)
                    {
                        imageAssetFileOperationManager.AddTodoJobDeleteImageAsset(item);
                    }
                    else
                    {
                        if (checkMode == DependencyCheckMode.BeforeStore)
						{
                            var itemInDatabase = WebProject.AssetManager.GetImageAssetByID(item.ID, DataCacheUsage.NoCacheReadNoCacheWrite);
                            if (itemInDatabase != null)
                            {
                                PropagateObjectID(WebHelper.BuildObjectIDString(itemInDatabase),
                                                  WebHelper.BuildObjectIDString(item), true,storeInformation);
                            }
                        }
                        if (checkMode == DependencyCheckMode.BeforeStore ||
                            checkMode == DependencyCheckMode.AfterStore && item.WasEmpty)
                        {
                            imageAssetFileOperationManager.AddTodoJobCopyImageAsset(item);
                        }
                    }
                }
            }
		}

		public void CheckDependencies(WebFolderAsset item)
		{
            if (Enabled)
            {
	            item.IsNullOrEmpty();
            }
		}


		public void CheckDependencies(WebParagraph item, DependencyCheckMode checkMode, StoreInformation storeInformation)
		{
            if (Enabled)
            {
	            item.IsNullOrEmpty(); 
            }
		}

		public void CheckDependencies(WebParagraphColumn item, DependencyCheckMode checkMode, StoreInformation storeInformation)
		{
            if (Enabled)
            {
	            item.IsNullOrEmpty();
            }
		}

		public void CheckDependenciesPosition(WebParagraph item, DependencyCheckMode checkMode, StoreInformation storeInformation)
		{
            if (Enabled)
            {
	            item.IsNullOrEmpty();
            }
		}

		public void CheckDependenciesPosition(WebParagraphColumn item, DependencyCheckMode checkMode, StoreInformation storeInformation)
		{
            if (Enabled)
            {
                item.IsNullOrEmpty();
            }
		}

		/// <summary>
		/// Only the BeforeStore check does anything: a forced object-ID propagation against the
		/// stored form asset.
		/// </summary>
		public void CheckDependencies(WebFormAsset item, DependencyCheckMode checkMode, StoreInformation storeInformation)
		{
			if (Enabled && !item.IsNullOrEmpty())
			{
				if (checkMode == DependencyCheckMode.BeforeStore)
				{
                    var itemInDatabase = WebProject.AssetManager.GetFormAssetByID(item.ID, DataCacheUsage.NoCacheReadNoCacheWrite);
					if (itemInDatabase != null)
					{
						PropagateObjectID(WebHelper.BuildObjectIDString(itemInDatabase),
						                  WebHelper.BuildObjectIDString(item), true, storeInformation);
					}
				}
			}
		}

		/// <summary>
		/// Dirties the pages of every page item whose Style equals the style's name; an empty name
		/// does nothing.
		/// </summary>
		public void CheckDependencies(WebDatabaseStyle item, StoreInformation storeInformation)
		{
			if (Enabled && !string.IsNullOrEmpty(item.Name))
			{
				var tableArticles = WebProject.DataQuerier.ExecuteTable(
                    @"SELECT *
							FROM [PageItem] 
							WHERE [Style]=@Style",
                    WebProject.DataQuerier.CreateParameterCollection(WebProject.DataQuerier.
                                                                         CreateParameter("@Style", item.Name)),
                    new DataCacheInformation("PageItem"));

				if (tableArticles != null)
				{
					foreach (DataRow row in tableArticles.Rows)
					{
						DBHelper.ReadField(out int id, row["ID"]);

						SetPageItemDirty(id, storeInformation);
					}
				}
			}
		}

		/// <summary>
		/// WebHelper.DetectObjectType splits the object ID into a type and a prefix. The prefix is
		/// used to look up an image or file asset, which goes to its overload; any other type
		/// throws.
		/// </summary>
		public void CheckDependencies(string itemObjectID, DependencyCheckMode checkMode, StoreInformation storeInformation)
		{
			string prefix;
			var objectType = WebHelper.DetectObjectType(itemObjectID, out prefix);
            switch (objectType)
            {
                case ObjectType.Image:
				{
					var item = WebProject.AssetManager.GetImageAssetByObjectID(prefix);
					CheckDependencies(item, checkMode, storeInformation);
					break;
				}

                case ObjectType.File:
				{
					var item = WebProject.AssetManager.GetFileAssetByObjectID(prefix);
					CheckDependencies(item, checkMode, storeInformation);
					break;
				}

                default:
				{
					throw new Exception(string.Format("Item with object ID '{0}' is not supported.", itemObjectID));
				}
			}
		}

		private void setPagesDirtyByTemplateFile(ZlpFileInfo fileName)
		{
			// The file name is lower-cased without its extension. A file named default dirties
			// pages with a NULL or empty Template and pages whose Template starts with "default".
			var name = ZlpPathHelper.GetNameWithoutExtension(fileName.FullName).ToLowerInvariant();
			string where;
			if (name == "default")
			{
				where = "[Template] IS NULL OR [Template]='' OR [Template] LIKE 'default%'";
			}
			else
			{
				where = string.Format("[Template]='{0}'", escapeSqlLiteral(name));
			}
            var query = string.Format(@"UPDATE [Page] 
				SET [BuildState]={0}, [PreviewBuildState]={0} 
				WHERE {1}", (int)PageBuildState.Changed, where);
			// The project and all folder flags are set even when no row matched.
			WebProject.DataQuerier.ExecuteNonQuery(query, new DataCacheInformation("Page"));
			WebProject.BuildStateModified = true;
			WebProject.AllProjectFolderBuildStatesModified = true;
		}

		/// <summary>
		/// Dirties each child and then recurses into it, so the whole subtree below the given page
		/// is covered but the page itself is not. Children are cast to WebPage by the foreach.
		/// </summary>
		private void doSetSubtreeDirty(IWebPage page, StoreInformation storeInformation)
		{
			var childPages = WebProject.PageManager.GetPageChildPages(page, PageRetrieveActiveMode.ActiveAndInactive, PageRetrieveVisibilityMode.VisibleAndInvisible);

			if (childPages != null)
			{
				foreach (WebPage childPage in childPages)
				{
					internalSetPageDirty(childPage, storeInformation);
					doSetSubtreeDirty(childPage, storeInformation);
				}
			}
		}

		/// <summary>
		/// A page with no stored copy, such as a new one, is left alone. Otherwise the page is
		/// marked Changed through SetPageBuildState, without StorePageBuildState, and the
		/// comparison with the stored copy runs on a pool thread.
		/// </summary>
		private void checkDependenciesBeforeUpdate(WebPage page, DependencyCheckMode checkMode, StoreInformation storeInformation)
		{
			var storedPage = WebProject.PageManager.GetPageByID(page.ID,DataCacheUsage.NoCacheReadNoCacheWrite);
			if (storedPage.IsNullOrEmpty())
			{
				return;
			}

			internalSetPageDirty(page, PageDirtyOption.DontStore, storeInformation);

			_threadPoolManager.QueueWorkItem(checkDependenciesBeforeUpdateWorkItemCallback , new CheckDependenciesBeforeUpdateWorkItemCallbackParams{ Page = page, StoredPage = storedPage, StoreInformation = storeInformation, CheckMode = checkMode });
		}

		/// <summary>
		/// Carries the attribute whose field settings are copied to its same-named attributes.
		/// </summary>
		private class PropagateFieldToChildrenThreadQueueWorkItemCallbackParameters : ThreadQueueWorkItemCallbackParameters
		{
			public WebAttribute Attribute { get; set; }
		}

		/// <summary>
		/// Compares the page with its stored copy to decide which other pages and outputs are
		/// affected. Tag hints can force navigation or reference dirtying. needRecursive becomes
		/// true only when setNavDirty had to dirty a whole project folder, and it then suppresses
		/// further navigation and reference passes.
		/// </summary>
		private void checkDependenciesBeforeUpdateWorkItemCallback(ThreadQueueWorkItemCallbackParameters state)
		{
			var parameters = (CheckDependenciesBeforeUpdateWorkItemCallbackParams) state;
			WebProject.DatabaseInformation.RefreshDatabaseCache(true);
			var needPageNavDirty = false;
			var needPageRefDirty = false;
			var needRecursive = false;
			if (parameters.Page.Tag is DependencyDirtyHint)
			{
				var hint = (DependencyDirtyHint) parameters.Page.Tag;
				if ((hint & DependencyDirtyHint.ForcePageNavDirty) != 0)
				{
					needPageNavDirty = true;
				}
				if ((hint & DependencyDirtyHint.ForcePageRefDirty) != 0)
				{
					needPageRefDirty = true;
				}
			}
			// A parent change dirties the old position's navigation first; the new position is
			// handled further down.
			if (parameters.StoredPage.ParentPageID != parameters.Page.ParentPageID)
			{
				needRecursive = setNavDirty(parameters.StoredPage, parameters.StoreInformation);
				needPageNavDirty = true;
			}
			// A folder or root-folder change removes the old output and records the page.
			// checkDependenciesAfterUpdateWorkItemCallback consumes that entry and propagates the
			// page folders.
			if (parameters.StoredPage.FolderName != parameters.Page.FolderName || parameters.StoredPage.RootFolderName != parameters.Page.RootFolderName)
			{
				using (var fileOperationManager = new RenderFileOperationManager(WebProject, parameters.StoreInformation))
				{
					fileOperationManager.AddTodoJobDeletePage(parameters.StoredPage, parameters.StoreInformation);
				}
				lock (_needPropagatePageFolders) _needPropagatePageFolders.Add(parameters.Page.ID);
			}
			else if (parameters.StoredPage.FileName != parameters.Page.FileName || parameters.StoredPage.FileType != parameters.Page.FileType)
			{
				using (var fileOperationManager = new RenderFileOperationManager(WebProject, parameters.StoreInformation))
				{
					fileOperationManager.AddTodoJobDeletePage(parameters.StoredPage, parameters.StoreInformation);
				}
			}
			if (parameters.CheckMode == DependencyCheckMode.BeforeDelete)
			{
				using (var fileOperationManager = new RenderFileOperationManager(WebProject, parameters.StoreInformation))
				{
					fileOperationManager.AddTodoJobDeletePage(parameters.StoredPage, parameters.StoreInformation);
				}
			}
			// Any change to these navigation-relevant fields marks navigation dirty unless a hint
			// or the parent change already did.
			if (!needPageNavDirty)
			{
				if (safeCompareNonEqual(parameters.StoredPage.ParentPageID, parameters.Page.ParentPageID) ||
				    safeCompareNonEqual(parameters.StoredPage.OrderPosition, parameters.Page.OrderPosition) ||
				    safeCompareNonEqual(parameters.StoredPage.IsActive, parameters.Page.IsActive) ||
				    safeCompareNonEqual(parameters.StoredPage.ActiveBegin, parameters.Page.ActiveBegin) ||
				    safeCompareNonEqual(parameters.StoredPage.ActiveEnd, parameters.Page.ActiveEnd) ||
				    safeCompareNonEqual(parameters.StoredPage.IsVisible, parameters.Page.IsVisible) ||
				    safeCompareNonEqual(parameters.StoredPage.Name, parameters.Page.Name) ||
				    safeCompareNonEqual(parameters.StoredPage.Title, parameters.Page.Title) ||
				    safeCompareNonEqual(parameters.StoredPage.Description, parameters.Page.Description) ||
				    safeCompareNonEqual(parameters.StoredPage.TargetUrl, parameters.Page.TargetUrl) ||
				    safeCompareNonEqual(parameters.StoredPage.TargetTarget, parameters.Page.TargetTarget) ||
				    safeCompareNonEqual(parameters.StoredPage.FileName, parameters.Page.FileName) ||
				    safeCompareNonEqual(parameters.StoredPage.FileType, parameters.Page.FileType) ||
				    safeCompareNonEqual(parameters.StoredPage.FolderName, parameters.Page.FolderName) ||
				    safeCompareNonEqual(parameters.StoredPage.RootFolderName, parameters.Page.RootFolderName))
				{
					needPageNavDirty = true;
				}
			}
			// Reference dirtying covers deletion and changes that alter the page's object ID,
			// reachability or output path.
			if (!needPageRefDirty)
			{
				if (parameters.CheckMode == DependencyCheckMode.BeforeDelete ||
				    safeCompareNonEqual(parameters.StoredPage.ObjectID, parameters.Page.ObjectID) ||
				    safeCompareNonEqual(parameters.StoredPage.IsActive, parameters.Page.IsActive) ||
				    safeCompareNonEqual(parameters.StoredPage.ActiveBegin, parameters.Page.ActiveBegin) ||
				    safeCompareNonEqual(parameters.StoredPage.ActiveEnd, parameters.Page.ActiveEnd) ||
				    safeCompareNonEqual(parameters.StoredPage.FileName, parameters.Page.FileName) ||
				    safeCompareNonEqual(parameters.StoredPage.FileType, parameters.Page.FileType) ||
				    safeCompareNonEqual(parameters.StoredPage.FolderName, parameters.Page.FolderName) ||
				    safeCompareNonEqual(parameters.StoredPage.RootFolderName, parameters.Page.RootFolderName))
				{
					needPageRefDirty = true;
				}
			}
			// The new position's navigation is dirtied unless the old position already caused a
			// whole-folder dirty.
			if (needPageNavDirty || parameters.CheckMode == DependencyCheckMode.BeforeDelete)
			{
				if (!needRecursive)
				{
					needRecursive = setNavDirty(parameters.Page, parameters.StoreInformation);
				}
			}
			// Non-forced, so references are rewritten only when the page's object ID string
			// actually changed.
			PropagateObjectID(WebHelper.BuildObjectIDString(parameters.StoredPage),
			                  WebHelper.BuildObjectIDString(parameters.Page), parameters.StoreInformation);
			// References are looked up by the stored page's object ID, since referencing pages
			// still carry the old one.
			if (needPageRefDirty && !needRecursive)
			{
				setRefDirty(parameters.StoredPage, parameters.StoreInformation);
			}

			// Deleting the page or turning Active from true to false removes its output.
			if (parameters.CheckMode == DependencyCheckMode.BeforeDelete || (parameters.StoredPage.IsActive && !parameters.Page.IsActive))
			{
				using (var fileOperationManager = new RenderFileOperationManager(WebProject, parameters.StoreInformation))
				{
					fileOperationManager.AddTodoJobDeletePage(parameters.StoredPage, parameters.StoreInformation);
				}
			}
		}
	    
        private static bool safeCompareNonEqual(int a, int b)
	    {
	        return a != b;
	    }

        private static bool safeCompareNonEqual(bool a, bool b)
	    {
	        return a != b;
	    }

        /// <summary>
        /// Null and empty count as equal, otherwise comparison is ordinal and case-sensitive.
        /// Examples: null and empty give false, A and a give true.
        /// </summary>
        private static bool safeCompareNonEqual(string a, string b)
	    {
            if (string.IsNullOrEmpty(a) && string.IsNullOrEmpty(b))
            {
                return false;
            }
	        return a != b;
	    }

        private static bool safeCompareNonEqual(DateTime a, DateTime b)
	    {
	        return a != b;
	    }

        /// <summary>
        /// Queues the after-update work; data travels unchanged to the callback.
        /// </summary>
        private void checkDependenciesAfterUpdate(WebPage page, object data, StoreInformation storeInformation)
		{
			_threadPoolManager.QueueWorkItem(checkDependenciesAfterUpdateWorkItemCallback, new CheckDependenciesAfterUpdateWorkItemCallbackParams
			                                                                               	{
			                                                                               		Page = page,
			                                                                               		Data = data,
			                                                                               		StoreInformation = storeInformation
			                                                                               	});
		}

		/// <summary>
		/// Item ID and current page ID for keyword work items; the item ID also keys the moved-page
		/// and old-values dictionaries.
		/// </summary>
		private class UpdateKeywordsThreadQueueWorkItemCallbackParameters : ThreadQueueWorkItemCallbackParameters
		{
			public int ItemID { get; set; }
			public int PageID { get; set; }
		}

		/// <summary>
		/// The page as passed in, its stored copy and the mode, captured before the store.
		/// </summary>
		private class CheckDependenciesBeforeUpdateWorkItemCallbackParams : ThreadQueueWorkItemCallbackParameters
		{
			public WebPage Page { get; set; }
			public WebPage StoredPage { get; set; }
			public DependencyCheckMode CheckMode { get; set; }
			public StoreInformation StoreInformation { get; set; }
		}

		private class CheckDependenciesAfterUpdateWorkItemCallbackParams : ThreadQueueWorkItemCallbackParameters
		{
			public StoreInformation StoreInformation { get; set; }

			public WebPage Page { get; set; }
			public object Data { get; set; }
		}

		/// <summary>
		/// Propagates page folders when the before-update callback recorded the page, then
		/// re-indexes the page's keywords. When data converts to true, it dirties the page and, for
		/// visible pages, its navigation.
		/// </summary>
		private void checkDependenciesAfterUpdateWorkItemCallback(ThreadQueueWorkItemCallbackParameters state)
		{
			var parameters = (CheckDependenciesAfterUpdateWorkItemCallbackParams) state;
			WebProject.DatabaseInformation.RefreshDatabaseCache(true);
			// The page is recorded in checkDependenciesBeforeUpdateWorkItemCallback and removed
			// after one propagation.
			bool needPropagate;
			lock (_needPropagatePageFolders) needPropagate = _needPropagatePageFolders.Remove(parameters.Page.ID);
			if (needPropagate)
			{
				WebProject.PageManager.PropagatePageFolders(parameters.Page.ID);
			}
			updateKeywords(parameters.Page);
			var complete = ConvertHelper.ToBoolean(parameters.Data, false);
			if (complete)
			{
				internalSetPageDirty(parameters.Page, parameters.StoreInformation);
                if (parameters.Page.IsVisible)
				{
					setNavDirty(parameters.Page, parameters.StoreInformation);
				}
			}
		}

		/// <summary>
		/// Unlike pages, a project folder missing from the database throws. After the page-level
		/// check, the stored object ID and template file are recorded for
		/// checkDependenciesAfterUpdate.
		/// </summary>
		private void checkDependenciesBeforeUpdate(WebProjectFolder projectFolder, DependencyCheckMode checkMode, StoreInformation storeInformation)
		{
            var storedPageFolder = WebProject.PageManager.GetProjectFolderByID(projectFolder.ID, DataCacheUsage.NoCacheReadNoCacheWrite);
			if (storedPageFolder.IsNullOrEmpty())
			{
				throw new ApplicationException(string.Format(Properties.Resources.Str_WebDependencyManager_PageWasDeletedByAnotherUser, projectFolder.ID));
			}
			checkDependenciesBeforeUpdate((WebPage)projectFolder, checkMode, storeInformation);
			_projectFolderObjectIDs[projectFolder.ID] = storedPageFolder.ObjectID;
			_projectFolderTemplateFiles[projectFolder.ID] = storedPageFolder.TemplateFile;
		}

		/// <summary>
		/// Runs the page-level after-update with null data, then applies a recorded prefix change
		/// and, if the template file differs from the recorded one, dirties folder pages without
		/// their own template.
		/// </summary>
		private void checkDependenciesAfterUpdate(WebProjectFolder projectFolder, StoreInformation storeInformation)
		{
		    WebPage webPage = projectFolder;
		    checkDependenciesAfterUpdate(webPage, null, storeInformation);
			if (_projectFolderObjectIDs.ContainsKey(projectFolder.ID))
			{
				PropagateProjectFolderPrefix(projectFolder, _projectFolderObjectIDs[projectFolder.ID], projectFolder.ObjectID, storeInformation);
			}
			if (_projectFolderTemplateFiles.ContainsKey(projectFolder.ID) &&
			    _projectFolderTemplateFiles[projectFolder.ID] != projectFolder.TemplateFile)
			{
				PropagateProjectFolderTemplate(projectFolder);
			}
		}

		/// <summary>
		/// Dirties the navigation around a page. A top-level project folder dirties all its pages
		/// and returns true. A page directly under a project folder dirties that folder's subtree.
		/// Any other page dirties its parent and the parent's subtree. Callers use the true result
		/// to skip further navigation and reference dirtying.
		/// </summary>
		private bool setNavDirty(WebPage page, StoreInformation storeInformation)
		{
			if (page.IsParentEmpty && page.Type == PageType.ProjectFolder)
			{
				SetAllProjectFolderPagesDirty(page.ProjectFolder);
				return true;
			}
			if (page.WebProject.PageManager.IsAProjectFolderID(page.ParentPageID) || page.ParentPageID == page.ProjectFolderID)
			{
				var parentProjectFolder = page.WebProject.PageManager.GetProjectFolderByID(page.ParentPageID);
				SetSubtreeDirty(parentProjectFolder, storeInformation);
				return false;
			}
			else
			{
				var parentPage = page.ParentPage;
				internalSetPageDirty(parentPage, storeInformation);
				SetSubtreeDirty(parentPage, storeInformation);
				return false;
			}
		}

	    /// <summary>
	    /// Loads the page by ID and applies setNavDirty, discarding its result.
	    /// </summary>
	    private void setNavDirty(int pageID, StoreInformation storeInformation)
		{
		    var page = WebProject.PageManager.GetPageByID(pageID);
		    setNavDirty(page, storeInformation);
		}

	    /// <summary>
	    /// Dirties pages linking to the page by TargetUrl, and pages holding items whose field
	    /// values name its object ID as a whole word.
	    /// </summary>
	    private void setRefDirty(WebPage page, StoreInformation storeInformation)
		{
			var targets = new List<string>(new[] {WebHelper.BuildObjectIDString(page)});
			var refPageIDs = new HashSet<int>();
			var refPageItemIDs = new HashSet<int>();
			GetReferencesTo(targets, refPageIDs, refPageItemIDs, null, null);
			foreach (int pageID in refPageIDs)
			{
				internalSetPageDirty(pageID, PageDirtyOption.Unknown, storeInformation);
			}
		}
		private void internalSetPageDirty(WebPage page, StoreInformation storeInformation)
		{
			internalSetPageDirty(page,PageDirtyOption.Unknown,storeInformation);
		}
	    
        /// <summary>
        /// Selects the PageManager call: Unknown uses StorePageBuildState, DontStore uses
        /// SetPageBuildState.
        /// </summary>
        private enum PageDirtyOption
		{
            Unknown=0,
            DontStore=1
		}
	    
        /// <summary>
        /// Writes Changed only when at least one of the output and preview states differs. Example:
        /// output Built and preview Changed still writes; both Changed returns without a call. An
        /// empty page is ignored.
        /// </summary>
        private void internalSetPageDirty(WebPage page, PageDirtyOption dirtyOption, StoreInformation storeInformation)
		{
            //we perform a fast exit without storing ...
			if (!page.IsNullOrEmpty())
			{
                if (page.OutputBuildState != PageBuildState.Changed || page.PreviewBuildState != PageBuildState.Changed)
                {
 
					// Dependency checks are switched off on this thread while the build state is
					// written, so storing the page does not re-enter CheckDependencies and queue more
					// work. A work item doing so leaves the checks of the editor's stores meanwhile on.
					var savedIsSettingPageDirty = _isSettingPageDirty;
					_isSettingPageDirty = true;
                    try
                    {
						if (dirtyOption == PageDirtyOption.Unknown)
						{
							page.WebProject.PageManager.StorePageBuildState(page, PageBuildState.Changed, storeInformation);
						}
						else
						{
							page.WebProject.PageManager.SetPageBuildState(page, PageBuildState.Changed, storeInformation);
						}
                    }
                    finally
                    {
                        // The previous value is restored rather than cleared, so a nested call
                        // does not switch checks back on for an outer one still writing.
                        _isSettingPageDirty = savedIsSettingPageDirty;
                    }
                }
			}
		}

		/// <summary>
		/// The storage is discarded and then flushed on every call. For a null page, only the
		/// discard and flush take effect. Calls run one at a time, as they share the storage.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		private void updateKeywords(WebPage page)
		{
			_keywordsStorage.Discard();
			if (page != null)
			{
				_keywordsStorage.AddKeywords(page, page.Name);
				_keywordsStorage.AddKeywords(page, page.Title);
				_keywordsStorage.AddKeywords(page, page.Description);
				_keywordsStorage.AddKeywords(page, page.SeoKeywords);
                var metaKeywords = page.MetaKeywords;
                if (metaKeywords != null)
                {
                    foreach (var metaKeyword in metaKeywords)
                    {
						_keywordsStorage.AddKeywords(page, metaKeyword);
                    }
                }

				// Only active items are indexed; articles count only when their style allows it,
				// databases always do.
				var items = WebProject.PageManager.GetPageItems(page, PageRetrieveActiveMode.OnlyActive);
				if (items != null)
				{
					foreach (WebPageItem item in items)
					{
						switch (item.Type)
						{
							case PageItemType.Article:
								var article = item as WebArticle;
								if (article != null)
								{
									if (WantIncludeInIndex(article))
									{
										_keywordsStorage.AddKeywords(page, article.Index);
									}
								}
								break;
							case PageItemType.Database:
								var database = item as WebDatabase;
								if (database != null)
								{
									_keywordsStorage.AddKeywords(page, database.Index);
								}
								break;
							default:
								// An unexpected item type throws here, after Discard has run, and
								// the exception leaves the method before Flush.
								throw new Exception(string.Format("Web page item '{0}' is of unexpected type '{1}'.", item, item.Type));
						}
					}
				}
			}
			_keywordsStorage.Flush();
		}

		/// <summary>
		/// The style is looked up with the Bubble kind; an article without a style is included.
		/// </summary>
		internal static bool WantIncludeInIndex(WebArticle article)
		{
			var style = article.GetStyle(WebStyleLookupKind.Bubble);
			return style == null || style.IncludeInSearchIndex;
		}

		/// <summary>
		/// Loads the page by ID and indexes it; a null result only discards and flushes the
		/// storage.
		/// </summary>
		private void updateKeywords(int pageID)
		{
			var page = WebProject.PageManager.GetPageByID(pageID);
			updateKeywords(page);
		}

		/// <summary>
		/// Joins with OR by default and never regex-escapes.
		/// </summary>
		private static string convertListToOr(ICollection<string> targets, string fragment, string or = " OR ")
		{
			return convertListToOr(targets, fragment, or, false);
		}

		/// <summary>
		/// Replaces ~~xx~~ in the fragment once per target and joins the pieces with the separator;
		/// null or empty targets give an empty string. Example: targets a and b with fragment
		/// [V]='~~xx~~' give [V]='a' OR [V]='b'.
		/// </summary>
		private static string convertListToOr(ICollection<string> targets, string fragment, string or, bool doRegularExpressionEscape)
		{
			var list = string.Empty;
			if (targets != null && targets.Count > 0)
			{
                foreach (var target in targets)
                {
                    if (!string.IsNullOrEmpty(list))
                    {
						list += or;
                    }
                    var escapedTarget = target;
                    if (doRegularExpressionEscape)
                    {
						escapedTarget = StringHelper.EscapeRXPattern(escapedTarget);
                    }
                    var newList = fragment.Replace("~~xx~~", escapedTarget);
                    list += newList;
                }
			}

			return list;
		}

		private static string escapeSqlLiteral(string value)
		{
			// Doubles every single quote so the value fits inside a quoted SQL literal, for
			// example it's becomes it''s; null stays null.
			return value == null ? null : value.Replace("'", "''");
		}

		/// <summary>
		/// The parameter named storeInformation carries the check mode. Only AfterDelete acts,
		/// queuing deletion of the category's album assets by its ID and type.
		/// </summary>
		public void CheckDependencies(WebAssetCategory item, DependencyCheckMode storeInformation, StoreInformation storeInformation1)
		{
			if (storeInformation == DependencyCheckMode.AfterDelete)
			{
				_threadPoolManager.QueueWorkItem(param0 => AssetCategoryDeletionHelper.DeleteAlbumAssets(WebProject, item.ID, item.Type));
			}
		}
	}
}
