/*
 * Copies page items together with their article images. CopyAndStoreDeepIncludingAssets copies
 * into an existing item through CopyAndStoreDeepFrom. CopyPageItemToParagraphColumnIncludingAssets
 * builds a fresh article or database item, clears the identifiers taken from the source, places
 * the item in the destination column and stores it. In both, images are copied only after the item
 * itself, and only when the source is an article.
 */
using System;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Base;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Common;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Databases;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Paragraphs;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Flavoring;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Articles
{
    public static class ArticleCloneController
    {
        public static void CopyAndStoreDeepIncludingAssets(WebPageItem destinationPageItem,
            WebPageItem sourcePageItem, WebPage destinationPage)
        {
            // A null destinationPage keeps the copy on the source item's page.
            destinationPageItem.CopyAndStoreDeepFrom(sourcePageItem, destinationPage ?? sourcePageItem.Page, StoreInformation.All);

            var sourceArticle = sourcePageItem as WebArticle;
            var destinationArticle = destinationPageItem as WebArticle;
            if (sourceArticle != null)
            {
                WebPageItemImageController.CopyArticleImages(sourceArticle,
                    destinationArticle);
            }
        }

        public static void CopyPageItemToParagraphColumnIncludingAssets(WebProject webProject, WebPageItem sourcePageItem, WebParagraphColumn destinationColumn)
        {
            WebPageItem destinationPageItem;
            // Only articles and databases can be copied this way; any other type throws before
            // anything is stored.
            switch (sourcePageItem.Type)
            {
                case PageItemType.Article:
                    destinationPageItem = new WebArticle(webProject);
                    break;
                case PageItemType.Database:
                    destinationPageItem = new WebDatabase(webProject);
                    break;
                default:
                    throw new Exception(string.Format("Unknown source page item type '{0}'.", sourcePageItem.Type));
            }
            destinationPageItem.CopyFrom(sourcePageItem, StoreInformation.All);
            // CopyFrom also brought over the source's identifiers; clearing them gives the stored
            // copy its own.
            destinationPageItem.ResetID();
            destinationPageItem.ResetUnique();
            destinationPageItem.ResetObjectID();
            // Creation date and creator are set to now and the current user instead of being kept
            // from the source.
            destinationPageItem.CreateDate = DateTime.Now;
            destinationPageItem.CreatorName = webProject.SettingsGeneral.CurrentUserSamName;
            // Placement comes from the destination column: its page, paragraph, column and area.
            destinationPageItem.PageID = destinationColumn.PageID;
            destinationPageItem.ParagraphColumnID = destinationColumn.ID;
            destinationPageItem.ParagraphID = destinationColumn.ParagraphID;
            destinationPageItem.AreaName = destinationColumn.AreaName;
            // The item is stored before its images are copied, so the destination article already
            // has its reset identifiers when CopyArticleImages runs.
            destinationPageItem.Store();

            var sourceArticle = sourcePageItem as WebArticle;
            var destinationArticle = destinationPageItem as WebArticle;
            if (sourceArticle != null)
            {
                WebPageItemImageController.CopyArticleImages(sourceArticle,
                                                             destinationArticle);
            }
        }
    }
}
