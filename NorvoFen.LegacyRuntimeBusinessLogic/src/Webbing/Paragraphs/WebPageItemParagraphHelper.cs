/*
 * Contains helpers for ordering within a paragraph column or a page. The first splits a column's
 * items around a given item. The second renumbers a list of paragraphs to consecutive positions,
 * storing only those that changed, and makes sure the new paragraph is stored once.
 */
using System;
using ZetaAsync;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Base;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Common;

// ReSharper disable once CheckNamespace

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Paragraphs
{
    /// <summary>
    /// WebPageItemParagraphHelper
    /// </summary>
    public static class WebPageItemParagraphHelper
    {
        /// <summary>
        /// GetArticlesBeforeAndAfterInColumn
        /// </summary>
        /// <param name="currentArticle"></param>
        /// <param name="articlesBefore"></param>
        /// <param name="articlesAfter"></param>
        public static void GetArticlesBeforeAndAfterInColumn(
            WebPageItem currentArticle,
            ref WebPageItemCollection articlesBefore,
            ref WebPageItemCollection articlesAfter)
        {
            if (currentArticle == null)
            {
                throw new ArgumentNullException("currentArticle");
            }

            // Uses every item in the column, active or inactive, in the order the column returns
            // them. Both ref collections must already exist, as items are appended to them.
            WebPageItemCollection allItems = currentArticle.ParagraphColumn.GetPageItems(PageItemRetrieveActiveMode.ActiveAndInactive);
            bool beforeMode = true;
            foreach (WebPageItem item in allItems)
            {
                if (item.ID != currentArticle.ID)
                {
                    if (beforeMode)
                    {
                        articlesBefore.Add(item);
                    }
                    else
                    {
                        articlesAfter.Add(item);
                    }
                }
                else
                {
                    // Items are matched by ID. Example: for items A, B, C with B current, A goes
                    // to before and C to after. If the current item is not found, every item goes
                    // to before.
                    beforeMode = false;
                }
            }
        }

        /// <summary>
        /// EnsureParagraphsOrderPositionForNewParagraph
        /// </summary>
        /// <param name="paragraphs"></param>
        /// <param name="newParagraph"></param>
        public static void EnsureParagraphsOrderPositionForNewParagraph(WebParagraphCollection paragraphs, WebParagraph newParagraph)
        {
            bool selfStored = false;
            // Positions are reassigned as 0, 1, 2... in the collection's order.
            int position = 0;
            paragraphs.ForEach(
                                delegate(WebParagraph x)
                                {
                                    // Only paragraphs whose position changes are written. Example:
                                    // positions 0, 2, 5 become 0, 1, 2, so the second and third
                                    // are stored.
                                    if (x.OrderPosition != position)
                                    {
                                        x.OrderPosition = position;

                                        if (x.ID == newParagraph.ID)
                                        {
                                            selfStored = true;
                                            newParagraph.Store();
                                        }
                                        else
                                        {
                                            // Changed paragraphs other than the new one store only
                                            // their order position, with no callback or store
                                            // information.
                                            x.StoreOrderPosition(null, AsynchronousMode.Silent, null);
                                        }
                                    }

                                    position++;
                                });

            // The new paragraph is stored in full exactly once: inside the loop if its position
            // changed, or here if it did not, so its other fields are saved either way.
            if (!selfStored)
            {
                newParagraph.Store();
            }
        }
    }
}
