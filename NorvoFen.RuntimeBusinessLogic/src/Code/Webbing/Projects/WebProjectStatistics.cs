/*
 * Takes a one-time snapshot of a web project's page and asset counts and its build, publish and
 * modification dates. The constructor runs every query through the project's data querier and
 * keeps each result in a readonly field. The properties only return those stored values, so a new
 * instance is needed to see later changes.
 */
using System;
using Zeta.EnterpriseLibrary.Common;
using Zeta.EnterpriseLibrary.Data;
using Zeta.EnterpriseLibrary.Data.Caching;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Entities;

namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.Projects
{
	public class WebProjectStatistics : WebEntityBase
	{
		#region Declarations
		private readonly int _totalPagesCount;
		private readonly int _activePagesCount;
		private readonly int _inactivePagesCount;
		private readonly int _imageAssetsCount;
		private readonly int _fileAssetsCount;
		private readonly DateTime _lastBuiltDate;
		private readonly DateTime _lastModifiedDate;
		private readonly DateTime _lastPublishedDate;
		#endregion

		#region Constructors
		public WebProjectStatistics(WebProject webProject): base(webProject)
		{
			_totalPagesCount = Convert.ToInt32(this.WebProject.DataQuerier.ExecuteValue(
				@"SELECT COUNT(*)
					FROM [Page] 
					WHERE [Type]=@Type"
				, this.WebProject.DataQuerier.CreateParameterCollection(this.WebProject.DataQuerier.CreateParameter("@Type", (int) PageType.Page)),
				new DataCacheInformation("Page")));

			_activePagesCount = Convert.ToInt32(this.WebProject.DataQuerier.ExecuteValue(
				@"SELECT COUNT(*)
					FROM [Page] 
					WHERE [Type]=@Type AND [Active]=$(true)"
				, this.WebProject.DataQuerier.CreateParameterCollection(this.WebProject.DataQuerier.CreateParameter("@Type", (int) PageType.Page)),
				new DataCacheInformation("Page")));

			// Derived rather than queried, so it relies on both counts covering the same Page
			// rows: for 40 pages of which 32 are active it holds 8.
			_inactivePagesCount = _totalPagesCount - _activePagesCount;

			_imageAssetsCount = Convert.ToInt32(this.WebProject.DataQuerier.ExecuteValue(
				@"SELECT COUNT(*)
					FROM [Asset] 
					WHERE [Type]=@Type"
				, this.WebProject.DataQuerier.CreateParameterCollection(this.WebProject.DataQuerier.CreateParameter("@Type", (int) AssetType.Image)),
				new DataCacheInformation("Asset")));

			_fileAssetsCount = Convert.ToInt32(this.WebProject.DataQuerier.ExecuteValue(
				@"SELECT COUNT(*)
					FROM [Asset] 
					WHERE [Type]=@Type"
				, this.WebProject.DataQuerier.CreateParameterCollection(this.WebProject.DataQuerier.CreateParameter("@Type", (int) AssetType.File)),
				new DataCacheInformation("Asset")));

			_lastBuiltDate = this.WebProject.BuildDate;

			_lastPublishedDate = this.WebProject.PublishDate;

			// The latest modification is taken from two sources, the current page item versions
			// and the pages themselves.
			DateTime lastModifiedDate1 = ConvertHelper.ToDateTime(this.WebProject.DataQuerier.ExecuteValue(
				@"SELECT MAX([VersionModifiedDate])
					FROM [PageItemVersionCurrentView] ",
				new DataCacheInformation("PageItem","PageItemVersion")));
			
			DateTime lastModifiedDate2 = ConvertHelper.ToDateTime(this.WebProject.DataQuerier.ExecuteValue(
				@"SELECT MAX([DateChanged])
					FROM [Page] ",
				new DataCacheInformation("Page")));

			// If page items changed after the newest page edit, their date wins; otherwise,
			// including a tie, the page date is used.
			if (lastModifiedDate1 > lastModifiedDate2){
				_lastModifiedDate = lastModifiedDate1;}
			else{
				_lastModifiedDate = lastModifiedDate2;}
		}
		#endregion
		
		#region Properties
		public int TotalPagesCount
		{
			get{return _totalPagesCount;}
		}

		public int ActivePagesCount
		{
			get{return _activePagesCount;}
		}

		public int InactivePagesCount
		{
			get{return _inactivePagesCount;}
		}

		public int ImageAssetsCount
		{
			get{return _imageAssetsCount;}
		}

		public int FileAssetsCount
		{
			get{return _fileAssetsCount;}
		}

		public DateTime LastBuiltDate
		{
			get{return _lastBuiltDate;}
		}

		public DateTime LastModifiedDate
		{
			get{return _lastModifiedDate;}
		}

		public DateTime LastPublishedDate
		{
			get{return _lastPublishedDate;}
		}
		#endregion
	}
}
