/*
 * Copies the order position of each column of a target paragraph onto every column that symlinks
 * it. For each target column it fetches the pointing columns, excluding the column itself, and
 * stores only those whose position differs. A run over data that is already aligned therefore
 * writes nothing.
 */
using MoreLinq;
using ZetaAsync;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns.Symlinks.Helper;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.Symlinks.Helper
{
    /// <summary>
    /// Sorts the symlinks of the symlink target.
    /// </summary>
    internal sealed class ParagraphSymlinkChildrenSorter
    {

        private WebProject project;

        public ParagraphSymlinkChildrenSorter(WebProject project)
        {
            this.project = project;
        }

        public void SortChildren(WebParagraph symlinkTargetParagraph, StoreInformation storeInformation)
        {
            // This object is built once and reused for every store in the nested loops, with
            // synchronous mode set up front.
            OrderPositionStoreInformation opsi = new OrderPositionStoreInformation()
            {
                AsynchronousMode = AsynchronousMode.Synchronously,
                StoreInformation = storeInformation
            };

            symlinkTargetParagraph.Columns.ForEach(new System.Action<WebParagraphColumn>(delegate (WebParagraphColumn child)
            {
                ParagraphColumnSymlinkHelper.GetParagraphColumnsThatPointToParagraphColumn(project, child.ID, false)
                    .ForEach(new System.Action<WebParagraphColumn>(delegate (WebParagraphColumn symlink)
                    {
                        // Example: the target column is at position 3 and its symlinks are at 3
                        // and 5. Only the symlink at 5 is set to 3 and stored.
                        if (symlink.OrderPosition != child.OrderPosition)
                        {
                            symlink.OrderPosition = child.OrderPosition;
                            symlink.StoreOrderPosition(opsi);
                        }
                    }));
            }));
        }

    }
}
