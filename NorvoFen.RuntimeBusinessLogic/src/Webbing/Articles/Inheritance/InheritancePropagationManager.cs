/*
 * Tracks store and delete notifications for project folders, pages and articles and starts
 * background inheritance propagation when a change matters. A Before call snapshots the entity's
 * inheritance-relevant values into a dictionary keyed by its ID; the matching After call takes the
 * snapshot out, lets a hasChangesAfter overload decide whether propagation is needed, and queues a
 * work item on ThreadPoolManager. That work item reloads the entity by ID and hands snapshot and
 * current entity to a folder, page or article propagation controller. Callers send Before and
 * After for the same ID in that order; without a snapshot, folders and existing pages are skipped,
 * while pages stored as new and articles fall back to a snapshot of their current state.
 */
using System;
using System.Collections.Generic;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.RuntimeBase.Collections;
using NorvoFen.RuntimeBase.Model;
using NorvoFen.RuntimeBase.ThreadPooling;
using NorvoFen.RuntimeBusinessLogic.Webbing.Articles.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Articles.Inheritance.Helper;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Articles.Inheritance
{
    public class InheritancePropagationManager
    {
        #region Fields

        private readonly WebProject _webProject;

        /// <summary>
        /// A snapshot lives from a Before call until the After call for the same ID removes it; a
        /// second Before for that ID replaces the first.
        /// </summary>
        private readonly Dictionary<int, BeforePageInfo> _beforePageInfos = new Dictionary<int, BeforePageInfo>();
        /// <summary>
        /// Article snapshots keyed by article ID, taken on every BeforeStoreExisting.
        /// </summary>
        private readonly Dictionary<int, BeforeArticleInfo> _beforePageItemInfos = new Dictionary<int, BeforeArticleInfo>();
        private readonly Dictionary<int, BeforeProjectFolderInfo> _beforeProjectFolderInfos = new Dictionary<int, BeforeProjectFolderInfo>();

        #endregion

        #region Constructors

        public InheritancePropagationManager(WebProject webProject)
        {
            _webProject = webProject;
        }

        #endregion

        #region Methods

        public void NotifyProjectFolderChanged(
            WebProjectFolder changedProjectFolder,
            InheritanceProjectFolderNotifyMode projectFolderNotifyMode)
        {
            // A null or empty folder is ignored in every mode, including a mode that would
            // otherwise reach the throwing default.
            if (!changedProjectFolder.IsNullOrEmpty())
            {
                switch (projectFolderNotifyMode)
                {
                    case InheritanceProjectFolderNotifyMode.BeforeStoreExisting:
                        // Records the inheritance root page ID before the store so the After call
                        // can compare it with the folder's new value.
                        _beforeProjectFolderInfos[changedProjectFolder.ID] = rawCollectProjectFolderInfos(changedProjectFolder);
                        break;

                    case InheritanceProjectFolderNotifyMode.AfterStoreExisting:
                        var beforeProjectFolderInfo = _beforeProjectFolderInfos.Get(changedProjectFolder.ID);
                        // The snapshot is removed before the decision, so it cannot carry over
                        // into a later After call for this ID even when nothing is propagated.
                        _beforeProjectFolderInfos.Remove(changedProjectFolder.ID);

                        if (hasChangesAfter(beforeProjectFolderInfo, projectFolderNotifyMode, changedProjectFolder))
                        {
                            if (beforeProjectFolderInfo == null)
                            {
                                beforeProjectFolderInfo = rawCollectProjectFolderInfos(changedProjectFolder);
                            }

                            // The lambda captures only the snapshot; the folder is reloaded by ID
                            // on the pool thread, and this method returns without waiting for
                            // propagation.
                            ThreadPoolManager.Instance.QueueWorkItem("Propagating article inheritance for project folder change.", state => doPropagateProjectFolderChanges(beforeProjectFolderInfo));
                        }
                        break;

                    default:
                        // Modes other than the two handled above throw.
                        throw new ArgumentOutOfRangeException(nameof(projectFolderNotifyMode));
                }
            }
        }

        public void NotifyPageChanged(
            WebPage changedPage,
            InheritancePageNotifyMode pageNotifyMode,
            WebPage clonedFromPage = null)
        {
            if (!changedPage.IsNullOrEmpty())
            {
                switch (pageNotifyMode)
                {
                    case InheritancePageNotifyMode.BeforeStoreExisting:
                        // Only pages that the database already shows as inheritance related get a
                        // snapshot; the query reads the rows at this point, ahead of the store
                        // this mode announces.
                        var pageDataAccess = new NorvoFen.RuntimeBusinessLogic.Webbing.Articles.Inheritance.DataAccess.PageDataAccessHelper(_webProject);
                        if (pageDataAccess.IsInheritanceRelated(changedPage))
                        {
                            _beforePageInfos[changedPage.ID] = rawCollectPageInfos(changedPage, clonedFromPage);
                        }
                        break;

                    case InheritancePageNotifyMode.AfterStoreExisting:
                    // New and existing stores share this path; hasChangesAfter lets an existing
                    // page propagate only when it was snapshotted, and a new page always.
                    case InheritancePageNotifyMode.AfterStoreNew:
                        var beforePageInfo = _beforePageInfos.Get(changedPage.ID);
                        _beforePageInfos.Remove(changedPage.ID);

                        if (hasChangesAfter(beforePageInfo, pageNotifyMode))
                        {
                            if (beforePageInfo == null)
                            {
                                // Reached only for pages stored as new without a snapshot; the
                                // snapshot then holds the current values and clonedFromPage's ID.
                                beforePageInfo = rawCollectPageInfos(changedPage, clonedFromPage);
                            }

                            ThreadPoolManager.Instance.QueueWorkItem("Propagating article inheritance for page change.", state => doPropagatePageChanges(beforePageInfo, pageNotifyMode));
                        }

                        break;

                    default:
                        throw new ArgumentOutOfRangeException(nameof(pageNotifyMode));
                }
            }
        }

        public void NotifyArticleChanged(
            WebArticle changedPageItem,
            InheritanceArticleNotifyMode pageItemNotifyMode)
        {
            // Only null is filtered here, unlike the folder and page methods, which also skip
            // empty objects.
            if (changedPageItem != null)
            {
                switch (pageItemNotifyMode)
                {
                    case InheritanceArticleNotifyMode.BeforeStoreExisting:
                        // Articles are snapshotted unconditionally, unlike pages, because the
                        // After check compares old and new inheritance values.
                        _beforePageItemInfos[changedPageItem.ID] = rawCollectPageItemInfos(changedPageItem);
                        break;

                    case InheritanceArticleNotifyMode.AfterStoreNew:
                    case InheritanceArticleNotifyMode.AfterStoreExisting:
                    // Deletion shares this path; the snapshot taken before the store, if any,
                    // supplies the values the deleted article had.
                    case InheritanceArticleNotifyMode.AfterDelete:
                        var beforePageItemInfo = _beforePageItemInfos.Get(changedPageItem.ID);
                        _beforePageItemInfos.Remove(changedPageItem.ID);

                        if (hasChangesAfter(beforePageItemInfo, pageItemNotifyMode, changedPageItem))
                        {
                            if (beforePageItemInfo == null)
                            {
                                // With no earlier Before, the snapshot is taken from the article
                                // as it is now, so before and after values match.
                                beforePageItemInfo = rawCollectPageItemInfos(changedPageItem);
                            }

                            ThreadPoolManager.Instance.QueueWorkItem("Propagating article inheritance for project article change.", state => doPropagatePageItemChanges(beforePageItemInfo, pageItemNotifyMode));
                        }
                        break;

                    default:
                        throw new ArgumentOutOfRangeException(nameof(pageItemNotifyMode));
                }
            }
        }

        /// <summary>
        /// Only a change of the inheritance root page ID on an existing store counts; IsActive
        /// alone does not. Example: root page 12 before and 15 after gives true; 12 and 12 gives
        /// false, as does a missing snapshot.
        /// </summary>
        private static bool hasChangesAfter(BeforeProjectFolderInfo beforeProjectFolderInfo, InheritanceProjectFolderNotifyMode projectFolderNotifyMode, WebProjectFolder changedProjectFolder)
        {
            return projectFolderNotifyMode == InheritanceProjectFolderNotifyMode.AfterStoreExisting &&
                   beforeProjectFolderInfo != null &&
                   changedProjectFolder != null &&
                   beforeProjectFolderInfo.ArticleInheritanceRootPageID != changedProjectFolder.PageItemInheritanceRootPageID;
        }

        /// <summary>
        /// A page with no snapshot was not inheritance related before the store and is skipped; a
        /// new page always counts because there is nothing earlier to compare.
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
        /// Both sides are checked on an existing store, so an article that had inheritance values
        /// before and none after still propagates. A missing snapshot counts as a change so nothing
        /// is missed; a deletion matters only when the deleted article carried inheritance values.
        /// </summary>
        private static bool hasChangesAfter(BeforeArticleInfo beforeArticleInfo, InheritanceArticleNotifyMode checkMode, WebArticle changedPageItem)
        {
            switch (checkMode)
            {
                case InheritanceArticleNotifyMode.AfterStoreNew:
                    return changedPageItem.HasAnyInheritanceValues;

                case InheritanceArticleNotifyMode.AfterStoreExisting:
                    return (beforeArticleInfo == null || beforeArticleInfo.HasAnyInheritanceValues || changedPageItem.HasAnyInheritanceValues);

                case InheritanceArticleNotifyMode.AfterDelete:
                    return (beforeArticleInfo == null || beforeArticleInfo.HasAnyInheritanceValues);

                default:
                    return false;
            }
        }

        #endregion

        #region Methods :: Raw

        /// <summary>
        /// The raw methods copy the values propagation compares, as of the call, into a new
        /// snapshot object.
        /// </summary>
        private static BeforeProjectFolderInfo rawCollectProjectFolderInfos(WebProjectFolder changedProjectFolder)
        {
            return new BeforeProjectFolderInfo
            {
                ProjectFolderID = changedProjectFolder.ID,
                ArticleInheritanceRootPageID = changedProjectFolder.PageItemInheritanceRootPageID,
                IsActive = changedProjectFolder.IsActive
            };
        }

        /// <summary>
        /// ClonedFromPageID is 0 when no source page is given.
        /// </summary>
        private static BeforePageInfo rawCollectPageInfos(WebPage changedPage, WebPage clonedFromPage)
        {
            return new BeforePageInfo
            {
                PageID = changedPage.ID,
                ParentPageID = changedPage.ParentPageID,
                ProjectFolderID = changedPage.ProjectFolderID,
                IsActive = changedPage.IsActive,
                ClonedFromPageID = (clonedFromPage?.ID ?? 0)
            };
        }

        private static BeforeArticleInfo rawCollectPageItemInfos(WebArticle changedPageItem)
        {
            return new BeforeArticleInfo
            {
                PageID = changedPageItem.PageID,
                ArticleID = changedPageItem.ID,
                UseInheritanceFromParent = changedPageItem.UseInheritanceFromParent,
                UseInheritanceToChildren = changedPageItem.UseInheritanceToChildren,
                InheritedFromArticleID = changedPageItem.InheritedFromArticleID,
                WasCopiedFromArticleID = changedPageItem.WasCopiedFromArticleID
            };
        }

        #endregion

        #region Methods :: Do

        private void doPropagateProjectFolderChanges(BeforeProjectFolderInfo beforeProjectFolderInfo)
        {
            // Runs on a pool thread; a folder that no longer loads by ID is skipped without
            // notice.
            var changedProjectFolder = _webProject.PageManager.GetProjectFolderByID(beforeProjectFolderInfo.ProjectFolderID);

            if (changedProjectFolder != null)
            {
                var projectFolderPropagationController = new InheritanceProjectFolderPropagationController(_webProject);
                projectFolderPropagationController.PropagateStore(beforeProjectFolderInfo, changedProjectFolder);
            }
        }

        private void doPropagatePageChanges(BeforePageInfo beforePageInfo, InheritancePageNotifyMode notifyMode)
        {
            var changedPage = _webProject.PageManager.GetPageByID(beforePageInfo.PageID);

            if (changedPage != null)
            {
                var pagePropagationController = new InheritancePagePropagationController(_webProject);
                // The last argument is true only for AfterStoreNew.
                pagePropagationController.PropagateStore(beforePageInfo, changedPage, notifyMode == InheritancePageNotifyMode.AfterStoreNew);
            }
        }

        private void doPropagatePageItemChanges(BeforeArticleInfo beforeArticleInfo, InheritanceArticleNotifyMode notifyMode)
        {
            var articlePropagationController = new InheritanceArticlePropagationController(_webProject);

            switch (notifyMode)
            {
                case InheritanceArticleNotifyMode.AfterDelete:
                    // Deletion works from the snapshot alone; the article is not reloaded for it.
                    articlePropagationController.PropagateDeletion(beforeArticleInfo);
                    break;

                case InheritanceArticleNotifyMode.AfterStoreNew:
                case InheritanceArticleNotifyMode.AfterStoreExisting:
                    // Stored articles are reloaded by ID; if that gives null, nothing is
                    // propagated.
                    var changedPageItem = _webProject.ArticleManager.GetArticleByID(beforeArticleInfo.ArticleID);

                    if (changedPageItem != null)
                    {
                        articlePropagationController.PropagateStore(beforeArticleInfo, changedPageItem, notifyMode == InheritanceArticleNotifyMode.AfterStoreNew);
                    }

                    break;

                default:
                    throw new ArgumentOutOfRangeException(nameof(notifyMode));
            }
        }

        #endregion
    }
}
