/*
 * Copies each container of the source page to the destination page through
 * ContainerCloneController, passing false for every copy; a null source page or project yields an
 * empty collection, so nothing is copied.
 */
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Containers.Core;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Pages;

public static class PageCloneController
{
    public static void CopyContainers(WebPage? sourcePage, WebPage destinationPage, StoreInformation storeInformation)
    {
        WebContainerCollection coll = sourcePage?.WebProject?.ContainerManager.GetContainersForPage(sourcePage.ID) ?? [];

        foreach (WebContainer container in coll)
        {
            ContainerCloneController.CopyContainerToPage(container, destinationPage, storeInformation, false);
        }
    }
}
