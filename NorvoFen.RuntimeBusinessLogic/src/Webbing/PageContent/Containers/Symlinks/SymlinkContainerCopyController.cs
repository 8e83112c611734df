/*
 * Adds clones of a target container to many pages and later removes the containers that point back
 * to that target. MassCopyToPages walks the page IDs and skips pages that already hold a container
 * pointing at the target. For each remaining page it calls addContainerSymlinkToPage, which uses
 * CanAddContainerToPage to check the page template, clones and stores the container, then
 * renumbers the area's order. MassRemoveFromPages finds the pointing containers on each page,
 * notifies the recycler and deletes them.
 */
using System;
using System.Linq;
using MoreLinq;
using ZetaAsync;
using NorvoFen.RuntimeBase.Collections;
using NorvoFen.RuntimeBusinessLogic.Layouts.Templates.Files;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Containers.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Containers.Symlinks.Helper;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Symlinks;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Webbing.Recycler.Controllers.Serializing;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Containers.Symlinks
{
	sealed class SymlinkContainerCopyController
	{
		private WebProject project;

		public SymlinkContainerCopyController(WebProject project)
		{
			this.project = project;
		}

		/// <summary>
		/// AddedCount sums the 0 or 1 returned per page, and NotCopiedInfos lists only pages whose
		/// template lacks the area. Pages already linked count in neither. For example, pages [5,
		/// 7, 9], where 5 already links and 7 lacks the area, yield AddedCount 1 and NotCopiedInfos
		/// [7]. A missing page throws after earlier pages were already stored.
		/// </summary>
		public EntitySymlinkMassCopyToPagesResult MassCopyToPages(WebContainer ContainerAsSymlinkTarget, int[] pageIDsToCopyTo, StoreInformation storeInformation, bool atTop)
		{
			var result =
					new EntitySymlinkMassCopyToPagesResult
					{
							NotCopiedInfos = Array.Empty<EntitySymlinkMassCopyToPagesNotCopiedResultItem>(),
					};

			var notCopied = new System.Collections.Generic.List<EntitySymlinkMassCopyToPagesNotCopiedResultItem>();

			// An empty ID list returns AddedCount 0 and an empty NotCopiedInfos array.
			if (pageIDsToCopyTo.None())
			{
				return result;
			}

			int count = 0;
			foreach (int pageID in pageIDsToCopyTo)
			{
				if (ContainerSymlinkHelper.HasAnyContainerIDsThatPointToContainerOnPage(this.project, ContainerAsSymlinkTarget.ID, pageID))
				{
					continue;
				}

				var page = this.project.PageManager.GetPageByID(pageID);
				if (page == null)
				{
					throw new Exception($"Seite {pageID} wurde nicht gefunden.");
				}

				int thisCount = this.addContainerSymlinkToPage(ContainerAsSymlinkTarget, page, storeInformation, atTop);
				count += thisCount;

				if (thisCount <= 0)
				{
					var notCopiedInfo = new EntitySymlinkMassCopyToPagesNotCopiedResultItem
					{
							PageID = page.ID,
							PageName = page.TitleOrName,
					};
					notCopied.Add(notCopiedInfo);
				}
			}

			result.AddedCount = count;
			result.NotCopiedInfos = notCopied.ToArray();

			return result;
		}

		/// <summary>
		/// Area names are compared case-insensitively against the areas of the page's template, and
		/// a null container or page gives false.
		/// </summary>
		public static bool CanAddContainerToPage(WebContainer container, WebPage page)
		{
			if (container == null || page == null)
			{
				return false;
			}

			if (PageTemplateFileManager.GetPageTemplateInfo(page).AreaInfos.Any(i => i.Name.EqualsNoCase(container.AreaName)) == false)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Returns 0 without storing anything when the page template lacks the container's area,
		/// and 1 once the clone is stored and ordered.
		/// </summary>
		private int addContainerSymlinkToPage(WebContainer containerAsSymlinkTarget, WebPage pageToCopyTo, StoreInformation storeInformation, bool atTop)
		{
			if (CanAddContainerToPage(containerAsSymlinkTarget, pageToCopyTo) == false)
			{
				return 0;
			}

			// The clone is made in the target container's own project, not in this controller's
			// project.
			var cloneProject = containerAsSymlinkTarget.WebProject;
			var container = containerAsSymlinkTarget.Clone(storeInformation, cloneProject);
			ContainerCloneController.CopyAndStoreDeepIncludingAssets(container,
					containerAsSymlinkTarget,
					pageToCopyTo,
					containerAsSymlinkTarget.AreaName,
					storeInformation,
					true
			);

			// The clone's ID is filtered out so that it appears exactly once, even if it is
			// already among the page's containers after the deep copy.
			var containers = pageToCopyTo
				.GetContainers(container.AreaName)
				.Where(p => p.ID != container.ID)
				.ToList();
			if (atTop)
			{
				containers.Insert(0, container);
			}
			else
			{
				containers.Add(container);
			}

			// Positions are renumbered 0, 1, 2… and only the changed containers are stored. For
			// example, existing positions 0, 1, 2 with atTop become 1, 2, 3 behind the new
			// container at 0.
			int orderPosition = 0;
			foreach (var fcontainer in containers)
			{
				if (fcontainer.OrderPosition != orderPosition)
				{
					fcontainer.OrderPosition = orderPosition;
					fcontainer.StoreOrderPosition(new OrderPositionStoreInformation { StoreInformation = storeInformation });
				}

				orderPosition++;
			}

			container.Store(storeInformation);

			return 1;
		}

		/// <summary>
		/// Returns the number of deleted containers, which can exceed the page count when one page
		/// holds several containers pointing at the target.
		/// </summary>
		public int MassRemoveFromPages(int ContainerIDAsSymlinkTarget, int[] pageIDsToRemoveFrom, StoreInformation storeInformation)
		{
			if (pageIDsToRemoveFrom.None())
			{
				return 0;
			}

			int removedCount = 0;
			pageIDsToRemoveFrom
				.ForEach(pageID =>
				{
					var symlinks = ContainerSymlinkHelper.GetContainersThatPointToContainerOnPage(this.project, ContainerIDAsSymlinkTarget, pageID);

					symlinks
						.ForEach(symlinkContainer =>
						{
							// The notification is sent before Delete, while the container still
							// exists.
							var deletionNotifier = new RecyclerItemDeletionNotifier(this.project);

							// Benachrichtigung geben, dass dieser Container im Papierkorb ist (wegen der Newsletter)
							deletionNotifier.NotifyAboutToDelete(symlinkContainer, false);

							symlinkContainer.Delete(storeInformation);

							removedCount++;
						});
				});

			return removedCount;
		}
	}
}
