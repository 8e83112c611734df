/*
 * Copies a paragraph together with its columns, either into an existing destination paragraph or
 * into a new paragraph created in a given container. Both paths first copy and store the paragraph
 * itself. Then, for each source column, they call ParagraphColumnCloneController so the column is
 * attached to the destination. When asSymlink is set, the copies are marked as links instead of
 * standalone content.
 */
using System.Linq;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Containers.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.Core
{
    public static class ParagraphCloneController
    {
        public static void CopyAndStoreDeepIncludingAssets(WebParagraph destinationParagraph,
                                                    WebParagraph sourceParagraph, 
                                                    WebPage destinationPage,
                                                    WebContainer destinationContainer,
                                                    StoreInformation storeInformation, bool asSymlink)
        {
            // A null destinationPage falls back to the source paragraph's own page, so the copy
            // stays on the page it came from.
            destinationParagraph.CopyAndStoreDeepFrom(sourceParagraph,
                destinationPage ?? sourceParagraph.Page,
                destinationContainer,
                storeInformation, asSymlink);

            // Columns are copied only after the paragraph copy, so each column is attached to the
            // already copied destination paragraph.
            foreach (var col in sourceParagraph.Columns)
            {
                ParagraphColumnCloneController.CopyParagraphColumnToParagraph(
                    col, destinationParagraph, storeInformation, asSymlink);
            }
        }

        public static WebParagraph CopyParagraphToContainer(
            WebParagraph sourceParagraph,
            WebContainer destinationContainer,
            StoreInformation storeInformation, bool asSymlink)
        {
            WebParagraph destinationParagraph = new WebParagraph(destinationContainer.WebProject);
            // The copy takes everything from the source with StoreInformation.All. The reset calls
            // below then give it its own identity instead of the source's.
            destinationParagraph.CopyFrom(sourceParagraph, StoreInformation.All);

            destinationParagraph.ResetID();
            destinationParagraph.ResetUnique();
            // The container and page come from the destination container and replace the values
            // copied from the source, so the new paragraph sits where it is being placed.
            destinationParagraph.ContainerID = destinationContainer.ID;
            destinationParagraph.PageID = destinationContainer.PageID;
            // The paragraph is stored before its columns are copied, so the columns are attached
            // to a stored paragraph.
            destinationParagraph.Store(storeInformation);

            foreach (var col in sourceParagraph.Columns)
            {
                ParagraphColumnCloneController.CopyParagraphColumnToParagraph(
                    col, destinationParagraph, storeInformation, asSymlink);
            }

            if (asSymlink)
            {
                // A link always points at real content, never at another link. If source 7 links
                // to 3, the copy targets 3; a plain source 7 gives target 7. The second Store
                // saves this target.
                destinationParagraph.TargetParagraphID = (sourceParagraph.IsSymlink ? sourceParagraph.TargetParagraphID : sourceParagraph.ID);
                destinationParagraph.Store(storeInformation);
            }

            return destinationParagraph;
        }
    }
}
