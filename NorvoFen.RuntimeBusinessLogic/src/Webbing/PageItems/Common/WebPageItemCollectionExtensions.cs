/*
 * Sorts page items by a position record cached in each item's Tag. FullSort fills Tag through
 * GetPositionInfo for items that lack such a record, then sorts with the record's CompareTo,
 * negated for descending order. A record already in Tag is reused, so position changes made after
 * it was stored are not seen until Tag is cleared.
 */
using System;
using PageItemPositionInfo = NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Common.ArticlePositionInfo;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Common {

    public static class WebPageItemCollectionExtensions {
        public static WebPageItemCollection FullSort(this WebPageItemCollection collection, bool descending = false) {

            // Null collections and collections with a single item are returned unchanged, and no
            // Tag is written.
            if (collection != null && collection.Count > 1) {
                PageItemPositionInfo ppiTag = null;
                foreach (WebPageItem webPageItem in collection) {
                    ppiTag = webPageItem.Tag as PageItemPositionInfo;
                    if (ppiTag == null) {
                        // Any other object held in Tag is replaced here, since the cast above gave
                        // null for it.
                        webPageItem.Tag = webPageItem.GetPositionInfo(); 
                    }
                }

                collection.Sort((x, y) => {
                          return (descending ? -1 : 1) * ((PageItemPositionInfo)x.Tag).CompareTo((PageItemPositionInfo)y.Tag);
                      });

            }
            return collection;
        }

        internal static PageItemPositionInfo GetPositionInfo(this WebPageItem article) {
            var posInfo = article.Tag as PageItemPositionInfo;
            return posInfo ?? new PageItemPositionInfo { 
                                  ItemPosition = article.OrderPosition,
                                  ItemParagraphPosition = article.Paragraph.OrderPosition,
                                  ItemColumnPosition = article.ParagraphColumn.OrderPosition
                              };
        }
    }
}
