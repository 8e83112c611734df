/*
 * Reacts to container store and delete notifications so that symlink changes spread after they
 * happen. On an entry-point store, a Before notification records a snapshot in a per-instance
 * dictionary keyed by container ID. The matching After notification reads that snapshot and may
 * queue a propagation on the thread pool, so the work runs later on another thread. After
 * notifications that pass the early checks also mark the container's page dirty. Before must reach
 * the same instance ahead of After for a snapshot to exist.
 */
using System;
using System.Collections.Generic;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.RuntimeBase;
using NorvoFen.RuntimeBase.Collections;
using NorvoFen.RuntimeBase.ThreadPooling;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Containers.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Containers.Symlinks.Helper;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Symlinks.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Webbing.Dependencies;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Containers.Symlinks
{
	public sealed class SymlinkContainerPropagationManager
	{
		private WebProject _project;
		// NOTE: This is just a temporary area to store the information.
		private readonly Dictionary<int, BeforeContainerInfo> _beforeContainerInfos;

		public SymlinkContainerPropagationManager(WebProject project)
		{
			this._project = project;
			_beforeContainerInfos = new Dictionary<int, BeforeContainerInfo>();
		}
		private static BeforeContainerInfo rawCollectContainerInfos(StoreInformation storeInformation, WebContainer changedContainer)
		{
			return new BeforeContainerInfo
			{
				StoreInformation = storeInformation,
				ContainerID = changedContainer.ID,
				IsTarget = changedContainer.IsTarget,
				TargetContainerID = changedContainer.TargetContainerID,
			};
		}
		/// <summary>
		/// A null storeInformation leaves dependency checking on but skips the entry-point block,
		/// so only the page-dirty step can run.
		/// </summary>
		public void NotifyContainerChanged(StoreInformation storeInformation, WebContainer changedContainer, ContainerSymlinkNotifyMode containerNotifyMode, SymlinkWhatChanged whatChanged)
		{
			// Validation.
			if ((storeInformation?.SymlinkRelated.EnableSymlinkDependencyChecking ?? true) == false) { return; }
			// Only full changes are handled. Any other kind returns without recording a snapshot
			// or marking the page.
			if (whatChanged != SymlinkWhatChanged.Full)
			{
				// All done.
				return;
			}
			if (changedContainer == null)
			{
				return;
			}
			if (storeInformation != null && storeInformation.IsEntryPoint)
			{
				switch (containerNotifyMode)
				{
					case ContainerSymlinkNotifyMode.BeforeStore:
					case ContainerSymlinkNotifyMode.BeforeDelete:
						// A repeated Before call for the same ID overwrites the earlier snapshot,
						// and BeforeStore and BeforeDelete share that slot.
						_beforeContainerInfos[changedContainer.ID] = rawCollectContainerInfos(storeInformation, changedContainer);
						break;
					case ContainerSymlinkNotifyMode.AfterStore:
					{
						// After a store the snapshot stays in the dictionary. Propagation uses the
						// StoreInformation captured at Before time, not the current one.
						var raw = _beforeContainerInfos.Get(changedContainer.ID, null);
						// Propagation runs only when the container was a symlink or a target
						// before the store, and the lambda captures this snapshot for the
						// background run.
						if (raw != null && (raw.IsSymlink || raw.IsTarget))
						{
							ThreadPoolManager.Instance.QueueWorkItem(
								"Propagating container symlink store for project container symlink target store.",
								new ThreadQueueWorkItemCallback(
									parameters => new SymlinkContainerPropagationController(_project).PropagateStoreExisting(raw.StoreInformation, raw)));
						}
						break;
					}
					case ContainerSymlinkNotifyMode.AfterDelete:
					{
						var raw = _beforeContainerInfos.Get(changedContainer.ID, null);
						// After a delete the snapshot is removed, and only a former target
						// propagates, using the current storeInformation.
						_beforeContainerInfos.Remove(changedContainer.ID);
						if (raw != null && raw.IsTarget)
						{
							ThreadPoolManager.Instance.QueueWorkItem(
								"Propagating container symlink delete for project container symlink target delete.",
								new ThreadQueueWorkItemCallback(
									parameters => new SymlinkContainerPropagationController(_project).PropagateDeletion(storeInformation, raw)));
						}
						break;
					}
					default:
						// An unknown mode throws, but only on the entry-point path.
						throw new ArgumentOutOfRangeException(nameof(containerNotifyMode), containerNotifyMode, null);
				}
			}


			// Mark page as 'dirty' again... when 'AfterStore' or 'AfterDelete'
			if (containerNotifyMode == ContainerSymlinkNotifyMode.AfterStore || containerNotifyMode == ContainerSymlinkNotifyMode.AfterDelete)
			{
				// Runs for both After modes even outside an entry point, and marks the change as
				// not affecting the menu cache.
				changedContainer.WebProject.DependencyManager.SetPageDirty(changedContainer.Page, storeInformation, $"Container wurde geändert, Notify-Modus „{containerNotifyMode}“.", WebDependencyManager.MenuCacheRelevance.DoesNotAffectMenuCache);
			}
		}
	}
}
