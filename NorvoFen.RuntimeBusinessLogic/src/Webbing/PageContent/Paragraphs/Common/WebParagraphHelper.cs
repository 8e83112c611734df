/*
 * Gives an article the container, paragraph and column it lacks, treating any ID of 0 or less as
 * missing.
 */
using NorvoFen.RuntimeBase.Model;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Containers.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns.Core;


namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.Common
{
    internal static class WebParagraphHelper
    {
        /// <summary>
        /// Levels are built top-down and each is stored at once, so its ID exists before the next
        /// level copies it from the article. Example: with ContainerID 7 and ParagraphID 0,
        /// container 7 is kept and a new paragraph is created in it; if ParagraphColumnID is also
        /// unset, a new column goes into that paragraph. Each new item takes the article's page,
        /// area and OrderPosition.
        /// </summary>
        public static void DoConvertArticle(WebArticle article)
        {
            var changed = false;
            if(article.ContainerID<=0)
            {
                //CONTAINER
                var container = new WebContainer(article.WebProject)
                {
                    PageID=article.PageID,
                    AreaName=article.AreaName,
                    OrderPosition=article.OrderPosition
                };
                container.Store(StoreInformation.All);
                article.ContainerID=container.ID;
                changed=true;
            }
            if(article.ParagraphID<=0)
            {
                //PARAGRAPH
                var paragraph = new WebParagraph(article.WebProject)
                {
                    PageID=article.PageID,
                    AreaName=article.AreaName,
                    ContainerID=article.ContainerID,
                    OrderPosition=article.OrderPosition,
                };
                paragraph.Store(StoreInformation.All);
                article.ParagraphID=paragraph.ID;
                changed=true;
            }
            if(article.ParagraphColumnID<=0)
            {
                //COLUMN
                WebParagraphColumn column = new(article.WebProject)
                {
                    ParagraphID=article.ParagraphID,
                    PageID=article.PageID,
                    AreaName=article.AreaName,
                    ContainerID=article.ContainerID,
                    OrderPosition=article.OrderPosition
                };
                column.Store(StoreInformation.All);
                article.ParagraphColumnID=column.ID;
                changed=true;
            }
            //STORE THE ARTICLE
            if(changed) article.Store(StoreInformation.All);
        }
    }
}
