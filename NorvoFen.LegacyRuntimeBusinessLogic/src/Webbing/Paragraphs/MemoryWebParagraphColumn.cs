/*
 * Provides a paragraph column held only in memory. It starts with an empty item collection that
 * code in the same assembly fills through the internal PageItems property. GetPageItems returns a
 * new collection filtered by each item's IsActive flag. DatabaseID is fixed at -1 and
 * OrderPosition at 0, as it has no database row.
 */
using System;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Common;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;

// ReSharper disable once CheckNamespace

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Paragraphs
{
    /// <summary>
    /// MemoryWebParagraphColumn
    /// </summary>
    public class MemoryWebParagraphColumn : IWebParagraphColumn
    {
        private readonly WebProject _webProject;

        /// <summary>
        /// MemoryWebParagraphColumn
        /// </summary>
        public MemoryWebParagraphColumn(WebProject webProject)
        {
            this._webProject = webProject;
            // Starts with an empty collection, so GetPageItems returns an empty result until items
            // are added.
            this.PageItems = new WebPageItemCollection();
        }


        /// <summary>
        /// WebProject
        /// </summary>
        public WebProject WebProject
        {
            get { return this._webProject; }
        }

        /// <summary>
        /// PageItems
        /// </summary>
        internal WebPageItemCollection PageItems { get; private set; }

        /// <summary>
        /// -1 marks the column as having no database row.
        /// </summary>
        int IWebParagraphColumn.DatabaseID
        {
            get { return -1; }
        }

        int IWebParagraphColumn.OrderPosition
        {
            get { return 0; }
        }

        /// <summary>
        /// Paragraph
        /// </summary>
        public IWebParagraph Paragraph { get; internal set; }

        /// <summary>
        /// GetPageItems
        /// </summary>
        /// <param name="retrieveActiveMode"></param>
        /// <returns></returns>
        public WebPageItemCollection GetPageItems(PageItemRetrieveActiveMode retrieveActiveMode)
        {
            var result = new WebPageItemCollection();

            foreach (var item in this.PageItems)
            {
                // The mode is tested once per item. Example: with items active, inactive, active,
                // OnlyActive returns the first and third, OnlyInactive returns the second, and
                // ActiveAndInactive returns all three in order.
                switch (retrieveActiveMode)
                {
                    case PageItemRetrieveActiveMode.ActiveAndInactive:
                        result.Add(item);
                        break;
                    case PageItemRetrieveActiveMode.OnlyActive:
                        if (item.IsActive)
                        {
                            result.Add(item);
                        }
                        break;
                    case PageItemRetrieveActiveMode.OnlyInactive:
                        if (!item.IsActive)
                        {
                            result.Add(item);
                        }
                        break;
                    default:
                        // Because the switch sits inside the loop, an unknown mode only throws
                        // when the column holds at least one item; an empty column returns an
                        // empty collection.
                        throw new ArgumentOutOfRangeException("retrieveActiveMode");
                }
            }

            return result;
        }
    }
}
