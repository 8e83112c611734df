/*
 * Pushes a target paragraph's state out to every paragraph that symlinks it. For each symlink it
 * first copies paragraph content, or only ordering, and then reconciles the columns. Missing
 * symlink columns are deep-cloned from the target, existing ones are refreshed by the column-level
 * ensurer, and symlink columns whose target column has gone are deleted. Processed symlink IDs are
 * recorded on the caller's StoreInformation, so each symlink is handled once even when calls
 * repeat or nest. The writes themselves use a cloned entry-point StoreInformation configured for
 * mass symlink operations.
 */
using System.Collections.Generic;
using System.Linq;
using MoreLinq.Extensions;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns.Symlinks.Helper;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Symlinks;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Symlinks.Common;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.Symlinks.Helper
{
    public static class ParagraphSymlinkUpToDateEnsurer
    {

        /// <summary>
        /// Updates all Symlink contents including paragraph columns and their values on paragraphs that point to this 
        /// symlink target. The method is meant to be called when something in a symlink target changes that can also
        /// affect its symlinks.
        /// </summary>
        public static void EnsureSymlinksContentsUpToDateWithSymlinkTarget(WebParagraph symlinkTargetParagraph, StoreInformation storeInformation,
            bool allowChangeCopyMode)
        {
            WebParagraphColumnCollection symlinkTargetParagraphColumns = symlinkTargetParagraph.Columns;

            // Passing false leaves out the target itself, so it is never copied onto itself.
            WebParagraph[] symlinkParagraphs = ParagraphSymlinkHelper.GetParagraphsThatPointToParagraph(symlinkTargetParagraph.WebProject,
                symlinkTargetParagraph.ID, false);

            StoreInformation si = storeInformation.CloneAsEntryPoint(false);

            si.ConfigureForMassSymlinkOperations(storeInformation.SymlinkRelated.IsOrderPositionOrVisibilityOnly);
            // When the caller's store is flagged as order-position or visibility only, only
            // OrderPositionAndCo is copied. Otherwise Everything is copied.
            SymlinkCopyMode copyMode = si.SymlinkRelated.IsOrderPositionOrVisibilityOnly ? SymlinkCopyMode.OrderPositionAndCo : SymlinkCopyMode.Everything;

            symlinkParagraphs.ForEach(new System.Action<WebParagraph>(delegate (WebParagraph symlinkParagraph)
            {
                // The processed set is read and written on the caller's storeInformation, not on
                // the clone si, so the marks outlive this call.
                if (storeInformation.SymlinkRelated.WasParagraphProcessed(symlinkParagraph.ID))
                {
                    return;
                }

                storeInformation.SymlinkRelated.MarkParagraphAsProcessed(symlinkParagraph.ID);

                // Setting allowChangeCopyMode clears the OrderPositionAndCo flag, so symlinks keep
                // their own order position. Example: a mode of OrderPositionAndCo alone becomes no
                // flags, and CopyContent then changes and stores nothing on the paragraph; with
                // Everything, the remaining flags still apply.
                SymlinkCopyMode paragraphCopyMode = allowChangeCopyMode ?
                    (copyMode & ~SymlinkCopyMode.OrderPositionAndCo)
                    : copyMode;

                ParagraphSymlinkContentCopier.CopyContent(si, symlinkParagraph, symlinkTargetParagraph, paragraphCopyMode);

                WebParagraphColumnCollection symlinkColumns = symlinkParagraph.Columns;

                // Case: new columns are missing in the symlink -> create and copy them from the symlink target.
                foreach (WebParagraphColumn symlinkTargetParagraphColumn in symlinkTargetParagraphColumns)
                {
                    // A symlink column is paired with a target column through its
                    // TargetParagraphColumnID.
                    var symlinkColumn = symlinkColumns.FirstOrDefault(a => a.TargetParagraphColumnID == symlinkTargetParagraphColumn.ID);
                    if (symlinkColumn == null)
                    {
                        // The target column is cloned and deep-copied with its assets into this
                        // symlink paragraph on the symlink's own page.
                        ParagraphColumnCloneController.CopyAndStoreDeepIncludingAssets(symlinkTargetParagraphColumn.Clone(si, symlinkTargetParagraphColumn.WebProject),
                            symlinkTargetParagraphColumn, symlinkParagraph.Page, symlinkParagraph, si, true);
                    }
                    else
                    {
                        // This refreshes all symlinks of the target column, not only the one in
                        // this paragraph, so it runs again for every symlink paragraph that
                        // already has that column.
                        ParagraphColumnSymlinkUpToDateEnsurer.EnsureSymlinksContentsUpToDateWithSymlinkTarget(symlinkTargetParagraphColumn, si,
                            /*allowChangeCopyMode*/ false);
                    }
                }

                // Case: existing columns are obsoleted in symlink target and therefore need to be permanently deleted here, too
                List<WebParagraphColumn> symlinkParagraphColumnsToBeDeleted = new List<WebParagraphColumn>();
                // Obsolete columns are collected first and deleted after the loop, so
                // symlinkColumns is not modified while it is being enumerated. A column is
                // obsolete when its TargetParagraphColumnID matches none of the target's column
                // IDs.
                foreach (WebParagraphColumn column in symlinkColumns)
                {
                    if (symlinkTargetParagraphColumns.FirstOrDefault(a => a.ID == column.TargetParagraphColumnID) == null)
                    {
                        symlinkParagraphColumnsToBeDeleted.Add(column);
                    }
                }

                symlinkParagraphColumnsToBeDeleted.ForEach(delegate (WebParagraphColumn a)
                {
                    a.Delete(si);
                });
            }));
        }

    }
}
