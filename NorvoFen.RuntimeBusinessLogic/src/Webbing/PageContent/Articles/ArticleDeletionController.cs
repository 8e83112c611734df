/*
 * Predicts, without deleting anything, how far deleting an article will reach up the page
 * structure. It looks at the article's column, then its paragraph, then the paragraph's container,
 * and stops at the first level that holds more than one entry; the result names that level.
 */
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Core;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles
{
    public static class ArticleDeletionController
    {
        public static FutureArticleDeletionResult CalcResultOnFutureDeletion(WebArticle itemToDelete)
        {
            // Mode All counts inactive articles too, so inactive siblings in the same column still
            // keep the deletion at article level.
            var list = itemToDelete.ParagraphColumn?.GetArticles(Common.ArticleActiveMode.All);

            if (list != null && list.Count > 1)
            {
                return new FutureArticleDeletionResult
                {
                    What = ArticleDeletionEffect.OnlyArticle
                };
            }

            var paragraph = itemToDelete.Paragraph;

            var pColumns = paragraph?.Columns;

            if (pColumns != null && pColumns.Count > 1)
            {
                return new FutureArticleDeletionResult
                {
                    What = ArticleDeletionEffect.AlsoColumn
                };

            }

            var pCollection = paragraph?.Container?.Paragraphs;

            if (pCollection != null && pCollection.Count > 1)
            {
                return new FutureArticleDeletionResult
                {
                    What = ArticleDeletionEffect.AlsoParagraph
                };

            }


            // Also reached when the column, paragraph or container is null, since every null check
            // above falls through to here.
            return new FutureArticleDeletionResult
            {
                What = ArticleDeletionEffect.AlsoContainer
            };
        }
    }
}
