/*
 * Deep-copies a paragraph into another container. The new paragraph takes all stored information
 * from the source, gets a fresh ID and unique value, and is placed under the destination container
 * and its page. It is then stored, and each source column is copied under it in turn.
 */
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Containers;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs
{
    public static class ParagraphCloneController
    {
        public static WebParagraph CopyParagraphToContainer(WebParagraph sourceParagraph,
            WebContainer destinationContainer)
        {
            var newParagraph = new WebParagraph(destinationContainer.WebProject);
            newParagraph.CopyFrom(sourceParagraph, StoreInformation.All);
            newParagraph.ResetID();
            newParagraph.ResetUnique();
            newParagraph.ContainerID = destinationContainer.ID;
            newParagraph.PageID = destinationContainer.PageID;
            // Stored before the columns are copied, so the new paragraph is persisted before any
            // column copy is attached to it.
            newParagraph.Store();

            foreach (var sourceColumn in sourceParagraph.Columns)
            {
                ParagraphColumnCloneController.CopyParagraphColumnToParagraph(sourceColumn, newParagraph);
            }

            return newParagraph;
        }
    }
}
