/*
 * Tracks changes to project folders, pages and articles that matter for article inheritance, and
 * pushes the resulting updates down the page tree in the background. Callers report each store in
 * two steps. A Before notification snapshots the stored-state fields into a per-ID dictionary, and
 * the matching After notification removes that snapshot and compares it with the new state. When
 * work is needed, it queues a thread-pool item that reloads the object by ID and hands it to a
 * propagation controller. A separate controller walks every folder, page and article to recompute
 * all inheritance at once, checking for cancellation at each level.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ralvenor.VoyagerLibrary.Common.IO;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBase.Collections;
using NorvoFen.RuntimeBase.Model;
using NorvoFen.RuntimeBase.ThreadPooling;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Inheritance.DataAccess;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Inheritance.Helper;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Inheritance
{

    /// <summary>
    /// Reacts to a stored project folder by comparing its snapshot with the current folder. Work is
    /// dispatched only when ArticleInheritanceRootPageID differs between the two.
    /// </summary>
    internal sealed class InheritanceProjectFolderPropagationController
    {
        #region Fields

        /// <summary>
        /// Held for use by the propagation steps; it is not read in the code shown here.
        /// </summary>
        private readonly WebProject _webProject;

        #endregion


        #region Constructors

        public InheritanceProjectFolderPropagationController(WebProject webProject)
        {
            _webProject = webProject;
        }

        #endregion


        #region Commands

        /// <summary>
        /// A null snapshot means there is nothing to compare, so the call returns without doing
        /// anything.
        /// </summary>
        public void PropagateStore(BeforeProjectFolderInfo beforeProjectFolderInfo, WebProjectFolder projectFolder)
        {
            if (beforeProjectFolderInfo != null)
            {
                // Fall 1: ProjectFolder ArticleInheritanceRootPageID wurde geändert.
                if (beforeProjectFolderInfo.ArticleInheritanceRootPageID != projectFolder.ArticleInheritanceRootPageID)
                {
                    propagateStoreCase1(projectFolder);
                }
            }
        }

        #endregion

        private void propagateStoreCase1(WebProjectFolder projectFolder)
        {
        }
    }

    /// <summary>
    /// Recomputes inheritance for the whole project with a depth-first walk: folders, then each
    /// page before its descendants, then the articles on each page.
    /// </summary>
    public sealed class RecalculateAllInheritanceArticleController
    {
        #region Fields

        /// <summary>
        /// CheckThrowCancel is called at every level of the walk, so a cancel stops between pages
        /// or articles. Work already done, such as copies and deletions, is not undone.
        /// </summary>
        private readonly Cancelable _cancelable;

        private readonly WebProject _webProject;

        #endregion


        #region Constructors

        public RecalculateAllInheritanceArticleController(Cancelable cancelable, WebProject webProject)
        {
            _cancelable = cancelable;
            _webProject = webProject;
        }

        #endregion


        /// <summary>
        /// Entry point for the full recalculation; it runs synchronously on the caller's thread.
        /// </summary>
        public void RealculateAll()
        {
            _cancelable.CheckThrowCancel();

            // The All modes include inactive and hidden folders as well, so their ghost articles
            // are also checked and cleaned up.
            var allProjectFolders = _webProject.PageManager.GetAllProjectFolders(PageActiveMode.All, PageVisibleMode.All);
            foreach (var projectFolder in allProjectFolders)
            {
                processProjectFolder(projectFolder);
            }
        }

        private void processProjectFolder(WebProjectFolder projectFolder)
        {
            _cancelable.CheckThrowCancel();

            foreach (var page in projectFolder.ChildPages)
            {
                processPage(page);
            }
        }

        /// <summary>
        /// Pre-order recursion: a page's own articles are handled before its child pages, and the
        /// recursion is as deep as the page tree.
        /// </summary>
        private void processPage(WebPage page)
        {
            _cancelable.CheckThrowCancel();

            coreProcessPage(page);

            foreach (var childPage in page.ChildPages)
            {
                processPage(childPage);
            }
        }

        /// <summary>
        /// Sorts each inheritance-related article on the page into a kind. Roots and unghosted
        /// ghosts are tested first, so an article that matches both checks takes the root branch.
        /// Articles that match neither are skipped.
        /// </summary>
        private void coreProcessPage(WebPage page)
        {
            // A new data-access helper is created for each page, so the query sees the data as it
            // is when the page is visited.
            var inheritanceRelatedArticles = new ArticleDataAccessHelper(_webProject).GetInheritanceRelatedArticlesOnPage(page.ID);
            foreach (var pageItem in inheritanceRelatedArticles)
            {
                _cancelable.CheckThrowCancel();

                if (pageItem.IsEntailRootArticle || pageItem.IsUnghostedGhostArticle)
                {
                    coreProcessRootPageItem(page, pageItem);
                }
                else if (pageItem.IsRealGhostArticle)
                {
                    coreProcessGhostPageItem(pageItem);
                }
            }
        }

        /// <summary>
        /// Walks from the given page down through all its descendants, carrying the same root item
        /// and looking on each page for an article linked to the item's origin. The origin is the
        /// item's own ID for a true root, or its InheritedFromArticleID for an unghosted ghost. The
        /// ID comparison keeps the item itself from being treated as its own ghost on the starting
        /// page. A real ghost found there is passed with the item to the content copier, and the
        /// descent then continues beneath it. Pages where no linked article is found are descended
        /// as well.
        /// </summary>
        private void coreProcessRootPageItem(WebPage page, WebArticle pageItem)
        {
            _cancelable.CheckThrowCancel();

            // Herkunft ermitteln.
            var originID = pageItem.IsEntailRootArticle ? pageItem.ID : pageItem.InheritedFromArticleID;

            // Ist im Vererbungsbaum unterhalb des originPageItem, was also RootItem oder GhostItem ist, auch
            // ein aktives GhostPageItem vorhanden?
            var ghost = new ArticleDataAccessHelper(_webProject).GetArticleByInheritedFromIDOnPage(originID, page.ID);
            // Example: root A on page P has a real ghost G on child page C, and C's child D holds
            // an unghosted ghost U. G gets A's content copied, while the branch stops at D. U is
            // handled on its own as a root when processPage reaches D.
            if (ghost != null && ghost.ID != pageItem.ID)
            {
                if (ghost.IsRealGhostArticle)
                {
                    ArticleInheritanceContentCopier.CopyContent(ghost, pageItem);
                }
                else if (ghost.IsUnghostedGhostArticle)
                {
                    // Stops the descent in this branch only. Pages below an unghosted ghost are
                    // handled when that ghost is processed as a root itself.
                    return;
                }
            }

            foreach (var childPage in page.ChildPages)
            {
                coreProcessRootPageItem(childPage, pageItem);
            }
        }

        /// <summary>
        /// Only the ghost's direct source article is looked up. A ghost survives only while that
        /// source exists and is still an inheritance root.
        /// </summary>
        private void coreProcessGhostPageItem(WebArticle pageItem)
        {
            _cancelable.CheckThrowCancel();

            if (pageItem != null && pageItem.IsRealGhostArticle)
            {
                var inheritedFromArticle = _webProject.ArticleManager.GetArticleByID(pageItem.InheritedFromArticleID);

                // Wenn der Ursprungsartikel fehlt oder kein Root-Artikel mehr ist, gibt es keine Vererbung mehr und der GhostArtikel kann
                // gelöscht werden.
                if (inheritedFromArticle == null || !inheritedFromArticle.IsEntailRootArticle)
                {
                    pageItem.Delete();
                }
            }
        }
    }

    /// <summary>
    /// Coordinates the Before/After notification pairs and queues the background propagation work.
    /// One instance is bound to one project.
    /// </summary>
    public class InheritancePropagationManager
    {
        #region Fields

        private readonly WebProject _webProject;

        /// <summary>
        /// Snapshots are keyed by object ID. A second Before call for the same ID overwrites the
        /// first, and the matching After call removes the entry whether or not work is queued.
        /// </summary>
        private readonly Dictionary<int, BeforePageInfo> _beforePageInfos = new Dictionary<int, BeforePageInfo>();
        private readonly Dictionary<int, BeforeArticleInfo> _beforeArticleInfos = new Dictionary<int, BeforeArticleInfo>();
        private readonly Dictionary<int, BeforeProjectFolderInfo> _beforeProjectFolderInfos = new Dictionary<int, BeforeProjectFolderInfo>();

        #endregion


        #region Constructors

        public InheritancePropagationManager(WebProject webProject)
        {
            _webProject = webProject;
        }

        #endregion


        #region Commands

        /// <summary>
        /// A null or empty folder is ignored. Only the two store-existing modes are valid, and any
        /// other mode throws.
        /// </summary>
        public void NotifyProjectFolderChanged(WebProjectFolder changedProjectFolder, InheritanceProjectFolderNotifyMode projectFolderNotifyMode)
        {
            if (!changedProjectFolder.IsNullOrEmpty())
            {
                switch (projectFolderNotifyMode)
                {
                    case InheritanceProjectFolderNotifyMode.BeforeStoreExisting:
                        _beforeProjectFolderInfos[changedProjectFolder.ID] = rawCollectProjectFolderInfos(changedProjectFolder);
                        break;

                    case InheritanceProjectFolderNotifyMode.AfterStoreExisting:
                        {
                            var raw = _beforeProjectFolderInfos.Get(changedProjectFolder.ID);
                            _beforeProjectFolderInfos.Remove(changedProjectFolder.ID);

                            // Queues work only when a snapshot exists and the root page ID
                            // changed. The snapshot captured by the queued closure is the state
                            // from before the store.
                            if (hasChangesAfter(raw, projectFolderNotifyMode, changedProjectFolder))
                            {
                                if (raw == null)
                                {
                                    raw = rawCollectProjectFolderInfos(changedProjectFolder);
                                }

                                // Queue rexursive Verarbeitungsthread für alle Knoten, die unterhalb changedProjectFolder liegen.
                                ThreadPoolManager.Instance.QueueWorkItem("Propagating article inheritance for project folder change.", state => doPropagateProjectFolderChanges(raw));
                            }
                        }
                        break;

                    default:
                        throw new ArgumentOutOfRangeException("projectFolderNotifyMode");
                }
            }
        }

        /// <summary>
        /// Passing force queues work even when the predicate says nothing changed. clonedFromPage
        /// is only recorded in the snapshot, as its ID, or 0 when absent.
        /// </summary>
        public void NotifyPageChanged(WebPage changedPage, InheritancePageNotifyMode pageNotifyMode, WebPage clonedFromPage = null, bool force = false)
        {
            if (!changedPage.IsNullOrEmpty())
            {
                switch (pageNotifyMode)
                {
                    case InheritancePageNotifyMode.BeforeStoreNew:
                        // Wir müssen vor das Store() bis Published nichts tun, da states nur in DB-Updates geändert werden.
                        break;

                    case InheritancePageNotifyMode.BeforeStoreExisting:
                        _beforePageInfos[changedPage.ID] = rawCollectPageInfos(changedPage, clonedFromPage);
                        break;

                    // No snapshot is taken for BeforeStoreNew, so raw is usually missing here.
                    // Because the predicate always returns true for new pages, work is always
                    // queued, and the snapshot is built from the page as just stored.
                    case InheritancePageNotifyMode.AfterStoreNew:
                        {
                            var raw = _beforePageInfos.Get(changedPage.ID);
                            _beforePageInfos.Remove(changedPage.ID);

                            if (force || hasChangesAfter(raw, pageNotifyMode))
                            {
                                if (raw == null)
                                {
                                    raw = rawCollectPageInfos(changedPage, clonedFromPage);
                                }

                                // Queue Verarbeitungsthread.
                                ThreadPoolManager.Instance.QueueWorkItem("Propagating article inheritance for page change.", state => doPropagatePageChanges(raw, pageNotifyMode));
                            }
                        }
                        break;

                    // Without force, a stored existing page is propagated only when its Before
                    // snapshot was recorded. With force and no snapshot, the current page state
                    // serves as the snapshot.
                    case InheritancePageNotifyMode.AfterStoreExisting:
                        {
                            var raw = _beforePageInfos.Get(changedPage.ID);
                            _beforePageInfos.Remove(changedPage.ID);

                            if (force || hasChangesAfter(raw, pageNotifyMode))
                            {
                                if (raw == null)
                                {
                                    raw = rawCollectPageInfos(changedPage, clonedFromPage);
                                }

                                // Queue Verarbeitungsthread.
                                ThreadPoolManager.Instance.QueueWorkItem("Propagating article inheritance for page change.", state => doPropagatePageChanges(raw, pageNotifyMode));
                            }
                        }
                        break;

                    default:
                        throw new ArgumentOutOfRangeException("pageNotifyMode");
                }
            }
        }

        /// <summary>
        /// Only a null article is ignored. The three After modes share one block, and the Before
        /// snapshot is consumed by whichever of them arrives.
        /// </summary>
        public void NotifyArticleChanged(WebArticle changedArticle, InheritanceArticleNotifyMode articleNotifyMode)
        {
            if (changedArticle != null)
            {
                switch (articleNotifyMode)
                {
                    case InheritanceArticleNotifyMode.BeforeStoreExisting:
                        _beforeArticleInfos[changedArticle.ID] = rawCollectArticleInfos(changedArticle);
                        break;

                    case InheritanceArticleNotifyMode.AfterStoreNew:
                    case InheritanceArticleNotifyMode.AfterStoreExisting:
                    case InheritanceArticleNotifyMode.AfterDelete:

                        var raw = _beforeArticleInfos.Get(changedArticle.ID);
                        _beforeArticleInfos.Remove(changedArticle.ID);

                        // For a delete with no snapshot, the snapshot is taken from the in-memory
                        // article object that was passed in. The background step can no longer
                        // reload it from the store.
                        if (hasChangesAfter(raw, articleNotifyMode, changedArticle))
                        {
                            if (raw == null)
                            {
                                raw = rawCollectArticleInfos(changedArticle);
                            }

                            // Queue Verarbeitungsthread.
                            ThreadPoolManager.Instance.QueueWorkItem("Propagating article inheritance for project article change.", state => doPropagateArticleChanges(raw, articleNotifyMode));
                        }

                        break;

                    default:
                        throw new ArgumentOutOfRangeException("articleNotifyMode");
                }
            }
        }

        #endregion


        #region Predications

        /// <summary>
        /// True only for AfterStoreExisting with both snapshot and folder present and a changed
        /// ArticleInheritanceRootPageID.
        /// </summary>
        private static bool hasChangesAfter(BeforeProjectFolderInfo beforeProjectFolderInfo, InheritanceProjectFolderNotifyMode projectFolderNotifyMode, WebProjectFolder changedProjectFolder)
        {
            return projectFolderNotifyMode == InheritanceProjectFolderNotifyMode.AfterStoreExisting
                && beforeProjectFolderInfo != null
                && changedProjectFolder != null
                && beforeProjectFolderInfo.ArticleInheritanceRootPageID != changedProjectFolder.ArticleInheritanceRootPageID;
        }

        /// <summary>
        /// New pages always count as changed. Existing pages count as changed only when a Before
        /// snapshot was recorded. Every other mode returns false.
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
        /// Example: an existing article whose snapshot and current state both lack inheritance
        /// values returns false, so nothing is queued. A missing snapshot for a store or delete
        /// returns true, because the earlier state cannot be ruled out. Modes not listed fall
        /// through to false.
        /// </summary>
        private static bool hasChangesAfter(BeforeArticleInfo beforeArticleInfo, InheritanceArticleNotifyMode checkMode, WebArticle changedArticle)
        {
            switch (checkMode)
            {
                case InheritanceArticleNotifyMode.AfterStoreNew:
                    return changedArticle.HasAnyInheritanceValues;

                case InheritanceArticleNotifyMode.AfterStoreExisting:
                    return beforeArticleInfo == null
                           || beforeArticleInfo.HasAnyInheritanceValues
                           || changedArticle.HasAnyInheritanceValues;

                case InheritanceArticleNotifyMode.AfterDelete:
                    return beforeArticleInfo == null || beforeArticleInfo.HasAnyInheritanceValues;
            }

            return false;
        }

        /// <summary>
        /// Copies the folder fields that the propagation step reads into a snapshot that is
        /// detached from later edits.
        /// </summary>
        private static BeforeProjectFolderInfo rawCollectProjectFolderInfos(WebProjectFolder changedProjectFolder)
        {
            return new BeforeProjectFolderInfo
            {
                ProjectFolderID = changedProjectFolder.ID,
                ArticleInheritanceRootPageID = changedProjectFolder.ArticleInheritanceRootPageID,
                IsActive = changedProjectFolder.IsActive
            };
        }

        /// <summary>
        /// ClonedFromPageID is 0 when the page was not cloned.
        /// </summary>
        private static BeforePageInfo rawCollectPageInfos(WebPage changedPage, WebPage clonedFromPage)
        {
            return new BeforePageInfo
            {
                PageID = changedPage.ID,
                ParentPageID = changedPage.ParentPageID,
                ProjectFolderID = changedPage.ProjectFolderID,
                IsActive = changedPage.IsActive,
                ClonedFromPageID = (clonedFromPage != null ? clonedFromPage.ID : 0)
            };
        }

        /// <summary>
        /// Records both inheritance flags and both source links, so the propagation can compare
        /// them with the stored article or work after a deletion.
        /// </summary>
        private static BeforeArticleInfo rawCollectArticleInfos(WebArticle changedArticle)
        {
            return new BeforeArticleInfo
            {
                PageID = changedArticle.PageID,
                ArticleID = changedArticle.ID,
                UseInheritanceFromParent = changedArticle.UseInheritanceFromParent,
                UseInheritanceToChildren = changedArticle.UseInheritanceToChildren,
                InheritedFromArticleID = changedArticle.InheritedFromArticleID,
                WasCopiedFromArticleID = changedArticle.WasCopiedFromArticleID
            };
        }

        #endregion

        /// <summary>
        /// Runs on a thread-pool thread and reloads the folder by ID, so it sees the state at run
        /// time. A folder deleted in the meantime is skipped.
        /// </summary>
        private void doPropagateProjectFolderChanges(BeforeProjectFolderInfo beforeProjectFolderInfo)
        {
            var projectFolder = _webProject.PageManager.GetProjectFolderByID(beforeProjectFolderInfo.ProjectFolderID);
            if (projectFolder != null)
            {
                var projectFolderFlattenController = new InheritanceProjectFolderPropagationController(_webProject);
                projectFolderFlattenController.PropagateStore(beforeProjectFolderInfo, projectFolder);
            }
        }

        /// <summary>
        /// Reloads the page and tells the controller whether it was newly created, derived from the
        /// notify mode. A page that no longer exists is skipped.
        /// </summary>
        private void doPropagatePageChanges(BeforePageInfo beforePageInfo, InheritancePageNotifyMode notifyMode)
        {
            var page = _webProject.PageManager.GetPageByID(beforePageInfo.PageID);
            if (page != null)
            {
                var pageFlattenController = new InheritancePagePropagationController(_webProject);
                pageFlattenController.PropagateStore(beforePageInfo, page, notifyMode == InheritancePageNotifyMode.AfterStoreNew);
            }
        }

        /// <summary>
        /// Store modes reload the article and skip it if it has gone. Deletion works from the
        /// snapshot alone, since the article no longer exists to be loaded. An unexpected mode
        /// throws inside the queued work item, not in the notifying caller.
        /// </summary>
        private void doPropagateArticleChanges(BeforeArticleInfo beforeArticleInfo, InheritanceArticleNotifyMode notifyMode)
        {
            var articleFlattenController = new InheritanceArticlePropagationController(_webProject);
            switch (notifyMode)
            {
                case InheritanceArticleNotifyMode.AfterStoreExisting:
                case InheritanceArticleNotifyMode.AfterStoreNew:
                    var changedArticle = _webProject.ArticleManager.GetArticleByID(beforeArticleInfo.ArticleID);
                    if (changedArticle != null)
                    {
                        articleFlattenController.PropagateStore(beforeArticleInfo, changedArticle, notifyMode == InheritanceArticleNotifyMode.AfterStoreNew);
                    }
                    break;

                case InheritanceArticleNotifyMode.AfterDelete:
                    articleFlattenController.PropagateDeletion(beforeArticleInfo);
                    break;

                default:
                    throw new ArgumentOutOfRangeException("notifyMode");
            }
        }
    }
}
