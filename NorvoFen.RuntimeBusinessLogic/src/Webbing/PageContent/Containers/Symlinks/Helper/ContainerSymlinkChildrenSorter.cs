/*
 * Copies the order position of each paragraph in a symlink target container onto every paragraph
 * that links to it. Only links whose position differs are changed and stored, and all writes share
 * one store-settings object.
 */
using MoreLinq;
using Ralvenor.VoyagerLibrary.Common;
using ZetaAsync;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Containers.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.Symlinks.Helper;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Containers.Symlinks.Helper
{
	internal sealed class ContainerSymlinkChildrenSorter
	{
		private WebProject _project;
		public ContainerSymlinkChildrenSorter(WebProject project)
		{
			_project = project;
		}
		public void SortChildren(WebContainer symlinkTargetContainer, StoreInformation storeInformation)
		{
			// Built once and reused for every StoreOrderPosition call below, each run in
			// IndependentSynchronous mode with the caller's store information.
			var orderPositionStoreInformation =
				new OrderPositionStoreInformation
				{
					AsynchronousMode = ZetaAsync.AsynchronousMode.IndependentSynchronous,
					StoreInformation = storeInformation,
				};
			symlinkTargetContainer.Paragraphs.ForEach(
				child =>
					ParagraphSymlinkHelper.GetParagraphsThatPointToParagraph(_project, child.ID, false).ForEach(
						symlink =>
						{
							// Skipping equal positions avoids needless stores. For example, a
							// target at 3 with a link at 3 writes nothing, while a link at 5 is
							// set to 3 and stored.
							if (symlink.OrderPosition != child.OrderPosition)
							{
								symlink.OrderPosition = child.OrderPosition;
								symlink.StoreOrderPosition(orderPositionStoreInformation);
							}
						}));
		}
	}
}
