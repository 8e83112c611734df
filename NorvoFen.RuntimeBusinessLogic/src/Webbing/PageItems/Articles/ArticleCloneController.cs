/*
 * Copies page items together with their image assets, either deeply into an existing destination
 * item or as a new article placed in a paragraph column. In both paths the item data is copied
 * first and article images are copied afterwards through WebPageItemImageController.
 */
using System;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Databases;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Articles
{
    public static class ArticleCloneController
    {
        #region Methoden (2)

        public static void CopyAndStoreDeepIncludingAssets(
            WebPageItem destinationPageItem,
            WebPageItem sourcePageItem, WebPage destinationPage)
        {
            // Without a destination page, the copy stays on the source item's page.
            destinationPageItem.CopyAndStoreDeepFrom(sourcePageItem, destinationPage ?? sourcePageItem.Page, StoreInformation.All);

            var sourceArticle = sourcePageItem as WebArticle;
            var destinationArticle = destinationPageItem as WebArticle;
            // Images are copied only when the source is an article.
            if (sourceArticle != null)
                WebPageItemImageController.CopyArticleImages(
                    sourceArticle, destinationArticle);
        }

        /// <summary>
        /// Copies a page item into a column as a new item. Only article items can be
        /// copied; any other type throws.
        /// </summary>
        public static void CopyPageItemToParagraphColumnIncludingAssets(
            WebProject webProject,
            WebPageItem sourcePageItem,
            WebParagraphColumn destinationColumn)
        {
		    WebPageItem destinationPageItem;
    		
		    // Only articles have a destination type here; any other type throws before anything is
		    // copied or stored.
		    switch (sourcePageItem.Type)
		    {
		    case PageItemType.Article:
			    destinationPageItem = new WebArticle(webProject);
			    break;
		    default:
			    throw new Exception(string.Format("Unknown source page item type '{0}'.",
				    sourcePageItem.Type));
		    }
    		
		    destinationPageItem.CopyFrom(sourcePageItem, StoreInformation.All);
		    // The identifiers copied from the source are cleared so the new item is stored
		    // separately rather than as the source.
		    destinationPageItem.ResetID();
		    destinationPageItem.ResetUnique();
		    destinationPageItem.ResetObjectID();

		    // Creation time and creator describe this copy, not the source.
		    destinationPageItem.CreateDate = DateTime.Now;
		    destinationPageItem.CreatorName = webProject.SettingsGeneral.CurrentUserSamName;
		    // Placement comes entirely from the destination column, so the item lands on that
		    // column's page, paragraph and area.
		    destinationPageItem.PageID = destinationColumn.PageID;
		    destinationPageItem.ParagraphColumnID = destinationColumn.ID;
		    destinationPageItem.ParagraphID = destinationColumn.ParagraphID;
		    destinationPageItem.AreaName = destinationColumn.AreaName;
		    destinationPageItem.Store();

            // Images are copied after Store, once the new article exists.
            var sourceArticle = sourcePageItem as WebArticle;
            var destinationArticle = destinationPageItem as WebArticle;
            if (sourceArticle != null)
                WebPageItemImageController.CopyArticleImages(
                    sourceArticle, destinationArticle);
        }
        
        #endregion Methoden (2)
    }
}
