/*
 * Records the inheritance-relevant state of project folders, pages and page items in two steps
 * around a store or delete. A Before call saves a snapshot into a dictionary for that kind, keyed
 * by ID. The matching After call takes the snapshot out, decides whether inheritance may be
 * affected and, if so, queues propagation on the thread pool. The queued work re-reads the current
 * object by ID and passes the snapshot and the object to that kind's propagation controller.
 * Callers pair Before and After for the same ID; an After with no Before either snapshots the
 * current state or does nothing, depending on kind and mode.
 */
using System;
using System.Collections.Generic;
using NorvoFen.RuntimeBase.Collections;
using NorvoFen.RuntimeBase.Model;
using NorvoFen.RuntimeBase.ThreadPooling;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Inheritance.DataAccess;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Inheritance.Helper;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Inheritance {

    /// <summary>
    /// Pending snapshots exist only between a Before call and its After call for the same ID,
    /// within the one WebProject given at construction.
    /// </summary>
    public class InheritancePropagationManager {

        /// <summary>
        /// Filled only for pages that the data access helper reports as inheritance-related at
        /// BeforeStoreExisting.
        /// </summary>
        private readonly Dictionary<int, BeforePageInfo> _beforePageInfos =
            new Dictionary<int, BeforePageInfo>();

        /// <summary>
        /// Every page item reported at BeforeStoreExisting gets an entry, with no inheritance
        /// filter.
        /// </summary>
        private readonly Dictionary<int, BeforePageItemInfo> _beforePageItemInfos =
            new Dictionary<int, BeforePageItemInfo>();

        /// <summary>
        /// Folder snapshots keyed by folder ID, holding the inheritance root page ID from before
        /// the store.
        /// </summary>
        private readonly Dictionary<int, BeforeProjectFolderInfo> _beforeProjectFolderInfos =
            new Dictionary<int, BeforeProjectFolderInfo>();

        private readonly ThreadPoolManager _threadPoolManager;
        private readonly WebProject _webProject;

        /// <summary>
        /// The thread pool runs the queued propagation and is also handed to each controller; the
        /// project is used to re-fetch objects by ID when the work runs.
        /// </summary>
        public InheritancePropagationManager(ThreadPoolManager threadPoolManager, WebProject webProject) {
            _threadPoolManager = threadPoolManager;
            _webProject = webProject;
        }

        public void NotifyProjectFolderChanged(
            WebProjectFolder changedProjectFolder, InheritanceProjectFolderNotifyMode projectFolderNotifyMode) {
            if (!changedProjectFolder.IsNullOrEmpty()) {
                switch (projectFolderNotifyMode) {
                    case InheritanceProjectFolderNotifyMode.BeforeStoreExisting:
                        // The indexer overwrites, so a second Before for the same folder replaces
                        // the earlier snapshot.
                        _beforeProjectFolderInfos[changedProjectFolder.ID] = rawCollectProjectFolderInfos(changedProjectFolder);
                        break;

                    case InheritanceProjectFolderNotifyMode.AfterStoreExisting:
                        // A folder with no Before call yields null here, which hasChangesAfter
                        // treats as no change.
                        BeforeProjectFolderInfo beforeProjectFolderInfo = _beforeProjectFolderInfos.Get(changedProjectFolder.ID);
                        // The entry is removed whether or not propagation follows, so a later
                        // store of the same folder never sees this snapshot.
                        _beforeProjectFolderInfos.Remove(changedProjectFolder.ID);
                        if (hasChangesAfter(beforeProjectFolderInfo, projectFolderNotifyMode, changedProjectFolder)) {
                            if (beforeProjectFolderInfo == null) {
                                beforeProjectFolderInfo = rawCollectProjectFolderInfos(changedProjectFolder);
                            }
                            // The lambda captures the snapshot, not the folder; the worker looks
                            // the folder up again when it runs.
                            _threadPoolManager.QueueWorkItem(nameof(InheritancePropagationManager), state => { doPropagateProjectFolderChanges(beforeProjectFolderInfo); });
                        }
                        break;

                    default:
                        throw new ArgumentOutOfRangeException("projectFolderNotifyMode");
                }
            }
        }

        public void NotifyPageChanged(
            WebPage changedPage, InheritancePageNotifyMode pageNotifyMode,
            WebPage clonedFromPage = null) {
            if (!changedPage.IsNullOrEmpty()) {
                switch (pageNotifyMode) {
                    case InheritancePageNotifyMode.BeforeStoreExisting:
                        // A page outside inheritance gets no snapshot, so its AfterStoreExisting
                        // finds none, hasChangesAfter returns false, and nothing is queued.
                        if (new PageDataAccessHelper(_webProject).IsInheritanceRelated(changedPage)) {
                            _beforePageInfos[changedPage.ID] = rawCollectPageInfos(changedPage, clonedFromPage);
                        }
                        break;

                    case InheritancePageNotifyMode.AfterStoreExisting:
                    case InheritancePageNotifyMode.AfterStoreNew:
                        BeforePageInfo beforePageInfo = _beforePageInfos.Get(changedPage.ID);
                        _beforePageInfos.Remove(changedPage.ID);
                        // AfterStoreNew always passes, and a new page has no snapshot, so one is
                        // built below from the stored page and the optional clone source.
                        if (hasChangesAfter(beforePageInfo, pageNotifyMode)) {
                            if (beforePageInfo == null) {
                                beforePageInfo = rawCollectPageInfos(changedPage, clonedFromPage);
                            }
                            // The mode is captured so the worker can tell the controller whether
                            // the page is new.
                            _threadPoolManager.QueueWorkItem(nameof(InheritancePropagationManager), state => { doPropagatePageChanges(beforePageInfo, pageNotifyMode); });
                        }
                        break;

                    default:
                        throw new ArgumentOutOfRangeException("pageNotifyMode");
                }
            }
        }

        public void NotifyPageItemChanged(
            WebPageItem changedPageItem, InheritancePageItemNotifyMode pageItemNotifyMode) {
            if (changedPageItem != null) {
                switch (pageItemNotifyMode) {
                    case InheritancePageItemNotifyMode.BeforeStoreExisting:
                        _beforePageItemInfos[changedPageItem.ID] = rawCollectPageItemInfos(changedPageItem);
                        break;

                    case InheritancePageItemNotifyMode.AfterStoreNew:
                    case InheritancePageItemNotifyMode.AfterStoreExisting:
                    case InheritancePageItemNotifyMode.AfterDelete:
                        BeforePageItemInfo beforePageItemInfo = _beforePageItemInfos.Get(changedPageItem.ID);
                        _beforePageItemInfos.Remove(changedPageItem.ID);
                        // The item's inheritance flags before and after the store decide whether
                        // anything is queued.
                        if (hasChangesAfter(beforePageItemInfo, pageItemNotifyMode, changedPageItem)) {
                            if (beforePageItemInfo == null) {
                                // Without a snapshot, it is taken from the item as passed, so for
                                // AfterDelete it holds the deleted item's last values.
                                beforePageItemInfo = rawCollectPageItemInfos(changedPageItem);
                            }
                            _threadPoolManager.QueueWorkItem(nameof(InheritancePropagationManager), state => { doPropagatePageItemChanges(beforePageItemInfo, pageItemNotifyMode); });
                        }
                        break;

                    default:
                        throw new ArgumentOutOfRangeException("pageItemNotifyMode");
                }
            }
        }

        /// <summary>
        /// Only a change of the inheritance root page counts; for example, root 12 in the snapshot
        /// and 15 on the stored folder queues work, while 12 and 12 does not.
        /// </summary>
        private static bool hasChangesAfter(
            BeforeProjectFolderInfo beforeProjectFolderInfo, InheritanceProjectFolderNotifyMode projectFolderNotifyMode,
            WebProjectFolder changedProjectFolder) {
            switch (projectFolderNotifyMode) {
                case InheritanceProjectFolderNotifyMode.AfterStoreExisting:
                    return (beforeProjectFolderInfo != null) && (changedProjectFolder != null) &&
                           (beforeProjectFolderInfo.PageItemInheritanceRootPageID != changedProjectFolder.PageItemInheritanceRootPageID);
                default:
                    return false;
            }
        }

        /// <summary>
        /// A stored existing page propagates only if it had a snapshot, meaning it was
        /// inheritance-related before the store; a new page always propagates.
        /// </summary>
        private static bool hasChangesAfter(BeforePageInfo beforePageInfo, InheritancePageNotifyMode pageNotifyMode) {
            switch (pageNotifyMode) {
                case InheritancePageNotifyMode.AfterStoreExisting:
                    return beforePageInfo != null;

                case InheritancePageNotifyMode.AfterStoreNew:
                    return true;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Existing items propagate if either side has inheritance values, so switching inheritance
        /// off still propagates: before true, after false gives true. A missing snapshot also
        /// counts as a change, so that case still propagates.
        /// </summary>
        private static bool hasChangesAfter(
            BeforePageItemInfo beforePageItemInfo, InheritancePageItemNotifyMode checkMode,
            WebPageItem changedPageItem) {
            switch (checkMode) {
                case InheritancePageItemNotifyMode.AfterStoreNew:
                    return changedPageItem.HasAnyInheritanceValues;

                case InheritancePageItemNotifyMode.AfterStoreExisting:
                    return (beforePageItemInfo == null) || beforePageItemInfo.HasAnyInheritanceValues || changedPageItem.HasAnyInheritanceValues;

                case InheritancePageItemNotifyMode.AfterDelete:
                    return (beforePageItemInfo == null) || beforePageItemInfo.HasAnyInheritanceValues;

                default:
                    return false;
            }
        }

        private static BeforeProjectFolderInfo rawCollectProjectFolderInfos(WebProjectFolder changedProjectFolder) {
            return new BeforeProjectFolderInfo {
                ProjectFolderID = changedProjectFolder.ID,
                PageItemInheritanceRootPageID = changedProjectFolder.PageItemInheritanceRootPageID,
                IsActive = changedProjectFolder.IsActive
            };
        }

        /// <summary>
        /// ClonedFromPageID is 0 when no clone source is given.
        /// </summary>
        private static BeforePageInfo rawCollectPageInfos(WebPage changedPage, WebPage clonedFromPage) {
            return new BeforePageInfo {
                PageID = changedPage.ID,
                ParentPageID = changedPage.ParentPageID,
                ProjectFolderID = changedPage.ProjectFolderID,
                IsActive = changedPage.IsActive,
                ClonedFromPageID = (clonedFromPage == null) ? 0 : clonedFromPage.ID
            };
        }

        /// <summary>
        /// The item's values are copied at notify time, so later edits before the worker runs do
        /// not alter what the controller sees as the prior state.
        /// </summary>
        private static BeforePageItemInfo rawCollectPageItemInfos(WebPageItem changedPageItem) {
            return new BeforePageItemInfo {
                PageID = changedPageItem.PageID,
                PageItemID = changedPageItem.ID,
                UseInheritanceFromParent = changedPageItem.UseInheritanceFromParent,
                UseInheritanceToChildren = changedPageItem.UseInheritanceToChildren,
                InheritedFromPageItemID = changedPageItem.InheritedFromPageItemID,
                WasCopiedFromPageItemID = changedPageItem.WasCopiedFromPageItemID,
                IsActive = changedPageItem.IsActive
            };
        }

        /// <summary>
        /// If the folder no longer exists when the work runs, nothing is propagated.
        /// </summary>
        private void doPropagateProjectFolderChanges(BeforeProjectFolderInfo beforeProjectFolderInfo) {
            WebProjectFolder changedProjectFolder = _webProject.PageManager.GetProjectFolderByID(beforeProjectFolderInfo.ProjectFolderID);
            if (changedProjectFolder != null) {
                var controller = new InheritanceProjectFolderPropagationController(_threadPoolManager, _webProject);
                controller.PropagateStore(beforeProjectFolderInfo, changedProjectFolder);
            }
        }

        /// <summary>
        /// A page gone by the time the work runs is skipped; the isNew flag is true only for
        /// AfterStoreNew.
        /// </summary>
        private void doPropagatePageChanges(BeforePageInfo beforePageInfo, InheritancePageNotifyMode notifyMode) {
            WebPage changedPage = _webProject.PageManager.GetPageByID(beforePageInfo.PageID);
            if (changedPage != null) {
                var controller = new InheritancePagePropagationController(_threadPoolManager, _webProject);
                controller.PropagateStore(beforePageInfo, changedPage, notifyMode == InheritancePageNotifyMode.AfterStoreNew);
            }
        }

        /// <summary>
        /// A new controller is created for each queued work item.
        /// </summary>
        private void doPropagatePageItemChanges(BeforePageItemInfo beforePageItemInfo, InheritancePageItemNotifyMode notifyMode) {
            var controller = new InheritancePageItemPropagationController(_threadPoolManager, _webProject);
            switch (notifyMode) {
                case InheritancePageItemNotifyMode.AfterDelete:
                    // Deletion works from the snapshot alone, since the item is no longer fetched.
                    controller.PropagateDeletion(beforePageItemInfo);
                    break;

                case InheritancePageItemNotifyMode.AfterStoreNew:
                case InheritancePageItemNotifyMode.AfterStoreExisting:
                    // Stores re-read the item by ID; if it has since vanished, the store
                    // propagation is skipped.
                    WebPageItem changedPageItem = _webProject.PageItemManager.GetPageItemByID(beforePageItemInfo.PageItemID);
                    if (changedPageItem != null)
                        controller.PropagateStore(beforePageItemInfo, changedPageItem, notifyMode == InheritancePageItemNotifyMode.AfterStoreNew);
                    break;

                default:
                    throw new ArgumentOutOfRangeException("notifyMode");
            }
        }
    }

}
