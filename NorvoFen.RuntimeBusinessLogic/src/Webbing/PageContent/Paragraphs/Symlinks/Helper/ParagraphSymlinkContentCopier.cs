/*
 * Copies a source paragraph's data onto a destination paragraph as selected by the SymlinkCopyMode
 * flags, then persists it. The Content flag copies dynamic settings, inline CSS, CSS class and
 * values, and then calls the full Store. With only OrderPositionAndCo set, just the order position
 * is assigned and saved through StoreOrderPosition. With both flags, the position is assigned
 * first and written by the full Store. With neither flag, nothing is changed or stored.
 */
using ZetaAsync;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Symlinks.Common;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.Symlinks.Helper
{
    public static class ParagraphSymlinkContentCopier
    {

        /// <summary>
        /// Copies data from copyFromParagraph to destinationParagraph. Values are copied
        /// depending on SymlinkCopyMode. The destination paragraph is stored after the operation.
        /// </summary>
        public static void CopyContent(StoreInformation storeInformation, WebParagraph destinationParagraph, WebParagraph copyFromParagraph,
            SymlinkCopyMode copyMode)
        {
            if (destinationParagraph == null)
            {
                throw new System.ArgumentNullException("destinationParagraph");
            }
            if (copyFromParagraph == null)
            {
                throw new System.ArgumentNullException("copyFromParagraph");
            }

            // Warning 612 (use of an obsolete member) is suppressed only around this call.
            if (copyMode.HasFlag(SymlinkCopyMode.Content))
            {
#pragma warning disable 612
                destinationParagraph.AssignDynamicSettings(copyFromParagraph.DynamicSettings);
#pragma warning restore 612
            }

            // The position is assigned before the store branch below, so a Content store also
            // writes it and no separate position store is needed.
            if (copyMode.HasFlag(SymlinkCopyMode.OrderPositionAndCo))
            {
                destinationParagraph.OrderPosition = copyFromParagraph.OrderPosition;
            }

            if (copyMode.HasFlag(SymlinkCopyMode.Content))
            {
                destinationParagraph.InlineCss = copyFromParagraph.InlineCss;
                destinationParagraph.CssClass = copyFromParagraph.CssClass;
                destinationParagraph.AssignValues(copyFromParagraph.Values);
                destinationParagraph.Store(storeInformation);
            }
            else if (copyMode.HasFlag(SymlinkCopyMode.OrderPositionAndCo))
            {
                OrderPositionStoreInformation osi = new OrderPositionStoreInformation();
                osi.AsynchronousMode = AsynchronousMode.Synchronously;
                osi.StoreInformation = storeInformation;

                destinationParagraph.StoreOrderPosition(osi);
            }
        }

    }
}
