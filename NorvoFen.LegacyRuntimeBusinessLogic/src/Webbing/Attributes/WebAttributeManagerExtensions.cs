/*
 * Tells whether an attribute category holds page-level attributes by counting Attribute rows that
 * have a page ID but no page item ID.
 */
using System;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Data.Base;
using Ralvenor.VoyagerLibrary.Data.Caching;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Attributes
{
	public static class WebAttributeManagerExtensions
	{
		public static bool HasAnyPageLevelAttributesInCategory(this WebAttributeManager manager, string category)
		{
			var querier = manager.WebProject.DataQuerier;

			string sqlCommand = @"SELECT COUNT(*)
				        FROM [Attribute] 
				        WHERE [Category]=@CategoryName AND [PageID] IS NOT NULL AND [PageItemID] IS NULL";

			IAdoNetParameterCollection sqlParams = manager.WebProject.DataQuerier.CreateParameterCollection
				(
					querier.CreateParameter("@CategoryName", category)
				);

			// The count runs with cache information naming the Attribute table; any count above
			// zero gives true.
			int result = ConvertHelper.ToInt32(
				querier.ExecuteValue(
					sqlCommand,
					sqlParams,
					new DataCacheInformation(new[] { "Attribute" })));

			return result > 0;
		}
	}
}
