/*
 * Copies page-item content for inheritance in two ways. The first overload plants a new inherited
 * copy of an item on another page, inside a newly stored paragraph and column. The second
 * overwrites an existing item's general settings and its article or database content from a source
 * item, then stores it. The propagation controller uses the first to push items down the page tree
 * and the second to resync existing ghost items with their source.
 */
using System;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Base;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Articles;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Common;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Databases;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Inheritance.DataAccess;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Paragraphs;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Inheritance.Helper
{
    public static class PageItemInheritanceContentCopier
    {
        /// <summary>
        /// Creates a new paragraph, a column and a cloned item on destinationPage that inherit from
        /// the effective root ID. Returns null and changes nothing if the page already has a ghost
        /// for that root, or is the source item's own page.
        /// </summary>
        public static WebPageItem CopyContent(WebPage destinationPage, WebPageItem copyFromPageItem)
        {
            // One ID drives both the ghost check below and the new item's InheritedFromPageItemID.
            // So a second call for the same root on the same page is turned away by that check and
            // creates nothing.
            int inheritedID = PageItemInheritanceHelper.GetEffectiveInheritedFromPageItemID(copyFromPageItem);

            WebProject webProject = destinationPage.WebProject;
            PageItemDataAccessHelper pageItemDataAccessHelper = new PageItemDataAccessHelper(webProject);
            if (destinationPage.ID != copyFromPageItem.PageID && !pageItemDataAccessHelper.HasGhostArticlesOnPage(destinationPage, inheritedID))
            {
                WebParagraph paragraph = new WebParagraph(webProject)
                {
                    Page = destinationPage,
                    AreaName = copyFromPageItem.AreaName,
                    OrderPosition = copyFromPageItem.Paragraph.OrderPosition
                };
                // Paragraph, column and item are stored in that order, each after the object it
                // references has been stored.
                paragraph.Store();

                WebParagraphColumn paragraphColumn = new WebParagraphColumn(webProject)
                {
                    Page = destinationPage,
                    Paragraph = paragraph,
                    AreaName = copyFromPageItem.AreaName,
                };
                paragraphColumn.Store();

                // The clone carries all of the source's stored information, including its
                // identity. The three Reset calls clear the ID, unique value and object ID so that
                // the clone does not carry the source item's identity.
                WebPageItem newInheritedPageItem = (WebPageItem)copyFromPageItem.Clone(StoreInformation.All);
                newInheritedPageItem.ResetID();
                newInheritedPageItem.ResetUnique();
                newInheritedPageItem.ResetObjectID();
                // These lines mark the clone as following its parent with the resolved root ID.
                // They then move it off the source's page, paragraph and column onto the ones just
                // created.
                newInheritedPageItem.UseInheritanceFromParent = true;
                newInheritedPageItem.InheritedFromPageItemID = inheritedID;
                newInheritedPageItem.ParagraphColumn = paragraphColumn;
                newInheritedPageItem.Paragraph = paragraph;
                newInheritedPageItem.Page = destinationPage;
                newInheritedPageItem.Store();

                return newInheritedPageItem;
            }

            // Null signals that nothing was created. The controller in this document discards the
            // result either way.
            return null;
        }

        /// <summary>
        /// Overwrites destinationPageItem in place from copyFromPageItem, then stores it. The
        /// destination's identity, page, paragraph and inheritance links are not assigned here.
        /// Both items must be of the same kind: an article destination needs an article source, and
        /// any other destination must be a database with a database source. Otherwise a
        /// NullReferenceException is thrown.
        /// </summary>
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

            // 1. copy all basic stuff (if no exception appears)

            destinationPageItem.Name = copyFromPageItem.Name;
            // The general fields are copied before the kind check. So if a mismatch throws further
            // down, the in-memory destination already holds these values, but Store has not been
            // called.
            destinationPageItem.IsActive = copyFromPageItem.IsActive;
            destinationPageItem.ActiveBegin = copyFromPageItem.ActiveBegin;
            destinationPageItem.ActiveEnd = copyFromPageItem.ActiveEnd;
            destinationPageItem.AlwaysBuild = copyFromPageItem.AlwaysBuild;
            destinationPageItem.AssingDynamicSettings(copyFromPageItem.DynamicSettings);
            destinationPageItem.StyleName = copyFromPageItem.StyleName;

            // 2. copy content-specific (article/database) parameters

            WebArticle destinationArticle = destinationPageItem as WebArticle;
            WebArticle copyFromArticle = copyFromPageItem as WebArticle;
            if (destinationArticle != null)
            {
                if (copyFromArticle == null)
                {
                    throw new NullReferenceException("Article is copied from non-article.");
                }

                destinationArticle.ElementStyle = copyFromArticle.ElementStyle;
                destinationArticle.AssignElementValues(copyFromArticle.ElementValues);
                destinationArticle.Excerpt = copyFromArticle.Excerpt;
                destinationArticle.ItemTemplateName = copyFromArticle.ItemTemplateName;
            }
            else
            {
                WebDatabase destinationDatabase = destinationPageItem as WebDatabase;
                WebDatabase copyFromDatabase = copyFromPageItem as WebDatabase;
                if (destinationDatabase == null)
                {
                    throw new NullReferenceException("Neither article nor database.");
                }
                if (copyFromDatabase == null)
                {
                    throw new NullReferenceException("Neither article nor database.");
                }

                destinationDatabase.DatabaseStyle = copyFromDatabase.DatabaseStyle;
                destinationDatabase.GridTemplateName = copyFromDatabase.GridTemplateName;
                // Clearing first makes the destination end with exactly the source's item list.
                // AddRange alone would append to the items already there.
                destinationDatabase.Items.Clear();
                destinationDatabase.Items.AddRange(copyFromDatabase.Items);
            }

            // 3. store the page item

            destinationPageItem.Store();
        }
    }
}
