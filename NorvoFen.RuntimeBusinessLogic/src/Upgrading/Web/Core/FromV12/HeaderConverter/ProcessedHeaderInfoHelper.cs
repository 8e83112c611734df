/*
 * An extension over the processed header records that finds the record of a page's parent when
 * that parent's created header values match the page's own.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using Ralvenor.VoyagerLibrary.Common;

namespace NorvoFen.RuntimeBusinessLogic.Upgrading.Web.Core.FromV12.HeaderConverter
{
	static class ProcessedHeaderInfoHelper
	{
		#region HasAlreadyParentHeaderArticle
		/// <summary>
		/// Returns the parent page's record, or null if there is none or its values differ. For
		/// example, a parent with {A:1, B:2} and a child with {A:1, B:2} returns the parent, while
		/// a child with only {A:1} returns null because the counts differ.
		/// </summary>
		public static ProcessedHeaderInfo HasAlreadyParentHeaderArticle(this IEnumerable<ProcessedHeaderInfo> processedHeaderInfos, ProcessedHeaderInfo processedHeaderInfo)
		{
			// Search a recently processed header for the parent page of the given header
			WebPage parentPage = processedHeaderInfo.Page.ParentPage;
			// A page without a parent page has no parent header to compare against.
			if (parentPage == null)
			{
				return null;
			}
			// The match is made on page ID, and records with a null Page are skipped. If several
			// records share that ID, the first one wins.
			ProcessedHeaderInfo parentProcessedHeaderInfo = processedHeaderInfos.FirstOrDefault(h => (h.Page != null && h.Page.ID == parentPage.ID));
			if (parentProcessedHeaderInfo == null)
			{
				return null;
			}

			// Check every key for equality
			if (parentProcessedHeaderInfo.CreatedPageItemValues.Count == processedHeaderInfo.CreatedPageItemValues.Count)
			{
				foreach (object key in processedHeaderInfo.CreatedPageItemValues.Keys)
				{
					// Each value is converted with ConvertHelper.ToString and compared as an
					// ordinal string, so one differing key is enough to reject the parent.
					string currentHeaderPageItemValueToString = ConvertHelper.ToString(processedHeaderInfo.CreatedPageItemValues[key]);
					string parentHeaderPageItemValueToString = ConvertHelper.ToString(parentProcessedHeaderInfo.CreatedPageItemValues[key]);
					if (!string.Equals(currentHeaderPageItemValueToString, parentHeaderPageItemValueToString))
					{
						return null;
					}
				}

				return parentProcessedHeaderInfo;
			}

			return null;
		}
		#endregion
	}
}
