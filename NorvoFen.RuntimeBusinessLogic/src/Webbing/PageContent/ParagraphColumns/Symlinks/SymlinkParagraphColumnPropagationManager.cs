/*
 * Receives change notifications for paragraph columns and runs symlink propagation in the
 * background. Before a full store or delete it records a BeforeParagraphColumnInfo per column ID
 * in a dictionary; the matching After notification reads that record and queues a
 * SymlinkParagraphColumnPropagationController job on the thread pool. The Before call must come
 * first for the same column ID, or the After call finds no record and propagates nothing. After a
 * full store or delete the column's page is also marked dirty, while order-position-only stores
 * are handed to EntitySymlinkUpToDateEnsurer.
 */
using System;
using System.Collections.Generic;
using MoreLinq;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns.Symlinks.Helper;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Symlinks.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBase.Collections;
using NorvoFen.RuntimeBase.ThreadPooling;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns.Symlinks
{
    public sealed class SymlinkParagraphColumnPropagationManager
    {
        public SymlinkParagraphColumnPropagationManager(WebProject project)
        {
            _project = project;
            _beforeParagraphColumnInfos = new Dictionary<int, BeforeParagraphColumnInfo>();
        }

        /// <summary>
        /// Copies ID, IsTarget and TargetParagraphColumnID as they are at call time, so later
        /// changes to the column don't alter the snapshot.
        /// </summary>
        private static BeforeParagraphColumnInfo rawCollectParagraphColumnInfos(StoreInformation storeInformation, WebParagraphColumn changedParagraphColumn)
        {
            return new BeforeParagraphColumnInfo
            {
                StoreInformation = storeInformation, ParagraphColumnID = changedParagraphColumn.ID, IsTarget = changedParagraphColumn.IsTarget, TargetParagraphColumnID = changedParagraphColumn.TargetParagraphColumnID
            };
        }

        public void NotifyParagraphColumnChanged(StoreInformation storeInformation, WebParagraphColumn changedParagraphColumn, ParagraphColumnSymlinkNotifyMode paragraphColumnNotifyMode, SymlinkWhatChanged whatChanged)
        {
            // Returns only when checking is explicitly disabled; a null storeInformation makes the
            // expression null, which ?? turns into false, so processing continues.
            if (!storeInformation?.SymlinkRelated.EnableSymlinkDependencyChecking ?? false)
                return;

            if (whatChanged == SymlinkWhatChanged.Full && changedParagraphColumn != null)
            {
                // Recording and propagation happen only for entry-point store information; other
                // calls go straight to the page-dirty step.
                if (storeInformation != null && storeInformation.IsEntryPoint)
                {
                    switch (paragraphColumnNotifyMode)
                    {
                        case ParagraphColumnSymlinkNotifyMode.BeforeStore:
                        case ParagraphColumnSymlinkNotifyMode.BeforeDelete:
                            // A second Before call for the same ID overwrites the earlier
                            // snapshot.
                            _beforeParagraphColumnInfos[changedParagraphColumn.ID] = rawCollectParagraphColumnInfos(storeInformation, changedParagraphColumn);

                            break;
                        case ParagraphColumnSymlinkNotifyMode.AfterStore:
                            // The record is not removed here, so it stays in the dictionary until
                            // a later Before call replaces it or AfterDelete removes it.
                            var raw = _beforeParagraphColumnInfos.Get(changedParagraphColumn.ID, null);

                            if (raw != null)
                            {
                                // Plain columns that are neither symlink nor target queue no work.
                                if (raw.IsSymlink || raw.IsTarget)
                                {
                                    ThreadPoolManager.Instance.QueueWorkItem("Propagating paragraph column symlink store for project paragraph column symlink target store.", delegate(ThreadQueueWorkItemCallbackParameters a)
                                    {
                                        // Uses the store information captured in the snapshot, not
                                        // the one passed to this After call.
                                        new SymlinkParagraphColumnPropagationController(_project).PropagateStoreExisting(raw.StoreInformation, raw);
                                    });
                                }
                            }

                            break;
                        case ParagraphColumnSymlinkNotifyMode.AfterDelete:
                            var raw2 = _beforeParagraphColumnInfos.Get(changedParagraphColumn.ID, null);
                            // Removed even when no work is queued, so a deleted column's record
                            // does not linger.
                            _beforeParagraphColumnInfos.Remove(changedParagraphColumn.ID);

                            if (raw2 != null && raw2.IsTarget)
                            {
                                ThreadPoolManager.Instance.QueueWorkItem("Propagating paragraph column symlink delete for project paragraph column symlink target delete.", delegate(ThreadQueueWorkItemCallbackParameters a)
                                {
                                    // Unlike the store case, this passes the current call's
                                    // storeInformation.
                                    new SymlinkParagraphColumnPropagationController(_project).PropagateDeletion(storeInformation, raw2);
                                });
                            }

                            break;
                        default:
                            throw new ArgumentOutOfRangeException("paragraphColumnNotifyMode", paragraphColumnNotifyMode, null);
                    }
                }

                if (paragraphColumnNotifyMode == ParagraphColumnSymlinkNotifyMode.AfterStore || paragraphColumnNotifyMode == ParagraphColumnSymlinkNotifyMode.AfterDelete)
                {
                    // Runs for After notifications whether or not the store information is an
                    // entry point.
                    changedParagraphColumn.WebProject.DependencyManager.SetPageDirty(changedParagraphColumn.Page, storeInformation, $"Paragraph-Column wurde geändert, Notify-Modus „{paragraphColumnNotifyMode}“.", Dependencies.WebDependencyManager.MenuCacheRelevance.DoesNotAffectMenuCache);
                }
            }
            else if (whatChanged == SymlinkWhatChanged.OrderPositionOnly && changedParagraphColumn != null && storeInformation != null && storeInformation.IsEntryPoint)
            {
                // Before notifications for order-position changes are ignored, and nothing is
                // recorded for them.
                if (paragraphColumnNotifyMode == ParagraphColumnSymlinkNotifyMode.AfterStore)
                {
                    var symlinkUpToDateEnsurer = new NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Symlinks.EntitySymlinkUpToDateEnsurer(_project);
                    symlinkUpToDateEnsurer.EnsurePossibleSymlinksUpToDate(storeInformation, changedParagraphColumn, ThreadPoolUsage.Enqueue, true);
                }
            }
        }

        private WebProject _project;
        private readonly Dictionary<int, BeforeParagraphColumnInfo> _beforeParagraphColumnInfos;
    }
}
