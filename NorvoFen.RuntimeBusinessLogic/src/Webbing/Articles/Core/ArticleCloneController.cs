/*
 * Two static helpers copy one article into another place, with StoreInformation.All selecting what
 * is copied. One deep-copies into an existing destination article on a given page. The other
 * builds a new article in the project and files it under a paragraph column.
 */
using System;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.Articles.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Paragraphs;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Articles.Core
{
    public static class ArticleCloneController
    {
        public static void CopyAndStoreDeepIncludingAssets(WebArticle destinationArticle, WebArticle sourceArticle, WebPage destinationPage)
        {
            // A null destinationPage makes the copy land on the source article's own page.
            destinationArticle.CopyAndStoreDeepFrom(sourceArticle, destinationPage ?? sourceArticle.Page, StoreInformation.All);
        }

        public static void CopyPageItemToParagraphColumnIncludingAssets(WebProject webProject, WebArticle sourceArticle, WebParagraphColumn destinationColumn)
        {
            var article = new WebArticle(webProject);
            article.CopyFrom(sourceArticle, StoreInformation.All);
            // The copy starts with the source's ID, unique and object identifiers, so all three
            // are reset before the article is placed and stored.
            article.ResetID();
            article.ResetUnique();
            article.ResetObjectID();

            article.CreateDate = DateTime.Now;
            article.CreatorName = webProject.SettingsGeneral.CurrentUserSamName;

            // Page, paragraph, column and area all come from the destination column, so the stored
            // article sits in that column.
            article.PageID = destinationColumn.PageID;
            article.ParagraphColumnID = destinationColumn.ID;
            article.ParagraphID = destinationColumn.ParagraphID;
            article.AreaName = destinationColumn.AreaName;
            article.Store();
        }
    }
}
