/*
 * Aligns the order positions of articles that are symlinks with those of their target articles
 * inside one target column.
 */
using System.Linq;
using MoreLinq;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Symlinks.Helper;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns.Symlinks.Helper
{
    internal sealed class ParagraphColumnSymlinkChildrenSorter
    {
        public ParagraphColumnSymlinkChildrenSorter(WebProject project)
        {
            _project = project;
        }

        public void SortChildren(WebParagraphColumn symlinkTargetColumn, StoreInformation storeInformation)
        {
            // Articles of every active mode are included, so inactive ones are aligned too.
            symlinkTargetColumn.GetArticles(Articles.Common.ArticleActiveMode.All).ForEach(delegate(Articles.Core.WebArticle child)
            {
                MoreLinq.MoreEnumerable.ForEach(ArticleSymlinkHelper.GetArticlesThatPointToArticle(_project, child.ID, false), delegate(Articles.Core.WebArticle symlink)
                {
                    // Only differing positions are written: a target article at 3 and a symlink at
                    // 5 sets the symlink to 3 and stores it; a symlink already at 3 is left alone
                    // and not stored.
                    if (symlink.OrderPosition != child.OrderPosition)
                    {
                        symlink.OrderPosition = child.OrderPosition;
                        // Only the order position is stored, in forced asynchronous mode, with the
                        // caller's store information.
                        symlink.StoreOrderPosition(new ZetaAsync.OrderPositionStoreInformation {
                            AsynchronousMode = ZetaAsync.AsynchronousMode.Force, StoreInformation = storeInformation
                        });
                    }
                });
            });
        }

        private WebProject _project;
    }
}
