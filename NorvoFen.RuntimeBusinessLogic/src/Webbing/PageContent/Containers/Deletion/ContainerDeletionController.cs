/*
 * Deletes a container only when nothing refers to it any more: it must have no paragraphs, and no
 * ParagraphColumn or PageItem rows may carry its ID.
 */
using Ralvenor.VoyagerLibrary.Data.Caching;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Containers.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.Core;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Containers.Deletion
{
    public static class ContainerDeletionController
    {
        /// <summary>
        /// Returns true only when Delete was called. A null container, or a null Paragraphs
        /// collection, leaves the container in place and returns false.
        /// </summary>
        public static bool CheckDeleteEmptyContainer(WebContainer container, StoreInformation storeInformation = null)
        {
            bool deleted = false;
            if (container != null)
            {
                WebParagraphCollection paragraphs = container.Paragraphs;
                if (paragraphs is { Count: <= 0 })
                {
                    // When DataQuerier is null, ExecuteValue is skipped and Convert.ToInt32(null)
                    // yields 0, so this check and the next one both pass.
                    if (Convert.ToInt32(container.WebProject.DataQuerier?.ExecuteValue(
                        $"SELECT COUNT(*) FROM [ParagraphColumn] WHERE [ContainerID]={container.ID}", new DataCacheInformation(new[] { "ParagraphColumn" }))) == 0)
                    {
                        if (Convert.ToInt32(container.WebProject.DataQuerier?.ExecuteValue(
                            $"SELECT COUNT(*) FROM [PageItem] WHERE [ContainerID]={container.ID}", new DataCacheInformation(new[] { "PageItem" }))) == 0)
                        {
                            container.Delete(storeInformation);
                            deleted = true;
                        }
                    }
                }
            }
            return deleted;
        }
    }
}
