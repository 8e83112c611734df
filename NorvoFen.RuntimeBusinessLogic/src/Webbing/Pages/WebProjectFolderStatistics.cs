/*
 * Computes a snapshot of figures for one project folder entirely in its constructor: total, active
 * and inactive page counts, last publish date and last modification date. Values are queried once
 * through the project's data querier and exposed as get-only properties. A new instance is needed
 * to see later changes, and WebProjectFolder.Statistics creates one on each access.
 */
namespace NorvoFen.RuntimeBusinessLogic.Webbing.Pages
{
#region Using directives

using System;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;
using NorvoFen.Data;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Caching;

#endregion

public class WebProjectFolderStatistics : WebEntityBase
{
	#region Constructors and destructors
	/// <summary>
	/// Initializes a new instance of the WebProjectFolderStatistics class.
	/// </summary>
	public WebProjectFolderStatistics(WebProjectFolder projectFolder)
		: base(projectFolder.WebProject)
	{
		// Counts every page in the folder. If the data querier is null, the whole call is skipped
		// and the null result converts to 0.
		this.TotalPagesCount = Convert.ToInt32(
			this.WebProject.DataQuerier?.ExecuteValue(
				@"SELECT COUNT(*)
					FROM [Page] 
					WHERE [ProjectFolderID]=@ID",
				this.WebProject.DataQuerier.CreateParameterCollection(
					this.WebProject.DataQuerier.CreateParameter("@ID", projectFolder.ID)),
				new DataCacheInformation("Page")));

		// Same count restricted to rows whose Active column is true.
		this.ActivePagesCount = Convert.ToInt32(
			this.WebProject.DataQuerier?.ExecuteValue(
				@"SELECT COUNT(*)
					FROM [Page] 
					WHERE [Active]=$(true) AND [ProjectFolderID]=@ID",
				this.WebProject.DataQuerier.CreateParameterCollection(
					this.WebProject.DataQuerier.CreateParameter("@ID", projectFolder.ID)),
				new DataCacheInformation("Page")));

		// Derived rather than queried, e.g. 12 total and 9 active give 3 inactive.
		this.InactivePagesCount = this.TotalPagesCount - this.ActivePagesCount;

		// Taken from the folder's stored publish date, not from the page tables.
		this.LastPublishedDate = projectFolder.PublishDate;

		// Latest change among the items of all pages in the folder. The folder ID is formatted
		// into the SQL text, and the cache information names both tables the query reads.
		DateTime lastItemModified = ConvertHelper.ToDateTime(
			this.WebProject.DataQuerier?.ExecuteValue(
				$@"SELECT MAX([DateModified])
						FROM [PageItem] 
						WHERE [PageID] IN 
						(
							SELECT [ID] 
							FROM [Page] 
							WHERE [ProjectFolderID]={projectFolder.ID}
						)",
				new DataCacheInformation("PageItem", "Page")));

		// Latest change date of the folder's pages themselves.
		DateTime lastPageModified = ConvertHelper.ToDateTime(
			this.WebProject.DataQuerier?.ExecuteValue(
				@"SELECT MAX([DateChanged])
					FROM [Page] 
					WHERE [ProjectFolderID]=@ID",
				this.WebProject.DataQuerier.CreateParameterCollection(
					this.WebProject.DataQuerier.CreateParameter("@ID", projectFolder.ID)),
				new DataCacheInformation("Page")));

		// The later of the two dates is kept, e.g. an item change on day 5 and a page change on
		// day 3 give day 5.
		this.LastModifiedDate = lastItemModified > lastPageModified ? lastItemModified : lastPageModified;
	}
	#endregion

	#region Properties

	public int TotalPagesCount {
		get;
	}

	public int ActivePagesCount {
		get;
	}

	public int InactivePagesCount {
		get;
	}

	public DateTime LastModifiedDate {
		get;
	}

	public DateTime LastPublishedDate {
		get;
	}
	#endregion
}
}
