/*
 * Checks whether a category has any attribute bound to a page but not to a page item, by counting
 * the matching rows in the Attribute table.
 */
using System;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Caching;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Attributes
{
	public static class WebAttributeManagerExtensions
	{
		public static bool HasAnyPageLevelAttributesInCategory(this WebAttributeManager manager, string category)
		{
			// The COUNT(*) scalar is converted to an int and compared with zero, so a single
			// matching row gives true.
			return
				ConvertHelper.ToInt32(
				manager.WebProject.DataQuerier.ExecuteValue(
				@"SELECT COUNT(*)
				        FROM [Attribute] 
				        WHERE [Category]=@CategoryName AND [PageID] IS NOT NULL AND [PageItemID] IS NULL",
					manager.WebProject.DataQuerier.CreateParameterCollection(
					manager.WebProject.DataQuerier.CreateParameter("@CategoryName", category)),
					new DataCacheInformation("Attribute"))) > 0;
		}
	}
}
