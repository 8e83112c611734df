/*
 * Copies a newly stored plain article into each paragraph column that symlinks to the article's
 * column, which must itself be a symlink target. One entry-point store context is derived and
 * shared by every clone, every deep copy and the closing sort of the target column's children.
 */
using System;
using MoreLinq;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns.Symlinks.Helper;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Symlinks.Helper
{
    /// <summary>
    ///   Klont neuen Artikel als Symlink in eine bestehende Spalte,
    ///   die auf ein Symlink-Ziel zeigt.
    /// </summary>
    internal sealed class ArticleNewSymlinkInExistingColumnCloner
    {
        #region fields

        /// <summary>
        ///   Das aktuelle Projekt.
        /// </summary>
        private readonly Projects.WebProject _project;

        #endregion

        #region constructor(project)

        public ArticleNewSymlinkInExistingColumnCloner(Projects.WebProject project)
        {
            _project = project;
        }

        #endregion

        #region methods

        /// <summary>
        /// Callers must pass an article that is neither symlink nor target, inside a column that is
        /// a target. Any broken precondition throws ArgumentException before anything is stored.
        /// </summary>
        public void CloneArticleToSymlinkColumns(
            StoreInformation storeInformation,
            WebArticle articleAsSymlinkTarget,
            WebParagraphColumn parentColumn)
        {
            if (articleAsSymlinkTarget.IsSymlink)
            {
                throw new ArgumentException(String.Format(
                    "Artikel {0} ist unerwartet ein Symlink.", articleAsSymlinkTarget.ID));
            }
            if (articleAsSymlinkTarget.IsTarget)
            {
                throw new ArgumentException(String.Format(
                    "Artikel {0} ist unerwartet ein Symlink-Ziel.", articleAsSymlinkTarget.ID));
            }
            if (!parentColumn.IsTarget)
            {
                throw new ArgumentException(String.Format(
                    "Übergeordnete Spalte {0} von Artikel {1} ist unerwartet kein Symlink-Ziel.",
                    parentColumn.ID, articleAsSymlinkTarget.ID));
            }
            // Derived once outside the loop, so all copies and the sort below run under the same
            // entry-point context.
            var storeInformationEntryPoint = storeInformation.CloneAsEntryPoint(false);
            ParagraphColumnSymlinkHelper.GetParagraphColumnIDsThatPointToParagraphColumn(
                    _project, parentColumn.ID, false)
                .ForEach(symlinkParagraphColumnID =>
                {
                    var targetColumn = _project.ParagraphColumnManager
                        .GetParagraphColumnByID(symlinkParagraphColumnID);
                    // A column ID that no longer resolves gives a null column and thus a null
                    // page; whether that is accepted is left to CanAddArticleToPage.
                    var targetPage = targetColumn?.Page;
                    if (SymlinkArticleCopyController.CanAddArticleToPage(
                        articleAsSymlinkTarget, targetPage))
                    {
                        // Den Artikel kopieren und in die definierte Spalte einfügen.
                        var clonedArticle = articleAsSymlinkTarget.Clone(storeInformationEntryPoint, _project);
                        // The fresh clone and the original are both handed over, with the
                        // destination page and column, for a deep copy that includes assets.
                        ArticleCloneController.CopyAndStoreDeepIncludingAssets(
                            clonedArticle, articleAsSymlinkTarget, targetPage, targetColumn,
							storeInformationEntryPoint, true);
                    }
                });
            // Runs once after every symlinked column has been handled, not once per copy.
            new ParagraphColumnSymlinkChildrenSorter(_project)
                .SortChildren(parentColumn, storeInformationEntryPoint);
        }

        #endregion
    }
}
