/*
 * Walks every page of every project folder, handling each parent before its children. For each
 * container on a page that is a symlink target, it brings the content of that target's symlinks up
 * to date. CheckThrowCancel is called before each folder, page and container, and at the start of
 * the walk.
 */
using Ralvenor.VoyagerLibrary.Common.IO;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBase.ThreadPooling;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Containers.Symlinks.DataAccess;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Containers.Symlinks.Helper;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Containers.Core;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Containers.Symlinks
{
	/// <summary>
	/// Totally and explicitely recalculate all containers of all pages.
	/// </summary>
	public sealed class SymlinkContainerRecalculateAllController
	{
		private Cancelable _cancelable;
		private WebProject _project;
		public SymlinkContainerRecalculateAllController(Cancelable cancelable, WebProject project)
		{
			this._cancelable = cancelable;
			this._project = project;
		}
		public void RealculateAll(StoreInformation storeInformation)
		{
			CancelHelper.CheckThrowCancel(_cancelable);
			// Folders are requested in every active and visible mode, so inactive or hidden pages
			// are included too.
			foreach (var projectFolder in _project.PageManager.GetAllProjectFolders(PageActiveMode.All, PageVisibleMode.All))
			{
				processProjectFolder(storeInformation, projectFolder);
			}
		}
		private void processProjectFolder(StoreInformation storeInformation, WebProjectFolder projectFolder)
		{
			CancelHelper.CheckThrowCancel(_cancelable);
			foreach (var childPage in projectFolder.ChildPages)
			{
				processPage(storeInformation, childPage);
			}
		}
		private void processPage(StoreInformation storeInformation, WebPage page)
		{
			CancelHelper.CheckThrowCancel(_cancelable);
			coreProcessPage(storeInformation, page);
			// Recursion follows ChildPages, so the call depth grows with the depth of the page
			// tree.
			foreach (var childPage in page.ChildPages)
			{
				processPage(storeInformation, childPage);
			}
		}
		private void coreProcessPage(StoreInformation storeInformation, WebPage page)
		{
			// Only containers returned as symlink related are examined, and of those only targets
			// are processed; symlinks are reached through their target.
			foreach (var container in new ContainerDataAccessHelper(_project).GetSymlinkRelatedContainersOnPage(page.ID))
			{
				CancelHelper.CheckThrowCancel(_cancelable);
				if (container.IsTarget)
				{
					coreProcessSymlinkContainer(storeInformation, container);
				}
			}
		}
		private void coreProcessSymlinkContainer(StoreInformation storeInformation, WebContainer container)
		{
			CancelHelper.CheckThrowCancel(_cancelable);
			// This means: Ensure the contents of the 'symlink' are up to date with the symlink target.
			ContainerSymlinkUpToDateEnsurer.EnsureSymlinksContentsUpToDateWithSymlinkTarget(container, storeInformation, true);
		}
	}
}
