/*
 * When a new plain column is added to a paragraph that other paragraphs point to as symlinks,
 * copies that column into each of those symlink paragraphs and then sorts the children of the
 * target paragraph. The checks up front reject columns that already are symlinks or targets, and
 * parents that are not targets. One cloned store information is shared by every copy and by the
 * final sort.
 */
using System;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.Symlinks.Helper;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns.Symlinks.Helper
{
    internal sealed class ParagraphColumnNewSymlinkInExistingParagraphCloner
    {
        public ParagraphColumnNewSymlinkInExistingParagraphCloner(WebProject project)
        {
            _project = project;
        }

        /// <summary>
        /// Existierende Paragraphen prüfen ob neue symlink-ParagraphColumn in vorhandenen symlink-Paragraphen existieren. Sind diese nicht vorhanden neu spawnen.
        /// </summary>
        public void CloneParagraphColumnToSymlinkParagraphs(StoreInformation storeInformation, WebParagraphColumn columnAsSymlinkTarget, WebParagraph parentParagraph)
        {
            if (columnAsSymlinkTarget.IsSymlink)
            {
                throw new ArgumentException(string.Format("Spalte {0} ist unerwartet ein Symlink.", columnAsSymlinkTarget.ID));
            }

            if (columnAsSymlinkTarget.IsTarget)
            {
                throw new ArgumentException(string.Format("Spalte {0} ist unerwartet ein Symlink-Ziel.", columnAsSymlinkTarget.ID));
            }

            if (!parentParagraph.IsTarget)
            {
                throw new ArgumentException(string.Format("Übergeordnete Reihe {0} von Spalte {1} ist unerwartet kein Symlink-Ziel.", parentParagraph.ID, columnAsSymlinkTarget.ID));
            }

            var si = storeInformation.CloneAsEntryPoint(false);

            MoreLinq.MoreEnumerable.ForEach(ParagraphSymlinkHelper.GetParagraphIDsThatPointToParagraph(_project, parentParagraph.ID, false), delegate(int symlinkParagraphID)
            {
                var symlinkParagraph = _project.ParagraphManager.GetParagraphByID(symlinkParagraphID);
                var symlinkPage = symlinkParagraph?.Page;

                // A symlink paragraph whose page is refused by CanAddParagraphColumnToPage gets no
                // copy and is skipped without an error.
                if (SymlinkParagraphColumnCopyController.CanAddParagraphColumnToPage(columnAsSymlinkTarget, symlinkPage))
                {
                    // A clone of the column made with the shared si is deep-copied, assets
                    // included, onto the symlink page and paragraph.
                    ParagraphColumnCloneController.CopyAndStoreDeepIncludingAssets(columnAsSymlinkTarget.Clone(si, _project), columnAsSymlinkTarget, symlinkPage, symlinkParagraph, si, true);
                }
            });

            // Runs once after the loop, on the target paragraph, so it sees every copy made above.
            new ParagraphSymlinkChildrenSorter(_project).SortChildren(parentParagraph, si);
        }

        private WebProject _project;
    }
}
