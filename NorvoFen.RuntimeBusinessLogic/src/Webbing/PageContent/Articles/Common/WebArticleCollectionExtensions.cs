/*
 * Sorts article lists by page position: each article's container, paragraph, column and own order
 * numbers form an ArticlePositionInfo, and those are compared.
 */
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Core;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Common;

public static class WebArticleCollectionExtensions
{
    public static void FullSort(this List<WebArticle> collection, bool descending = false)
    {
        if (collection == null || collection.Count <= 1)
            return;
        // Caches the position in Tag so each article's position is computed once per sort; any
        // existing Tag is replaced.
        foreach (WebArticle webArticle in collection)
        {
            webArticle.Tag = webArticle.GetPositionInfo();
        }

        // Multiplying by -1 reverses the comparison result for a descending sort.
        collection.Sort((x, y) => (descending ? -1 : 1) * ((ArticlePositionInfo)x.Tag).CompareTo((ArticlePositionInfo)y.Tag));
    }

    private static ArticlePositionInfo GetPositionInfo(this WebArticle article)
    {
        // An article without a container, paragraph or column gets 0 for that level, so it sorts
        // alongside articles whose parent at that level has order position 0.
        ArticlePositionInfo info = new ArticlePositionInfo
            {
                ItemPosition = article.OrderPosition,
                ItemParagraphPosition = article.Paragraph?.OrderPosition ?? 0,
                ItemColumnPosition = article.ParagraphColumn?.OrderPosition ?? 0,
                ItemContainerPosition = article.Container?.OrderPosition ?? 0
            };

        return info;
    }
}
