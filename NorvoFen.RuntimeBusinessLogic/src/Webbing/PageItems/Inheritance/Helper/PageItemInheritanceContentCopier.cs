/*
 * Copies page item content along inheritance links. The first overload places a ghost of a source
 * item on a destination page. It stores a new paragraph, then a paragraph column in that
 * paragraph, then a clone with reset identities that points to the effective inherited-from item.
 * It returns null instead when that page already holds such a ghost or is the source's own page.
 * The second overload overwrites an existing item's shared settings and its article or database
 * content from a source, then stores it. Each type mismatch throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Articles;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Databases;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Inheritance.DataAccess;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Inheritance.Helper
{
    //
    // Exposed on this level:
    // Used to create a copy of one page item on a named page.
    //
    public static class PageItemInheritanceContentCopier
    {
        //
        // Create clone Ghost
        //
        public static WebPageItem CopyContent(WebPage destinationPage, WebPageItem copyFromPageItem)
        {
            // This effective ID, not copyFromPageItem.ID, serves both as the duplicate check below
            // and as the clone's InheritedFromPageItemID, so the two always agree.
            var overridedInheritedFromPageItemID = PageItemInheritanceHelper.GetEffectiveInheritedFromPageItemID(copyFromPageItem);
            WebProject webProject = destinationPage.WebProject;

            bool hasGhostArticlesOnPage =
                new PageItemDataAccessHelper(webProject).HasGhostArticlesOnPage(destinationPage, overridedInheritedFromPageItemID);

            // Returns null when a ghost of this source is already on the page, or the page is the
            // source item's own; callers that ignore the result rely on that.
            if (!hasGhostArticlesOnPage && destinationPage.ID != copyFromPageItem.PageID)
            {
                WebParagraph newParagraph = new WebParagraph(webProject);
                newParagraph.Page = destinationPage;
                newParagraph.AreaName = copyFromPageItem.AreaName;
                // Taking the source paragraph's order position places the ghost at the same spot
                // in the area; copyFromPageItem.Paragraph must be non-null here.
                newParagraph.OrderPosition = copyFromPageItem.Paragraph.OrderPosition;

                // The paragraph is stored before the column and the clone are given it as their
                // parent.
                newParagraph.Store();

                WebParagraphColumn newParagraphColumn = new WebParagraphColumn(webProject);
                newParagraphColumn.Page = destinationPage;
                newParagraphColumn.Paragraph = newParagraph;
                newParagraphColumn.AreaName = copyFromPageItem.AreaName;

                newParagraphColumn.Store();

                // The clone takes every stored piece of information, then drops the source's ID,
                // unique value and object ID so it does not carry the source's identity when
                // stored.
                var clonedPageItem = (WebPageItem) copyFromPageItem.Clone(StoreInformation.All);
                clonedPageItem.ResetID();
                clonedPageItem.ResetUnique();
                clonedPageItem.ResetObjectID();
                
                // Flags the clone as inherited, points it at the effective source, and rehangs it
                // onto the new paragraph, column and destination page.
                clonedPageItem.UseInheritanceFromParent = true;
                clonedPageItem.InheritedFromPageItemID = overridedInheritedFromPageItemID;
                clonedPageItem.ParagraphColumn = newParagraphColumn;
                clonedPageItem.Paragraph = newParagraph;
                clonedPageItem.Page = destinationPage;

                clonedPageItem.Store();

                return clonedPageItem;
            }
            
            return null;
        }

        public static void CopyContent(WebPageItem destinationPageItem, WebPageItem copyFromPageItem)
        {
            if (destinationPageItem == null)
            {
                throw new ArgumentNullException("destinationPageItem");
            }

            if (copyFromPageItem == null)
            {
                throw new ArgumentNullException("copyFromPageItem");
            }

            // Shared settings are copied for every item type first. Store runs only at the end, so
            // a type mismatch below throws with these in-memory changes left unstored.
            destinationPageItem.Name = copyFromPageItem.Name;
            destinationPageItem.IsActive = copyFromPageItem.IsActive;
            destinationPageItem.ActiveBegin = copyFromPageItem.ActiveBegin;
            destinationPageItem.ActiveEnd = copyFromPageItem.ActiveEnd;
            destinationPageItem.AlwaysBuild = copyFromPageItem.AlwaysBuild;
            destinationPageItem.AssingDynamicSettings(copyFromPageItem.DynamicSettings);
            destinationPageItem.StyleName = copyFromPageItem.StyleName;

            var destinationArticle = destinationPageItem as WebArticle;
            var sourceArticle = copyFromPageItem as WebArticle;

            // The destination's type chooses the branch. An article destination needs an article
            // source; anything else must be a database on both sides.
            if (destinationArticle != null)
            {
                if (sourceArticle == null)
                {
                    throw new NullReferenceException("Article is copied from non-article.");
                }

                destinationArticle.ElementStyle = sourceArticle.ElementStyle;
                destinationArticle.AssignElementValues(sourceArticle.ElementValues);
                destinationArticle.Excerpt = sourceArticle.Excerpt;
                destinationArticle.ItemTemplateName = sourceArticle.ItemTemplateName;
            }
            else
            {
                var destinationDatabase = destinationPageItem as WebDatabase;
                var sourceDatabase = copyFromPageItem as WebDatabase;

                if (destinationDatabase == null)
                {
                    throw new NullReferenceException("Neither article nor database.");
                }
                
                if (sourceDatabase == null)
                {
                    throw new NullReferenceException("Neither article nor database.");
                }

                destinationDatabase.DatabaseStyle = sourceDatabase.DatabaseStyle;
                destinationDatabase.GridTemplateName = sourceDatabase.GridTemplateName;
                // Clearing before AddRange leaves the destination with exactly the source's item
                // entries, in the same order, rather than a merge of both lists.
                destinationDatabase.Items.Clear();
                destinationDatabase.Items.AddRange(sourceDatabase.Items);
            }

            destinationPageItem.Store();
        }
    }
}
