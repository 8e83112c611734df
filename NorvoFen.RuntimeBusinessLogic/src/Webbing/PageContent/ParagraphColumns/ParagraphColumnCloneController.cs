/*
 * Clones a stored paragraph column, with all of its articles and their assets, either onto a page
 * or into a paragraph. Each path copies every stored field from the source, then clears the
 * identity through ResetID and ResetUnique so the clone is saved as a new record. It then points
 * the clone at its new parent and stores it. Only after that are the source's articles copied one
 * at a time into the saved clone.
 */
using HtmlAgilityPack;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns
{
    public static class ParagraphColumnCloneController
    {
        public static WebParagraphColumn CopyParagraphColumnToPage(WebParagraphColumn sourceColumn, WebPage destinationPage)
        {
            WebParagraphColumn columnClonat = new WebParagraphColumn(destinationPage.WebProject);
            // CopyFrom also copies the source's parent fields, so any field that is not
            // overwritten below keeps the source's value.
            columnClonat.CopyFrom(sourceColumn, StoreInformation.All);
            columnClonat.ResetID();
            columnClonat.ResetUnique();
            // Only PageID is retargeted here; AreaName, ContainerID and ParagraphID stay as copied
            // from the source column.
            columnClonat.PageID = destinationPage.ID;
            columnClonat.Store(null);

            // All includes inactive articles, so the clone carries over every article regardless
            // of its state.
            foreach (Articles.Core.WebArticle article in sourceColumn.GetArticles(ArticleActiveMode.All))
            {
                ArticleCloneController.CopyArticleToParagraphColumnIncludingAssets(article, columnClonat);
            }

            return columnClonat;
        }

        public static void CopyParagraphColumnToParagraph(WebParagraphColumn sourceColumn, WebParagraph destinationParagraph)
        {
            WebParagraphColumn columnClonat = new WebParagraphColumn(destinationParagraph.WebProject);
            columnClonat.CopyFrom(sourceColumn, StoreInformation.All);
            columnClonat.ResetID();
            columnClonat.ResetUnique();
            // Takes every parent field from the destination paragraph, so the clone sits in the
            // same area, page and container as that paragraph. Unlike the page variant, this
            // method does not return the clone.
            columnClonat.AreaName = destinationParagraph.AreaName;
            columnClonat.PageID = destinationParagraph.PageID;
            columnClonat.ContainerID = destinationParagraph.ContainerID;
            columnClonat.ParagraphID = destinationParagraph.ID;
            columnClonat.Store(null);

            foreach (Articles.Core.WebArticle article in sourceColumn.GetArticles(ArticleActiveMode.All))
            {
                ArticleCloneController.CopyArticleToParagraphColumnIncludingAssets(article, columnClonat);
            }
        }
    }
}
