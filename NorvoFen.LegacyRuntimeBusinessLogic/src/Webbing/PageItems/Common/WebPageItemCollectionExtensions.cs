/*
 * Sorts page items by their item, paragraph and column positions, caching each item's
 * PageItemPositionInfo in its Tag so FullSort builds it once per item and later calls reuse it.
 */
namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Common
{
    public static class WebPageItemCollectionExtensions
    {
        #region Public Methods (1) 

        /// <summary>
        /// Sorts in place and returns the same collection; a null collection or one with fewer than
        /// two items comes back untouched. The first loop replaces any Tag that is not a
        /// PageItemPositionInfo, so every cast in the comparison meets that type.
        /// </summary>
        public static WebPageItemCollection FullSort(this WebPageItemCollection collection, bool descending = false)
        {
            if (collection != null && collection.Count > 1)
            {
                foreach (var article in collection)
                {
                    var positionInfo = article.Tag as PageItemPositionInfo;
                    if (positionInfo == null)
                    {
                        article.Tag = article.GetPositionInfo();
                    }
                }

                // Multiplying by -1 flips the sign of CompareTo, so with descending true a result
                // of 1 becomes -1 and the order reverses.
                collection.Sort((x, y) => (descending ? -1 : 1) * ((PageItemPositionInfo)x.Tag).CompareTo((PageItemPositionInfo)y.Tag));
            }
            return collection;
        }

        #endregion Public Methods 

        #region Internal Methods (1) 

        /// <summary>
        /// Returns the Tag when it already holds position info; otherwise it builds new info from
        /// the item's, its paragraph's and its column's OrderPosition without storing it, leaving
        /// the Tag write to FullSort.
        /// </summary>
        internal static PageItemPositionInfo GetPositionInfo(this WebPageItem article)
        {
            var tag = article.Tag as PageItemPositionInfo;
            return tag ?? new PageItemPositionInfo
            {
                ItemPosition = article.OrderPosition,
                ItemParagraphPosition = article.Paragraph.OrderPosition,
                ItemColumnPosition = article.ParagraphColumn.OrderPosition,
            };
        }

        #endregion Internal Methods 
    }
}
