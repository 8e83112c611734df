/*
 * Brings each symlink paragraph column that points directly at a target column back in line with
 * that target. For each symlink, the column-level content is copied first. Then each target
 * article is paired with the symlink article whose TargetArticleID equals its ID: missing ones are
 * cloned in, and existing ones get their content recopied. Symlink articles whose target is no
 * longer in the target column are deleted. The caller's StoreInformation records which columns
 * have been processed, so each column is handled at most once, while all copies run under a cloned
 * StoreInformation configured for mass symlink operations.
 */
using System.Collections.Generic;
using System.Linq;
using MoreLinq;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Symlinks.Helper;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Symlinks;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Symlinks.Common;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns.Symlinks.Helper
{
    public static class ParagraphColumnSymlinkUpToDateEnsurer
    {
        /// <summary>
        /// Ensure that all symlinks referring to the specified paragraph column as their effective target get their content updated.
        /// </summary>
        /// <param name="symlinkTargetParagraphColumn"></param>
        /// <param name="storeInformation"></param>
        /// <param name="allowChangeCopyMode"></param>
        public static void EnsureSymlinksContentsUpToDateWithSymlinkTarget(WebParagraphColumn symlinkTargetParagraphColumn, StoreInformation storeInformation, bool allowChangeCopyMode)
        {
            // Read once before the loop and reused for every symlink; ArticleActiveMode.All
            // includes inactive articles.
            var symlinkTargetArticles = symlinkTargetParagraphColumn.GetArticles(ArticleActiveMode.All);
            // Passing false leaves out the target column itself, so only real symlinks are
            // updated.
            var symlinks = ParagraphColumnSymlinkHelper.GetParagraphColumnsThatPointToParagraphColumn(symlinkTargetParagraphColumn.WebProject, symlinkTargetParagraphColumn.ID, false);

            // The copies run under this clone, while the processed-column bookkeeping below still
            // goes to the caller's StoreInformation.
            var si = storeInformation.CloneAsEntryPoint(false);
            si.ConfigureForMassSymlinkOperations(storeInformation.SymlinkRelated.IsOrderPositionOrVisibilityOnly);
            // A change that touches only order position or visibility copies only
            // OrderPositionAndCo; any other change copies Everything.
            SymlinkCopyMode copyMode = si.SymlinkRelated.IsOrderPositionOrVisibilityOnly ? SymlinkCopyMode.OrderPositionAndCo : SymlinkCopyMode.Everything;

            symlinks.ForEach(symlinkColumn =>
            {
                // The check and the mark use the caller's StoreInformation, so a column already
                // handled earlier in the same operation is skipped.
                if (storeInformation.SymlinkRelated.WasParagraphColumnProcessed(symlinkColumn.ID))
                {
                    return;
                }

                storeInformation.SymlinkRelated.MarkParagraphColumnAsProcessed(symlinkColumn.ID);

                // With allowChangeCopyMode, the OrderPositionAndCo bits are cleared for the column
                // copy only. Everything loses those bits, and an order-only change is left as 0.
                var effectiveCopyMode = allowChangeCopyMode ? copyMode & ~SymlinkCopyMode.OrderPositionAndCo : copyMode;

                // Only the column copy uses the reduced mode; the article copies below keep the
                // full copyMode.
                ParagraphColumnSymlinkContentCopier.CopyContent(si, symlinkColumn, symlinkTargetParagraphColumn, effectiveCopyMode);

                // Read after CopyContent, so the list reflects the column as just updated.
                var symlinkColumnArticles = symlinkColumn.GetArticles(ArticleActiveMode.All);

                foreach (var symlinkTargetArticle in symlinkTargetArticles)
                {
                    var resultingSymlink = symlinkColumnArticles.FirstOrDefault(a => a.TargetArticleID == symlinkTargetArticle.ID);

                    // we need a fresh symlink
                    if (resultingSymlink == null)
                    {
                        // No symlink article for this target exists yet, so the target article is
                        // cloned into the symlink column together with its assets.
                        ArticleCloneController.CopyArticleToParagraphColumnIncludingAssets(symlinkTargetArticle, symlinkColumn, si, true);
                    }
                    else
                    {
                        // An existing symlink article gets the target's content again under the
                        // unreduced copyMode.
                        ArticleSymlinkContentCopier.CopyContent(si, resultingSymlink, symlinkTargetArticle, copyMode);
                    }
                }

                // here, we need to delete all symlink articles which we no longer need

                var symlinkColumnArticlesToDelete = new List<WebArticle>();

                // Iterates the list read before the clones above, so articles cloned just now are
                // not checked here.
                foreach (var article in symlinkColumnArticles)
                {
                    var symlinkTargetArticle = symlinkTargetArticles.FirstOrDefault(a => a.ID == article.TargetArticleID);

                    // an old symlink, which is no longer needed
                    if (symlinkTargetArticle == null)
                    {
                        // This symlink article's target is no longer in the target column.
                        symlinkColumnArticlesToDelete.Add(article);
                    }
                }

                // Deletion waits until the scan ends and runs under the cloned StoreInformation.
                symlinkColumnArticlesToDelete.ForEach(a => a.Delete(si));
            });
        }
    }
}
