/*
 * Predicts how far deleting an article would cascade, without deleting anything. It checks each
 * level from the inside out: articles in the column, then columns in the paragraph, then
 * paragraphs in the container. It returns at the first level that still has more than one entry.
 */
using System.Linq;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Core;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Deletion
{
    public static class ArticleDeletionController
    {
        public static FutureArticleDeletionResult CalcResultOnFutureDeletion(WebArticle itemToDelete)
        {
            // Active and inactive articles are both counted. A null column gives null, which fails
            // the pattern below and falls through.
            var articlesAll = itemToDelete.ParagraphColumn?.GetArticles(ArticleActiveMode.All);

            if (articlesAll is { Count: > 1 })
            {
                return new FutureArticleDeletionResult { What = ArticleDeletionEffect.OnlyArticle };
            }

            var paragraphHandling = itemToDelete.Paragraph;
            var paragraphColumnCollectionHandling = paragraphHandling?.Columns;
            // Example: the column holds only this article and the paragraph has 2 columns, so the
            // result is AlsoColumn.
            if (paragraphColumnCollectionHandling is { Count: > 1 })
            {
                return new FutureArticleDeletionResult { What = ArticleDeletionEffect.AlsoColumn };
            }

            var paragraphCollectionHandling = paragraphHandling?.Container?.Paragraphs;
            if (paragraphCollectionHandling is { Count: > 1 })
            {
                return new FutureArticleDeletionResult { What = ArticleDeletionEffect.AlsoParagraph };
            }

            // This is reached when no level has more than one entry, and also when the paragraph
            // or container is null.
            return new FutureArticleDeletionResult { What = ArticleDeletionEffect.AlsoContainer };
        }
    }
}
