/*
 * Deep-copies a container onto another page. The container is cloned, given a fresh identity,
 * attached to the target page and stored, and then each source paragraph is copied into it.
 */
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Containers
{
    public static class ContainerCloneController
    {
        public static WebContainer CopyContainerToPage(WebContainer sourceContainer, WebPage destinationPage)
        {
            var newContainer = new WebContainer(destinationPage.WebProject);
            newContainer.CopyFrom(sourceContainer, StoreInformation.All);
            // CopyFrom also copied the source ID; clearing it makes Store insert a new row instead
            // of overwriting the source container's row.
            newContainer.ResetID();
            newContainer.ResetUnique();
            newContainer.PageID = destinationPage.ID;
            // Store runs before the paragraphs are copied, so the new container already has its
            // generated database ID when they are attached to it.
            newContainer.Store();
            foreach (var paragraph in sourceContainer.Paragraphs)
            {
                ParagraphCloneController.CopyParagraphToContainer(paragraph, newContainer);
            }
            return newContainer;
        }
    }
}
