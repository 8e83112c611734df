/*
 * Pushes a stored or deleted paragraph column's state onto the other columns that share its
 * symlink relation, working from a BeforeParagraphColumnInfo snapshot taken before the change.
 * Deleting a target deletes every column that points to it; storing copies content from the stored
 * column to each related column.
 */
using System.Collections.Generic;
using System.Linq;
using MoreLinq;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns.Symlinks.Helper;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Symlinks.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Symlinks.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns.Symlinks
{
    internal sealed class SymlinkParagraphColumnPropagationController
    {
        public SymlinkParagraphColumnPropagationController(WebProject project)
        {
            _project = project;
        }

        public void PropagateDeletion(StoreInformation storeInformation, BeforeParagraphColumnInfo beforeParagraphColumnInfo)
        {
            // Only targets propagate deletion; deleting a symlink column leaves its target and the
            // other symlinks alone.
            if (!beforeParagraphColumnInfo.IsTarget)
                return;

            var symlinkParagraphColumnIDs = ParagraphColumnSymlinkHelper.GetParagraphColumnIDsThatPointToParagraphColumn(_project, beforeParagraphColumnInfo.ParagraphColumnID, false);

            MoreEnumerable.ForEach(symlinkParagraphColumnIDs, delegate(int symlinkParagraphColumnID)
            {
                var symlinkParagraphColumn = _project.ParagraphColumnManager.GetParagraphColumnByID(symlinkParagraphColumnID);

                // IDs whose column can no longer be loaded are skipped.
                if (symlinkParagraphColumn != null)
                {
                    // The recycler is notified before each Delete, and each deletion gets its own
                    // CloneAsEntryPoint(false) copy of the store information.
                    new Recycler.Controllers.Serializing.RecyclerItemDeletionNotifier(_project).NotifyAboutToDelete(symlinkParagraphColumn, false);
                    symlinkParagraphColumn.Delete(storeInformation.CloneAsEntryPoint(false));
                }
            });
        }

        public void PropagateStoreExisting(StoreInformation storeInformation, BeforeParagraphColumnInfo beforeParagraphColumnInfo)
        {
            var paragraphColumns = new List<WebParagraphColumn>();

            // A symlink gathers all columns pointing to its target, that is its siblings; a target
            // gathers the columns pointing to it. Example: column 7 linking to column 3 collects
            // the columns whose target is 3.
            if (beforeParagraphColumnInfo.IsSymlink)
            {
                paragraphColumns.AddRange(ParagraphColumnSymlinkHelper.GetParagraphColumnsThatPointToParagraphColumn(_project, beforeParagraphColumnInfo.TargetParagraphColumnID, true));
            }
            else if (beforeParagraphColumnInfo.IsTarget)
            {
                paragraphColumns.AddRange(ParagraphColumnSymlinkHelper.GetParagraphColumnsThatPointToParagraphColumn(_project, beforeParagraphColumnInfo.ParagraphColumnID, true));
            }

            if (paragraphColumns.Any())
            {
                // The column is reloaded by ID so the copy uses its stored state; if it is gone,
                // nothing is propagated.
                var paragraphcolumn = _project.ParagraphColumnManager.GetParagraphColumnByID(beforeParagraphColumnInfo.ParagraphColumnID);

                if (paragraphcolumn != null)
                {
                    var si = storeInformation.CloneAsEntryPoint(false);

                    var copyMode = paragraphcolumn.IsStandaloneTarget() ? SymlinkCopyMode.Content : SymlinkCopyMode.Content;

                    // The stored column is excluded by ID so it is never copied onto itself; each
                    // other column is stored again after CopyContent.
                    paragraphColumns.Where(delegate(WebParagraphColumn a)
                    {
                        return a.ID != paragraphcolumn.ID;
                    }).ForEach(delegate(WebParagraphColumn a)
                    {
                        ParagraphColumnSymlinkContentCopier.CopyContent(si, a, paragraphcolumn, copyMode);
                        a.Store(si);
                    });
                }
            }
        }

        private WebProject _project;
    }
}
