/*
 * Computes a project folder's page statistics once, in the constructor, from four database queries
 * plus the folder's PublishDate. The properties only expose those results and cannot be set from
 * outside. Each query filters pages on ProjectFolderID equal to the folder's ID and names its
 * tables for the data cache.
 */
using System;
using System.Data.Common;

using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Data;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Base;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages
{
	public class WebProjectFolderStatistics : WebEntityBase
	{
		public WebProjectFolderStatistics(WebProjectFolder projectFolder)
			: base(projectFolder.WebProject)
		{
			// Counts every page whose ProjectFolderID is the folder's ID, whether active or not.
			TotalPagesCount = Convert.ToInt32(WebProject.DataQuerier.ExecuteValue(
					@"SELECT COUNT(*)
					FROM [Page] 
					WHERE [ProjectFolderID]=@ID",
				WebProject.DataQuerier.CreateParameterCollection(
					WebProject.DataQuerier.CreateParameter("@ID", projectFolder.ID)),
					new Ralvenor.VoyagerLibrary.Data.Caching.DataCacheInformation("Page")));
			ActivePagesCount = Convert.ToInt32(WebProject.DataQuerier.ExecuteValue(
				@"SELECT COUNT(*)
					FROM [Page] 
					WHERE [Active]=$(true) AND [ProjectFolderID]=@ID",
				WebProject.DataQuerier.CreateParameterCollection(
					WebProject.DataQuerier.CreateParameter("@ID", projectFolder.ID)),
					new Ralvenor.VoyagerLibrary.Data.Caching.DataCacheInformation("Page")));
			// Derived, not queried: with 12 pages of which 9 are active, this is 3.
			InactivePagesCount = TotalPagesCount - ActivePagesCount;
			LastPublishedDate = projectFolder.PublishDate;
			// Latest modification among the page items of any page in this folder; here the folder
			// ID is formatted into the SQL text instead of being passed as a parameter, and the
			// cache entry covers both tables.
			DateTime pageItemsModifiedDate = ConvertHelper.ToDateTime(WebProject.DataQuerier.ExecuteValue(
				string.Format(
					@"SELECT MAX([DateModified])
						FROM [PageItem] 
						WHERE [PageID] IN 
						(
							SELECT [ID] 
							FROM [Page] 
							WHERE [ProjectFolderID]={0}
						)",
				projectFolder.ID),
					new Ralvenor.VoyagerLibrary.Data.Caching.DataCacheInformation("PageItem", "Page")));
			DateTime pagesChangedDate = ConvertHelper.ToDateTime(WebProject.DataQuerier.ExecuteValue(
				@"SELECT MAX([DateChanged])
					FROM [Page] 
					WHERE [ProjectFolderID]=@ID",
				WebProject.DataQuerier.CreateParameterCollection(
					WebProject.DataQuerier.CreateParameter("@ID", projectFolder.ID)),
					new Ralvenor.VoyagerLibrary.Data.Caching.DataCacheInformation("Page")));
			// Takes the later of the two dates. Example: page items changed at 10:00 and pages at
			// 09:30 give 10:00, and on a tie the page date is used, which has the same value.
			LastModifiedDate = (pageItemsModifiedDate > pagesChangedDate) ? pageItemsModifiedDate : pagesChangedDate;
		}

		public int TotalPagesCount { get; private set; }

		public int ActivePagesCount { get; private set; }

		public int InactivePagesCount { get; private set; }

		public DateTime LastModifiedDate { get; private set; }

		public DateTime LastPublishedDate { get; private set; }
	}
}
