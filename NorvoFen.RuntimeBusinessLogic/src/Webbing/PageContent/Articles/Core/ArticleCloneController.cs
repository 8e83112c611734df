/*
 * Copies an article in full into a destination page and paragraph column. When the source article
 * belongs to a project whose location differs from the destination's, its images and files are
 * copied too. CopyArticleToParagraphColumnIncludingAssets creates a new article for the column's
 * project and runs the deep copy through CopyAndStoreDeepIncludingAssets. Only after that does it
 * set the column's page, container, paragraph, column IDs and area name, and then store the
 * article.
 */
using System;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Core
{
    public static class ArticleCloneController
    {
        public static void CopyAndStoreDeepIncludingAssets(
            WebArticle destinationArticle, 
            WebArticle sourceArticle,
            WebPage destinationPage,
            WebParagraphColumn destinationColumn,
            StoreInformation storeInformation,
            bool asSymlink)
        {
            // An explicit destination page wins; otherwise the source article's page is used. If
            // both are missing, including when the source article itself is null, the exception
            // below is thrown.
            var destPage = destinationPage ?? sourceArticle?.Page;
            if (destPage == null)
            {
                throw new Exception("Zielseite für Kopieren ist NULL.");
            }

            // The resolved page is passed here, so a caller that gives no destination page still
            // copies onto the source article's page.
            destinationArticle.CopyAndStoreDeepFrom(sourceArticle, destPage, destinationColumn, storeInformation, asSymlink);

            // Assets are copied only when IsSameLocation reports different locations. A null
            // source article skips this step entirely.
            if (sourceArticle != null && !sourceArticle.WebProject.IsSameLocation(destinationArticle.WebProject))
            {
                // Copy images and files from original project assets folders to this project assets folders
                WebArticleImageController.CopyArticleImagesFromOtherProject(storeInformation, sourceArticle, destinationArticle);
                WebArticleFileController.CopyArticleFilesFromOtherProject(storeInformation, sourceArticle, destinationArticle);
            }
        }

        /// <summary>
        /// Clones the article provided as sourceArticle to the destination paragraph column. You may want to use sql transactions.
        /// </summary>
        public static void CopyArticleToParagraphColumnIncludingAssets(
            WebArticle sourceArticle, 
            WebParagraphColumn destinationColumn,
            StoreInformation storeInformation,
            bool asSymlink)
        {
            // The new article is bound to the destination column's project, so the location check
            // in CopyAndStoreDeepIncludingAssets compares the source project against this project.
            var articleNew = new WebArticle(destinationColumn.WebProject);
            CopyAndStoreDeepIncludingAssets(articleNew, sourceArticle, destinationColumn.Page, destinationColumn, storeInformation, asSymlink);
            // These placement values are assigned after the deep copy, so they override whatever
            // the copy put there. Store below persists them.
            articleNew.PageID = destinationColumn.PageID;
            articleNew.ContainerID = destinationColumn.ContainerID;
            articleNew.ParagraphColumnID = destinationColumn.ID;
            articleNew.ParagraphID = destinationColumn.ParagraphID;
            articleNew.AreaName = destinationColumn.AreaName;
            articleNew.Store(storeInformation);
        }
    }
}
