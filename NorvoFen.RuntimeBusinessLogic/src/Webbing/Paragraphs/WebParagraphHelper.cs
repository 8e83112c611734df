/*
 * Gives an article a new paragraph and paragraph column where it lacks them, links their IDs to
 * it, then stores the article if anything changed.
 */
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.Articles.Core;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Paragraphs
{
static class WebParagraphHelper
    {
    public static void DoConvertArticle(WebArticle article)
        {
        bool wasChanged = false;
        // An ID of zero or less means no paragraph is linked; the new one copies the article's
        // page, area and position.
        if (article.ParagraphID <= 0)
            {
            WebParagraph paragraph = new WebParagraph(article.WebProject)
                {
                PageID = article.PageID,
                AreaName = article.AreaName,
                OrderPosition = article.OrderPosition
                };
            paragraph.Store(StoreInformation.All);
            article.ParagraphID = paragraph.ID;
            wasChanged = true;
            }
        if (article.ParagraphColumnID <= 0)
            {
            // This runs after the paragraph step, so ParagraphID is already set, whether new or
            // existing.
            WebParagraphColumn column = new WebParagraphColumn(article.WebProject)
                {
                ParagraphID = article.ParagraphID,
                PageID = article.PageID,
                AreaName = article.AreaName,
                OrderPosition = article.OrderPosition
                };
            column.Store(StoreInformation.All);
            article.ParagraphColumnID = column.ID;
            wasChanged = true;
            }
        // An article that already had both links is not stored again.
        if (wasChanged)
            {
            article.Store(StoreInformation.All);
            }
        }
    }
}
