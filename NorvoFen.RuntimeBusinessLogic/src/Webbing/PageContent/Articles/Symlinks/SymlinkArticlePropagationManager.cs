/*
 * Tracks articles across their before and after store or delete notifications and forwards changes
 * to articles linked by symlink. Before-events snapshot the article's ID, roles and store context
 * into a per-instance dictionary keyed by article ID. After-events read that snapshot to pick the
 * work: propagating an existing symlink or target store on the thread pool, cloning a new article
 * into symlinked columns directly, or deleting the symlinks of a deleted target. After a full
 * store or delete the article's page is also marked dirty, while an order-position-only change
 * after store runs the symlink up-to-date check directly.
 */
using System;
using System.Collections.Generic;
using NorvoFen.RuntimeBase.Collections;
using NorvoFen.RuntimeBase.ThreadPooling;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.Dependencies;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Symlinks.Helper;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Symlinks;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Symlinks.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Symlinks.Core;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Symlinks
{
    /// <summary>
    ///   Teilt die Aktualisierung aller abhängigen Artikel (die über Symlink auf
    ///   den aktuellen Artikel zeigen) mit.
    /// </summary>
    public sealed class SymlinkArticlePropagationManager
    {
        #region fields

        /// <summary>
        ///   Das aktuelle Projekt.
        /// </summary>
        private readonly Projects.WebProject _project;

        /// <summary>
        /// Snapshots by article ID. A BeforeStore or BeforeDelete overwrites any earlier entry,
        /// AfterStore only reads it, and only AfterDelete removes it.
        /// </summary>
        private readonly Dictionary<int, BeforeArticleInfo> _beforeArticleInfos;

        #endregion

        #region constructor(project)

        /// <summary>
        /// Snapshots live only in this instance, so the before and after notifications for one
        /// article have to reach the same manager.
        /// </summary>
        public SymlinkArticlePropagationManager(Projects.WebProject project)
        {
            _project = project;

            _beforeArticleInfos = new Dictionary<int, BeforeArticleInfo>();
        }

        #endregion

        #region methods

        /// <summary>
        /// Records the article's roles before the change, together with the store context of that
        /// moment, which AfterStore later hands to the propagation.
        /// </summary>
        private static BeforeArticleInfo rawCollectArticleInfos(
            StoreInformation storeInformation, WebArticle changedArticle)
        {
            var raw = new BeforeArticleInfo
                {
                    StoreInformation = storeInformation,
                    ArticleID = changedArticle.ID,
                    IsTarget = changedArticle.IsTarget,
                    TargetArticleID = changedArticle.TargetArticleID
                };
            return raw;
        }

        /// <summary>
        ///   Teilt mit, dass Artikel in beliebiger Form aktualisiert wurde.
        /// </summary>
        /// <param name="storeInformation">Aktuelle Store-Info.</param>
        /// <param name="changedArticle">Der aktuelle Artikel.</param>
        /// <param name="articleNotifyMode">Die aktuelle Notify-Aktion auf dem Artikel.</param>
        /// <param name="whatChanged">Was wurde am Artikel verändert.</param>
        /// <remarks>
        ///   Im Sinne der Performance-Vorgaben sollte diese Methode im Kontext
        ///   der initialen Store/Delete-Aktion synchron ablaufen, und nicht asynchron.
        /// </remarks>
        public void NotifyArticleChanged(StoreInformation storeInformation,
                                         WebArticle changedArticle,
                                         ArticleSymlinkNotifyMode articleNotifyMode,
                                         SymlinkWhatChanged whatChanged)
        {
            // With a null storeInformation the lifted comparison yields null, not false, so
            // checking continues; only an explicit false switches it off.
            if (storeInformation?.SymlinkRelated.EnableSymlinkDependencyChecking == false)
            {
                return; /* abgeschaltet */
            }
            // Other articles are only touched for entry-point stores. A null or non-entry-point
            // store skips the switch but still reaches the page-dirty step below.
            if ((whatChanged == SymlinkWhatChanged.Full)
                && (changedArticle != null))
            {
                // Store ist das Ziel oder der Artikel als ganzes wurde verändert.
                if ((storeInformation != null) && storeInformation.IsEntryPoint)
                {
                    switch (articleNotifyMode)
                    {
                        case ArticleSymlinkNotifyMode.BeforeStore:
                        case ArticleSymlinkNotifyMode.BeforeDelete:
                            // Taken at the before event so the after event decides by the roles
                            // the article had before the change.
                            _beforeArticleInfos[changedArticle.ID]
                                = rawCollectArticleInfos(storeInformation, changedArticle);
                            break;
                        case ArticleSymlinkNotifyMode.AfterStore:
                            // Null is the fallback when no before snapshot exists, which the
                            // branch below, together with IsImplicitTarget, treats as a newly
                            // created article.
                            var raw = _beforeArticleInfos.Get(changedArticle.ID, null);
                            if ((raw != null) && (raw.IsSymlink || raw.IsTarget))
                            {
                                // Stores flagged as unmodified are not propagated to the other
                                // articles.
                                if (!storeInformation.SymlinkRelated.IsUnmodifiedStore)
                                {
                                    // The work item captures raw and uses the store context
                                    // recorded before the change, not the current one.
                                    ThreadPoolManager.Instance.QueueWorkItem(
                                        "Propagating article symlink store for project article symlink target store.",
                                        parameters
                                        =>
                                        new SymlinkArticlePropagationController(_project)
                                            .PropagateStoreExisting(raw.StoreInformation, raw));
                                }
                            }
                            else if ((raw == null)
                                     && changedArticle.IsImplicitTarget())
                            {
                                // Neu angelegt.
                                if (storeInformation.SymlinkRelated.ExplicitelyWantTriggerSymlinkDependencyChecking
                                    /* nur, wenn explizit angefordert wurde */)
                                {
                                    // Unlike the other propagations this runs directly in the
                                    // caller, and only when the store explicitly requests symlink
                                    // checking.
                                    new SymlinkArticlePropagationController(_project)
                                        .PropagateStoreNew(storeInformation, changedArticle);
                                }
                            }
                            break;
                        case ArticleSymlinkNotifyMode.AfterDelete:
                            raw = _beforeArticleInfos.Get(changedArticle.ID, null);
                            // Removed before deciding, so the entry is dropped even when nothing
                            // is propagated.
                            _beforeArticleInfos.Remove(changedArticle.ID);
                            // Only a deleted target affects others. Its pointing symlink articles
                            // are then deleted in the queued work, which uses the current store
                            // context.
                            if ((raw != null) && raw.IsTarget)
                            {
                                ThreadPoolManager.Instance.QueueWorkItem(
                                    "Propagating article symlink delete for project article symlink target delete.",
                                    parameters
                                    =>
                                    new SymlinkArticlePropagationController(_project)
                                        .PropagateDeletion(storeInformation, raw));
                            }
                            break;
                        default:
                            throw new ArgumentOutOfRangeException(
                                nameof(articleNotifyMode), articleNotifyMode, null);
                    }
                }
                // Runs for every full change with a non-null article, regardless of entry point;
                // with a null storeInformation it is still called with null.
                if (articleNotifyMode == ArticleSymlinkNotifyMode.AfterStore
                    || articleNotifyMode == ArticleSymlinkNotifyMode.AfterDelete)
                {
                    changedArticle.WebProject.DependencyManager.SetPageDirty(changedArticle.Page, storeInformation,
                                                                    $"Artikel wurde geändert, Notify-Modus „{articleNotifyMode}“.",
                                                                    WebDependencyManager.MenuCacheRelevance.DoesNotAffectMenuCache);
                }
            }
            else if ((whatChanged == SymlinkWhatChanged.OrderPositionOnly)
                && (changedArticle != null)
                && (storeInformation != null)
                && storeInformation.IsEntryPoint
                && (articleNotifyMode == ArticleSymlinkNotifyMode.AfterStore))
            {
// Symlinks auf unseren Artikel müssen nun ebenfalls aktualisiert werden.
// (Nur, wenn es sich um eine Änderung der Reihenfolge handelt, sonst ist dieser
// Schritt nicht erforderlich, dann reicht es aus, die ursprünglichen
// Schritte (Prüfung, ob der Artikel selbst Symlink ist/abhängige Artikel hat) durchzuführen.)
                new EntitySymlinkUpToDateEnsurer(_project)
                    .EnsurePossibleSymlinksUpToDate(
                        storeInformation, changedArticle,
                        ThreadPoolUsage.CallDirectly, true);
            }
        }

        #endregion
    }
}
