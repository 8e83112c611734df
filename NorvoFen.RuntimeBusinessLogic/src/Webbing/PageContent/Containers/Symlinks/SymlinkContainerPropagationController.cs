/*
 * Keeps the containers linked to a target container in line with it after a store or delete. Both
 * methods rely on a BeforeContainerInfo captured before the change, which tells whether the
 * changed container was a target or a symlink. PropagateDeletion deletes every container that
 * points at a deleted target, and PropagateStoreExisting copies the stored container's content
 * onto its related containers.
 */
using System.Collections.Generic;
using System.Linq;
using MoreLinq;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Containers.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Containers.Symlinks.Helper;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Symlinks.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Symlinks.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Webbing.Recycler.Controllers.Serializing;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Containers.Symlinks
{
	sealed class SymlinkContainerPropagationController
	{
		private WebProject project;

		public SymlinkContainerPropagationController(WebProject project)
		{
			this.project = project;
		}

		/// <summary>
		/// This does nothing unless the deleted container was a target. Symlink IDs that no longer
		/// resolve to a container are skipped, and each one that resolves is announced to the
		/// recycler before it is deleted.
		/// </summary>
		public void PropagateDeletion(StoreInformation storeInformation, BeforeContainerInfo beforeContainerInfo)
		{
			if (beforeContainerInfo.IsTarget == false)
			{
				return;
			}

			// Wenn nun der ursprüngliche Container gelöscht wurde, dann sollen auch alle Symlink-Container gelöscht werden
			ContainerSymlinkHelper.GetContainerIDsThatPointToContainer(this.project, beforeContainerInfo.ContainerID, false)
					.ForEach(symlinkContainerID =>
					{
						var container = this.project.ContainerManager.GetContainerByID(symlinkContainerID);
						if (container != null)
						{
							var deletionNotfier = new RecyclerItemDeletionNotifier(this.project);
							deletionNotfier.NotifyAboutToDelete(container, false);

							container.Delete(storeInformation.CloneAsEntryPoint(false));
						}
					});
		}

		/// <summary>
		/// The symlink case is checked first, so a container that is both symlink and target
		/// gathers the containers pointing at its own target.
		/// </summary>
		public void PropagateStoreExisting(StoreInformation storeInformation, BeforeContainerInfo beforeContainerInfo)
		{
			var relatedContainers = new List<WebContainer>();
			if (beforeContainerInfo.IsSymlink)
			{
				relatedContainers
						.AddRange(ContainerSymlinkHelper.GetContainersThatPointToContainer(this.project, beforeContainerInfo.TargetContainerID, true));
			}
			else if (beforeContainerInfo.IsTarget)
			{
				relatedContainers
						.AddRange(ContainerSymlinkHelper.GetContainersThatPointToContainer(this.project, beforeContainerInfo.ContainerID, true));
			}

			if (relatedContainers.Any())
			{
				var container = this.project.ContainerManager.GetContainerByID(beforeContainerInfo.ContainerID);
				var si = storeInformation.CloneAsEntryPoint(false);

				var copyMode = container.IsStandaloneTarget()
						? SymlinkCopyMode.Content
						: SymlinkCopyMode.Content;

				// The stored container itself is excluded by ID, so only the other containers
				// receive its content, and each one is stored with the same cloned store
				// information.
				relatedContainers
						.Where(a => a.ID != (container?.ID ?? 0))
						.ForEach(a =>
						{
							ContainerSymlinkContentCopier.CopyContent(si, a, container, copyMode);

							a.Store(si);
						});
			}
		}
	}
}
