/*
 * Copies either a column's settings, styling and values or only its order position onto another
 * column, as chosen by the SymlinkCopyMode flags, and stores the result.
 */
using System;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Symlinks.Common;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns.Symlinks.Helper
{
    public static class ParagraphColumnSymlinkContentCopier
    {
        public static void CopyContent(StoreInformation storeInformation, WebParagraphColumn destinationParagraphColumn, WebParagraphColumn copyFromParagraphColumn, SymlinkCopyMode copyMode)
        {
            if (destinationParagraphColumn == null)
            {
                throw new ArgumentNullException("destinationParagraphColumn");
            }

            if (copyFromParagraphColumn == null)
            {
                throw new ArgumentNullException("copyFromParagraphColumn");
            }

            // Content and OrderPositionAndCo are independent flags; with neither set nothing is
            // copied and nothing is stored.
            if (copyMode.HasFlag(SymlinkCopyMode.Content))
            {
                destinationParagraphColumn.AssignDynamicSettings(copyFromParagraphColumn.DynamicSettings);
            }

            if (copyMode.HasFlag(SymlinkCopyMode.OrderPositionAndCo))
            {
                destinationParagraphColumn.OrderPosition = copyFromParagraphColumn.OrderPosition;
            }

            // With Content set, one full Store saves everything, including an order position
            // copied above.
            if (copyMode.HasFlag(SymlinkCopyMode.Content))
            {
                destinationParagraphColumn.InlineCss = copyFromParagraphColumn.InlineCss;
                destinationParagraphColumn.CssClass = copyFromParagraphColumn.CssClass;

                destinationParagraphColumn.AssignValues(copyFromParagraphColumn.Values);
                destinationParagraphColumn.Store(storeInformation);
            }
            else if (copyMode.HasFlag(SymlinkCopyMode.OrderPositionAndCo))
            {
                // Reached only without Content: a copy mode of just OrderPositionAndCo saves the
                // order position alone, in forced asynchronous mode.
                destinationParagraphColumn.StoreOrderPosition(new ZetaAsync.OrderPositionStoreInformation()
                {
                    AsynchronousMode = ZetaAsync.AsynchronousMode.Force,
                    StoreInformation = storeInformation
                });
            }
        }
    }
}
