/*
 * Gives an article that lacks a container, a paragraph or a column the missing parent, creating
 * and storing each in the order container, paragraph, column. Each new object takes the article's
 * page, area and order position. The article itself is stored once, at the end, and only if
 * something was created.
 */
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Containers;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs
{
    internal static class WebParagraphHelper
    {
        /// <summary>
        /// Konvertiert einen Artikel.
        /// </summary>
        /// <param name="article">Artikel, welcher konvertiert werden soll.</param>
        public static void DoConvertArticle(WebArticle article)
        {
            // Records whether any parent ID was assigned, so the article is written once at the
            // end rather than after each step.
            bool changedPositions = false;

            // The container comes first because the new paragraph and column take their
            // ContainerID from the article.
            if (article.ContainerID <= 0)
            {
                WebContainer newContainer = new WebContainer(article.WebProject) { PageID = article.PageID, AreaName = article.AreaName, OrderPosition = article.OrderPosition };
                newContainer.Store(StoreInformation.All);
                article.ContainerID = newContainer.ID;
                changedPositions = true;
            }

            // Uses article.ContainerID, which may have just been set above. Store has filled
            // newParagraph.ID by the time it is read.
            if (article.ParagraphID <= 0)
            {
                WebParagraph newParagraph = new WebParagraph(article.WebProject) { PageID = article.PageID, AreaName = article.AreaName, ContainerID = article.ContainerID, OrderPosition = article.OrderPosition };
                newParagraph.Store(StoreInformation.All);
                article.ParagraphID = newParagraph.ID;
                changedPositions = true;
            }

            // The new column needs the ParagraphID set in the step before.
            if (article.ParagraphColumnID <= 0)
            {
                WebParagraphColumn newColumn = new WebParagraphColumn(article.WebProject) { ParagraphID = article.ParagraphID, PageID = article.PageID, AreaName = article.AreaName, ContainerID = article.ContainerID, OrderPosition = article.OrderPosition };
                newColumn.Store(StoreInformation.All);
                article.ParagraphColumnID = newColumn.ID;
                changedPositions = true;
            }

            // An article that already had all three IDs is left unstored.
            if (changedPositions)
            {
                article.Store(StoreInformation.All);
            }
        }
    }
}
