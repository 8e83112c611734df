/*
 * Records, for each page whose header was converted, the page, the ID and values of the page item
 * created for it, and the old header source: articles, an attribute or a layout stock image.
 * HasAlreadyParentHeaderArticle searches a set of these records for the one belonging to the
 * page's direct parent. It returns that record only when the parent's created values equal the
 * child's; otherwise it returns null.
 */
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using NorvoFen.CommonInterfaces;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts.Stocks;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Articles;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages;
using Ralvenor.VoyagerLibrary.Common;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Upgrading.Web.Core.FromV12.HeaderConverter
{
    [DebuggerDisplay("Page = [ID: {Page.ID}, name = {Page.Name}, parent page ID = {Page.ParentPageID}], created page item ID = {CreatedPageItemID}")]
    internal class ProcessedHeaderInfo
    {
        public WebPage Page { get; set; }
        public int CreatedPageItemID { get; set; }

        public StringObjectDictionary CreatedPageItemValues { get; set; }

        public HeaderLocation OldHeaderLocation { get; set; }
        public WebArticle[] OldHeaderArticleInfos { get; set; }
        public HeaderOnPageLocator.AttributeInfo OldHeaderAttributeInfo { get; set; }
        public LayoutStockImage OldHeaderLayoutInfo { get; set; }
    }

    internal static class ProcessedHeaderInfoHelper
    {
        /// <summary>
        /// Yields null when the page has no parent, the parent has no record, the value counts
        /// differ or any value differs; only the direct parent is checked, never further ancestors.
        /// </summary>
        public static ProcessedHeaderInfo HasAlreadyParentHeaderArticle(this IEnumerable<ProcessedHeaderInfo> processedHeaderInfos, ProcessedHeaderInfo processedHeaderInfo)
        {
            var parent = processedHeaderInfo.Page.ParentPage;
            if (parent == null)
            {
                return null;
            }
            // If several records share the parent's page ID, the first one in enumeration order is
            // used.
            var parentProcessedHeaderInfo = processedHeaderInfos.FirstOrDefault(h => h.Page != null && h.Page.ID == parent.ID);
            if (parentProcessedHeaderInfo == null)
            {
                return null;
            }

            if (parentProcessedHeaderInfo.CreatedPageItemValues.Count == processedHeaderInfo.CreatedPageItemValues.Count)
            {
                foreach (var key in processedHeaderInfo.CreatedPageItemValues.Keys)
                {
                    var myValueAsString = ConvertHelper.ToString(processedHeaderInfo.CreatedPageItemValues[key]);
                    var parentValueAsString = ConvertHelper.ToString(parentProcessedHeaderInfo.CreatedPageItemValues[key]);
                    // Values are compared as strings from ConvertHelper.ToString using ordinal,
                    // case-sensitive equality, so differing letter case counts as a difference.
                    if (!string.Equals(myValueAsString, parentValueAsString))
                    {
                        return null;
                    }
                }
                return parentProcessedHeaderInfo;
            }
            return null;
        }
    }
}
