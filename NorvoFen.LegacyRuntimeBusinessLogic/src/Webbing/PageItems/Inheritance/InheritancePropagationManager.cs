/*
 * Tracks the inheritance-relevant state of project folders, pages and page items across a store or
 * delete, and hands real changes to propagation controllers on the thread pool. Each Notify method
 * is meant to be called twice for one object. A BeforeStoreExisting call snapshots the current
 * values into a dictionary keyed by ID. The matching After call takes that snapshot out, uses a
 * hasChangesAfter overload to decide whether anything must propagate, and queues a doPropagate
 * method. When no snapshot exists, the After call snapshots the object as it is now, and the
 * queued work later reloads the object by ID and passes the old snapshot and the current object to
 * a controller.
 */
using System;
using System.Collections.Generic;
using NorvoFen.LegacyRuntimeBase.Collections;
using NorvoFen.LegacyRuntimeBase.Model;
using NorvoFen.LegacyRuntimeBase.ThreadPooling;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Common;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Inheritance.DataAccess;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Inheritance.Helper;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Inheritance
{
    public class InheritancePropagationManager
    {
        /// <summary>
        /// Page snapshots, filled only for pages that the data access helper reports as inheritance
        /// related, and kept until the next After call for the same page ID.
        /// </summary>
        private readonly Dictionary<int, BeforePageInfo> _beforePageInfos = new Dictionary<int, BeforePageInfo>();
        private readonly ThreadPoolManager _threadPoolManager;
        /// <summary>
        /// Page item snapshots keyed by item ID; an entry lives from a BeforeStoreExisting call to
        /// the next After call for that item.
        /// </summary>
        private readonly Dictionary<int, BeforePageItemInfo> _beforePageItemInfos = new Dictionary<int, BeforePageItemInfo>();
        /// <summary>
        /// Folder snapshots keyed by folder ID, holding the values as they were before a store so
        /// the root page ID can be compared afterwards.
        /// </summary>
        private readonly Dictionary<int, BeforeProjectFolderInfo> _beforeProjectFolderInfos = new Dictionary<int, BeforeProjectFolderInfo>();
        private readonly WebProject _webProject;

        public InheritancePropagationManager(ThreadPoolManager threadPoolManager, WebProject webProject)
        {
            _threadPoolManager = threadPoolManager;
            _webProject = webProject;
        }

        /// <summary>
        /// A folder only propagates when AfterStoreExisting finds a snapshot whose
        /// PageItemInheritanceRootPageID differs from the folder's current one; a null or empty
        /// folder is ignored in both modes.
        /// </summary>
        public void NotifyProjectFolderChanged(WebProjectFolder changedProjectFolder, InheritanceProjectFolderNotifyMode projectFolderNotifyMode)
        {
            if (changedProjectFolder.IsNullOrEmpty() == false)
            {
                switch (projectFolderNotifyMode)
                {
                    case InheritanceProjectFolderNotifyMode.BeforeStoreExisting:
                        _beforeProjectFolderInfos[changedProjectFolder.ID] = rawCollectProjectFolderInfos(changedProjectFolder);
                        break;
                    case InheritanceProjectFolderNotifyMode.AfterStoreExisting:
                        BeforeProjectFolderInfo beforeProjectFolderInfo = _beforeProjectFolderInfos.Get(changedProjectFolder.ID);
                        // The snapshot is removed whether or not propagation follows, so a later
                        // After call without a new Before call cannot pick up stale values.
                        _beforeProjectFolderInfos.Remove(changedProjectFolder.ID);

                        if (hasChangesAfter(beforeProjectFolderInfo, projectFolderNotifyMode, changedProjectFolder))
                        {
                            if (beforeProjectFolderInfo == null)
                            {
                                beforeProjectFolderInfo = rawCollectProjectFolderInfos(changedProjectFolder);
                            }

                            // The lambda captures the snapshot, while the folder itself is read
                            // again by ID when the work item runs, so the controller sees the
                            // folder as it is at that time.
                            _threadPoolManager.QueueWorkItem(state => doPropagateProjectFolderChanges(beforeProjectFolderInfo));
                        }
                        break;
                    default:
                        throw new ArgumentOutOfRangeException("projectFolderNotifyMode");
                }
            }
        }

        /// <summary>
        /// clonedFromPage only feeds ClonedFromPageID of a snapshot taken here; passing null
        /// records 0.
        /// </summary>
        public void NotifyPageChanged(WebPage changedPage, InheritancePageNotifyMode pageNotifyMode, WebPage clonedFromPage = null)
        {
            if (changedPage.IsNullOrEmpty() == false)
            {
                switch (pageNotifyMode)
                {
                    case InheritancePageNotifyMode.BeforeStoreExisting:
                        // Pages that are not inheritance related get no snapshot, so their later
                        // AfterStoreExisting call finds none and propagates nothing.
                        if (new PageDataAccessHelper(_webProject).IsInheritanceRelated(changedPage))
                        {
                            _beforePageInfos[changedPage.ID] = rawCollectPageInfos(changedPage, clonedFromPage);
                        }
                        break;

                    case InheritancePageNotifyMode.AfterStoreExisting:
                    // New pages never had a Before call, so the lookup returns null and the
                    // fallback below snapshots the stored page.
                    case InheritancePageNotifyMode.AfterStoreNew:
                        BeforePageInfo beforePageInfo = _beforePageInfos.Get(changedPage.ID);
                        _beforePageInfos.Remove(changedPage.ID);

                        if (hasChangesAfter(beforePageInfo, pageNotifyMode))
                        {
                            if (beforePageInfo == null)
                            {
                                beforePageInfo = rawCollectPageInfos(changedPage, clonedFromPage);
                            }

                            // The mode is captured as well, because the controller is told whether
                            // the page was new.
                            _threadPoolManager.QueueWorkItem(state => doPropagatePageChanges(beforePageInfo, pageNotifyMode));
                        }
                        break;

                    default:
                        throw new ArgumentOutOfRangeException("pageNotifyMode");
                }
            }
        }

        public void NotifyPageItemChanged(WebPageItem changedPageItem, InheritancePageItemNotifyMode pageItemNotifyMode)
        {
            // Only a null item is ignored here; every non-null item is handled.
            if (changedPageItem != null)
            {
                switch (pageItemNotifyMode)
                {
                    case InheritancePageItemNotifyMode.BeforeStoreExisting:
                        _beforePageItemInfos[changedPageItem.ID] = rawCollectPageItemInfos(changedPageItem);
                        break;
                    // Once an item is deleted, its snapshot is the only record of it, which is why
                    // deletion passes the snapshot on instead of reloading the item.
                    case InheritancePageItemNotifyMode.AfterDelete:
                    case InheritancePageItemNotifyMode.AfterStoreExisting:
                    case InheritancePageItemNotifyMode.AfterStoreNew:
                        BeforePageItemInfo beforePageItemInfo = _beforePageItemInfos.Get(changedPageItem.ID);
                        _beforePageItemInfos.Remove(changedPageItem.ID);

                        if (hasChangesAfter(beforePageItemInfo, pageItemNotifyMode, changedPageItem))
                        {
                            if (beforePageItemInfo == null)
                            {
                                // Without a Before call the item's current values are used as the
                                // old state; for a new item the old and new state are therefore
                                // the same values.
                                beforePageItemInfo = rawCollectPageItemInfos(changedPageItem);
                            }

                            _threadPoolManager.QueueWorkItem(state => doPropagatePageItemChanges(beforePageItemInfo, pageItemNotifyMode));
                        }
                        break;
                    default:
                        throw new ArgumentOutOfRangeException("pageItemNotifyMode");
                }
            }
        }

        /// <summary>
        /// Only AfterStoreExisting can report a change, and only with both objects present and a
        /// different inheritance root page ID: root 12 before and 15 after returns true, 12 and 12
        /// returns false.
        /// </summary>
        private static bool hasChangesAfter(BeforeProjectFolderInfo beforeProjectFolderInfo, InheritanceProjectFolderNotifyMode projectFolderNotifyMode, WebProjectFolder changedProjectFolder)
        {
            switch (projectFolderNotifyMode)
            {
                case InheritanceProjectFolderNotifyMode.AfterStoreExisting:
                    return beforeProjectFolderInfo != null &&
                           changedProjectFolder != null &&
                           beforeProjectFolderInfo.PageItemInheritanceRootPageID != changedProjectFolder.PageItemInheritanceRootPageID;

                default:
                    return false;
            }
        }

        /// <summary>
        /// An existing page propagates whenever it had a snapshot, that is whenever it was
        /// inheritance related before the store; a new page always propagates.
        /// </summary>
        private static bool hasChangesAfter(BeforePageInfo beforePageInfo, InheritancePageNotifyMode pageNotifyMode)
        {
            switch (pageNotifyMode)
            {
                case InheritancePageNotifyMode.AfterStoreExisting:
                    return beforePageInfo != null;

                case InheritancePageNotifyMode.AfterStoreNew:
                    return true;

                default:
                    return false;
            }
        }

        /// <summary>
        /// An item matters if it has inheritance values before or after: a new item needs them now,
        /// a deleted item needed them before, an existing item needs either; a missing snapshot
        /// counts as a change because the old state is unknown.
        /// </summary>
        private static bool hasChangesAfter(BeforePageItemInfo beforePageItemInfo, InheritancePageItemNotifyMode checkMode, WebPageItem changedPageItem)
        {
            switch (checkMode)
            {
                case InheritancePageItemNotifyMode.AfterStoreNew:
                    return changedPageItem.HasAnyInheritanceValues;

                case InheritancePageItemNotifyMode.AfterStoreExisting:
                    return beforePageItemInfo == null || beforePageItemInfo.HasAnyInheritanceValues || changedPageItem.HasAnyInheritanceValues;

                case InheritancePageItemNotifyMode.AfterDelete:
                    return beforePageItemInfo == null || beforePageItemInfo.HasAnyInheritanceValues;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Copies just the ID, the inheritance root page ID and the active flag, the values the
        /// folder comparison and the controller use.
        /// </summary>
        private static BeforeProjectFolderInfo rawCollectProjectFolderInfos(WebProjectFolder changedProjectFolder)
        {
            return new BeforeProjectFolderInfo
            {
                ProjectFolderID = changedProjectFolder.ID,
                PageItemInheritanceRootPageID = changedProjectFolder.PageItemInheritanceRootPageID,
                IsActive = changedProjectFolder.IsActive
            };
        }

        /// <summary>
        /// Records the page's place in the tree (parent and folder) and its active flag for
        /// comparison with the stored page; ClonedFromPageID is 0 when the page was not cloned.
        /// </summary>
        private static BeforePageInfo rawCollectPageInfos(WebPage changedPage, WebPage clonedFromPage)
        {
            return new BeforePageInfo
            {
                PageID = changedPage.ID,
                ParentPageID = changedPage.ParentPageID,
                ProjectFolderID = changedPage.ProjectFolderID,
                IsActive = changedPage.IsActive,
                ClonedFromPageID = clonedFromPage == null ? 0 : clonedFromPage.ID
            };
        }

        /// <summary>
        /// Captures both inheritance direction flags, the source and copy links and the active
        /// flag, which the controller receives as the old state.
        /// </summary>
        private static BeforePageItemInfo rawCollectPageItemInfos(WebPageItem changedPageItem)
        {
            return new BeforePageItemInfo
            {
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
        /// Runs on the thread pool; if the folder no longer exists by then nothing happens,
        /// otherwise a new controller is created for this one work item.
        /// </summary>
        private void doPropagateProjectFolderChanges(BeforeProjectFolderInfo beforeProjectFolderInfo)
        {
            WebProjectFolder projectFolderA = _webProject.PageManager.GetProjectFolderByID(beforeProjectFolderInfo.ProjectFolderID);
            if (projectFolderA != null)
            {
                var inheritancePageController = new InheritanceProjectFolderPropagationController(_threadPoolManager, _webProject);
                inheritancePageController.PropagateStore(beforeProjectFolderInfo, projectFolderA);
            }
        }

        /// <summary>
        /// Reloads the page by ID and skips the work if it is gone; the last argument tells the
        /// controller whether the page was new.
        /// </summary>
        private void doPropagatePageChanges(BeforePageInfo beforePageInfo, InheritancePageNotifyMode notifyMode)
        {
            WebPage pageA = _webProject.PageManager.GetPageByID(beforePageInfo.PageID);
            if (pageA != null)
            {
                var inheritancePageController = new InheritancePagePropagationController(_threadPoolManager, _webProject);
                inheritancePageController.PropagateStore(beforePageInfo, pageA, notifyMode == InheritancePageNotifyMode.AfterStoreNew);
            }
        }

        private void doPropagatePageItemChanges(BeforePageItemInfo beforePageItemInfo, InheritancePageItemNotifyMode notifyMode)
        {
            // Deletion needs only the snapshot, while a store reloads the item by ID and is
            // skipped when the item no longer exists.
            var inheritancePageItemController = new InheritancePageItemPropagationController(_threadPoolManager, _webProject);

            switch (notifyMode)
            {
                case InheritancePageItemNotifyMode.AfterDelete:
                    inheritancePageItemController.PropagateDeletion(beforePageItemInfo);
                    break;

                case InheritancePageItemNotifyMode.AfterStoreNew:
                case InheritancePageItemNotifyMode.AfterStoreExisting:
                    WebPageItem pageItemA = _webProject.PageItemManager.GetPageItemByID(beforePageItemInfo.PageItemID);
                    if (pageItemA != null)
                    {
                        inheritancePageItemController.PropagateStore(beforePageItemInfo, pageItemA, notifyMode == InheritancePageItemNotifyMode.AfterStoreNew);
                    }
                    break;

                default:
                    throw new ArgumentOutOfRangeException("notifyMode");
            }
        }
    }
}
