/*
 * Copies containers together with their paragraphs, either into an existing destination container
 * or into a new container created on a destination page. Both paths copy the container first and
 * then hand every source paragraph to ParagraphCloneController, so each paragraph is attached to
 * the copied container rather than the source. The asSymlink flag is passed through to the
 * paragraph copies, and CopyContainerToPage also uses it to link the new container to the source.
 */
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Containers.Core
{
    public static class ContainerCloneController
    {
        #region === Copy ===

        /// <summary>
        /// When destinationPage is null, the source container's own page is used as the destination
        /// page for the deep copy.
        /// </summary>
        public static void CopyAndStoreDeepIncludingAssets(
            WebContainer destinationContainer,
            WebContainer sourceContainer,
            WebPage destinationPage,
            string destinationArea,
            StoreInformation storeInformation,
            bool asSymlink)
        {
            // Copy and store container
            destinationContainer.CopyAndStoreDeepFrom(sourceContainer, destinationPage ?? sourceContainer.Page, destinationArea, storeInformation, asSymlink);
            // Copy and store paragraphs
            foreach (WebParagraph otherParagraph in sourceContainer.Paragraphs)
            {
                ParagraphCloneController.CopyParagraphToContainer(otherParagraph, destinationContainer, storeInformation, asSymlink);
            }
        }

        /// <summary>
        /// Builds a fresh container in the destination page's project, so the copy gets a new ID
        /// and unique value instead of the source's.
        /// </summary>
        public static WebContainer CopyContainerToPage(WebContainer sourceContainer, WebPage destinationPage, StoreInformation storeInformation, bool asSymlink)
        {
            var container = new WebContainer(destinationPage.WebProject);
            container.CopyFrom(sourceContainer, storeInformation);
            container.ResetID();
            container.ResetUnique();
            container.PageID = destinationPage.ID;
            // The container is stored once before its paragraphs are copied into it, and a second
            // time only when a symlink target is set.
            container.Store(storeInformation);
            foreach (WebParagraph otherParagraph in sourceContainer.Paragraphs)
            {
                ParagraphCloneController.CopyParagraphToContainer(otherParagraph, container, storeInformation, asSymlink);
            }
            if (asSymlink)
            {
                // Points at the original rather than an intermediate link: if source 7 is itself a
                // symlink to 3, the new container targets 3; if 7 is not a symlink, it targets 7.
                container.TargetContainerID = sourceContainer.IsSymlink ? sourceContainer.TargetContainerID : sourceContainer.ID;
                container.Store(storeInformation);
            }
            return container;
        }

        #endregion // === Copy ===
    }
}
