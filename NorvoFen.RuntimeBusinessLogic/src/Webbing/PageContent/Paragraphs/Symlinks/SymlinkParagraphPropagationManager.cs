/*
 * Tracks paragraph stores and deletes and starts symlink propagation for them. Callers report each
 * change twice. The Before call snapshots the paragraph's ID, target ID and target flag into a
 * dictionary keyed by paragraph ID, and the After call uses that snapshot to decide whether
 * SymlinkParagraphPropagationController work is queued on the thread pool. Both calls must go to
 * the same manager instance, since the snapshot lives only in its dictionary. After-store and
 * after-delete also mark the page dirty, and order-position-only stores bring symlinks up to date
 * directly.
 */
using System;
using NorvoFen.RuntimeBase.Collections;
using NorvoFen.RuntimeBase.ThreadPooling;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.Dependencies;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.Symlinks.Helper;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Symlinks;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Symlinks.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using System.Collections.Generic;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.Symlinks
{
    public sealed class SymlinkParagraphPropagationManager
    {
        public SymlinkParagraphPropagationManager(WebProject project)
        {
            this._project = project;
            this._beforeParagraphInfos = new();
        }

        /// <summary>
        /// Copies the fields at call time, so the snapshot keeps the paragraph's role even if the
        /// store changes it.
        /// </summary>
        private static BeforeParagraphInfo rawCollectParagraphInfos(StoreInformation storeInformation,
            WebParagraph changedParagraph)
        {
            BeforeParagraphInfo beforeParagraphInfo = new BeforeParagraphInfo()
            {
                StoreInformation = storeInformation,
                ParagraphID = changedParagraph.ID,
                IsTarget = changedParagraph.IsTarget,
                TargetParagraphID = changedParagraph.TargetParagraphID
            };
            return beforeParagraphInfo;
        }

        public void NotifyParagraphChanged(StoreInformation storeInformation, WebParagraph changedParagraph,
            ParagraphSymlinkNotifyMode paragraphNotifyMode, SymlinkWhatChanged whatChanged)
        {
            // A null StoreInformation counts as enabled; only an explicit disable switches all
            // handling off, including the dirty-page marking.
            bool isChangesPropagationEnabled = storeInformation?.SymlinkRelated.EnableSymlinkDependencyChecking ?? true;
            if (isChangesPropagationEnabled)
            {
                // Only Full and OrderPositionOnly are handled; any other value does nothing.
                bool whatChangedIsEverything = whatChanged == SymlinkWhatChanged.Full;
                if (whatChangedIsEverything)
                {
                    // A null paragraph is ignored entirely.
                    if (changedParagraph != null)
                    {
                        // Only entry-point calls snapshot or queue work; other calls go straight
                        // to the dirty-page step.
                        bool isEntryPoint = storeInformation != null && storeInformation.IsEntryPoint;
                        if (isEntryPoint)
                        {
                            switch (paragraphNotifyMode)
                            {
                                case ParagraphSymlinkNotifyMode.BeforeStore:
                                case ParagraphSymlinkNotifyMode.BeforeDelete:
                                    // A later Before call for the same ID replaces the earlier
                                    // snapshot.
                                    this._beforeParagraphInfos[changedParagraph.ID] =
                                        rawCollectParagraphInfos(storeInformation, changedParagraph);
                                    break;
                                // Example: target 42 is stored. BeforeStore records ID 42, target
                                // ID 0 and IsTarget true, and here IsTarget holds, so
                                // PropagateStoreExisting is queued.
                                case ParagraphSymlinkNotifyMode.AfterStore:
                                {
                                    // The snapshot is read but kept, so it stays until a later
                                    // Before call replaces it or AfterDelete removes it.
                                    BeforeParagraphInfo raw = this._beforeParagraphInfos.Get(changedParagraph.ID);
                                    if (raw is not null)
                                    {
                                        // when a paragraph is saved that was a target or a symlink
                                        // because when a symlink became a standalone paragraph, it may also have to be a target (attachments)
                                        if (raw.IsSymlink || raw.IsTarget)
                                        {
                                            // the call is to be done after when the current thread is finished, because a deep
                                            //   ef storeInformation might have been used
                                            ThreadPoolManager.Instance.QueueWorkItem(
                                                "Propagating paragraph symlink store for project paragraph symlink target store.",
                                                a =>
                                                {
                                                    SymlinkParagraphPropagationController controller =
                                                        new SymlinkParagraphPropagationController(this._project);
                                                    // The queued work uses the StoreInformation captured
                                                    // at BeforeStore, not the one passed to this
                                                    // AfterStore call.
                                                    controller.PropagateStoreExisting(raw.StoreInformation, raw);
                                                });
                                        }
                                    }
                                    break;
                                }
                                case ParagraphSymlinkNotifyMode.AfterDelete:
                                {
                                    BeforeParagraphInfo raw = this._beforeParagraphInfos.Get(changedParagraph.ID);
                                    // The snapshot is removed before the check, so a deleted
                                    // paragraph's snapshot never outlives this call.
                                    this._beforeParagraphInfos.Remove(changedParagraph.ID);
                                    if (raw is not null)
                                    {
                                        // when a paragraph is deleted that was a target or a symlink
                                        if (raw.IsTarget)
                                        {
                                            // the call is to be done after when the current thread is finished, because a deep
                                            //   ef storeInformation might have been used
                                            ThreadPoolManager.Instance.QueueWorkItem(
                                                "Propagating Paragraph symlink delete for project Paragraph symlink target delete.",
                                                a =>
                                                {
                                                    SymlinkParagraphPropagationController controller =
                                                        new SymlinkParagraphPropagationController(this._project);
                                                    // Deletion work uses the StoreInformation of this
                                                    // AfterDelete call.
                                                    controller.PropagateDeletion(storeInformation, raw);
                                                });
                                        }
                                    }
                                    break;
                                }

                                default:
                                    // Only entry-point calls can reach this; other calls with an
                                    // unknown mode pass without error.
                                    throw new ArgumentOutOfRangeException(nameof(paragraphNotifyMode), paragraphNotifyMode,
                                        null);
                            }
                        }

                        // Runs for entry-point and other calls alike, as long as the paragraph is
                        // not null.
                        if (paragraphNotifyMode == ParagraphSymlinkNotifyMode.AfterStore ||
                            paragraphNotifyMode == ParagraphSymlinkNotifyMode.AfterDelete)
                        {
                            // notify page manager that the page is dirty
                            changedParagraph.WebProject.DependencyManager.SetPageDirty(changedParagraph.Page, storeInformation, $"Paragraph wurde geändert, Notify-Modus „{paragraphNotifyMode}“.",
                                WebDependencyManager.MenuCacheRelevance.DoesNotAffectMenuCache);
                        }
                    }
                }
                else if (whatChanged == SymlinkWhatChanged.OrderPositionOnly)
                {
                    // Order-only changes are handled synchronously and only after an entry-point
                    // store; Before modes and deletes are ignored here.
                    if (changedParagraph != null && storeInformation != null && storeInformation.IsEntryPoint &&
                        paragraphNotifyMode == ParagraphSymlinkNotifyMode.AfterStore)
                    {
                        // symlink or target with modified ordering position (container is not handled, because above is the case paragraph wasn't moved)
                        //   must have a clone with a new ordering position after the original store
                        new EntitySymlinkUpToDateEnsurer(this._project).EnsurePossibleSymlinksUpToDate(storeInformation,
                            changedParagraph, ThreadPoolUsage.CallDirectly, true);
                    }
                }
            }
        }


        private readonly WebProject _project;

        /// <summary>
        /// Snapshots keyed by paragraph ID, linking each Before call to its matching After call.
        /// </summary>
        private readonly Dictionary<int, BeforeParagraphInfo> _beforeParagraphInfos;
    }
}
