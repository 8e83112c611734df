/*
 * Gathers summary figures for one project folder's pages when it is constructed: total, active and
 * inactive page counts, the folder's build and publish dates, and a last-modified date. Each
 * figure is queried or copied once in the constructor into a read-only field. The object is
 * therefore a snapshot, and later page changes do not show in it. Queries run through the
 * project's data querier, with the folder ID as the parameter and a cache description that names
 * tables.
 */
#region Using

using System;

using Ralvenor.EnterpriseLibrary.Data;
using Ralvenor.EnterpriseLibrary.Common;
using Ralvenor.EnterpriseLibrary.Data.Base;
using Ralvenor.EnterpriseLibrary.Data.Caching;
using Ralvenor.EnterpriseLibrary.Data.Sql;
using Ralvenor.EnterpriseLibrary.Data.Specialized;
using Ralvenor.EnterpriseLibrary.Tools;
using Ralvenor.EnterpriseLibrary.Data.Sql.Queries;
using Ralvenor.EnterpriseLibrary.Data.Sql.Tables;
using Ralvenor.EnterpriseLibrary.Data.Sql.Views;

using NorvoFen.RuntimeBase.Code.Collections;
using NorvoFen.RuntimeBase.Code.Model;

using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Dom;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Edit;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Frames;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Journal;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.QualityAssurance;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.SchemaManagement;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Schemata;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Users;
using NorvoFen.RuntimeBusinessLogic.Code.Template;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Entities;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Extensions;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Forms;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects.Publishers;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects.Workflow;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.StructureCheck;

#endregion

namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.Pages
{
	/// <summary>
	/// Summary of a WebProjectFolder surface.
	/// </summary>
	public class WebProjectFolderStatistics : WebEntityBase
	{
		#region Construction

		/// <summary>
		/// The folder must be non-null, because its WebProject is read for the base call; all four
		/// queries run here, before any property is read.
		/// </summary>
		public WebProjectFolderStatistics(WebProjectFolder projectFolder)
			: base(projectFolder.WebProject)
		{
			#region Get pages related statistics
			
			_totalPagesCount
				= Convert.ToInt32(
					WebProject.DataQuerier.ExecuteValue(
						@"SELECT COUNT(*)
					FROM [Page] 
					WHERE [ProjectFolderID]=@ID",
						WebProject.DataQuerier.CreateParameterCollection(
							WebProject.DataQuerier.CreateParameter(@"@ID", projectFolder.ID)),
						new DataCacheInformation(
							new string[] {@"Page"})));

			// Uses the same filter as the total count plus the active flag, so both counts cover
			// the same pages.
			_activePagesCount
				= Convert.ToInt32(
					WebProject.DataQuerier.ExecuteValue(
						@"SELECT COUNT(*)
					FROM [Page] 
					WHERE [Active]=$(true) AND [ProjectFolderID]=@ID",
						WebProject.DataQuerier.CreateParameterCollection(
							WebProject.DataQuerier.CreateParameter(@"@ID", projectFolder.ID)),
						new DataCacheInformation(
							new string[] {@"Page"})));

			// Derived rather than queried: for example, 10 pages with 7 active gives 3 inactive.
			_inactivePagesCount = _totalPagesCount - _activePagesCount;

			_lastBuiltDate = projectFolder.BuildDate;
			_lastPublishedDate = projectFolder.PublishDate;
            
			#endregion

			#region Get items related statistics

			// The latest version change among the page items of this folder's pages, taken from
			// the current-version view.
			DateTime pageItemsLastUpdated
				= ConvertHelper.ToDateTime(WebProject.DataQuerier.ExecuteValue(
					@"SELECT MAX([VersionModifiedDate])
						FROM [PageItemVersionCurrentView] 
						WHERE [PageID] IN 
						(
							SELECT [ID] 
							FROM [Page] 
							WHERE [ProjectFolderID]=@ID
						)",
					WebProject.DataQuerier.CreateParameterCollection(
						WebProject.DataQuerier.CreateParameter(@"@ID", projectFolder.ID)),
				new DataCacheInformation(
					new string[] { @"PageItem", @"PageItemVersion", @"Page" })));

			// The latest change recorded on the pages themselves.
			DateTime itemsLastUpdated
				= ConvertHelper.ToDateTime(WebProject.DataQuerier.ExecuteValue(
					@"SELECT MAX([DateChanged])
					FROM [Page] 
					WHERE [ProjectFolderID]=@ID",
						WebProject.DataQuerier.CreateParameterCollection(
							WebProject.DataQuerier.CreateParameter(@"@ID", projectFolder.ID)),
						new DataCacheInformation(
							new string[] { @"Page" })));

			// The later of the two dates wins. For example, page items changed on day 5 and pages
			// on day 3 gives day 5. On a tie the page date is used, which is the same value.
			if (pageItemsLastUpdated > itemsLastUpdated)
			{
				_lastModifiedDate = pageItemsLastUpdated;
			}
			else
			{
				_lastModifiedDate = itemsLastUpdated;
			}

			#endregion
		}

		#endregion

		#region Properties

		/// <summary>
		/// Counts every page in the folder, active or not.
		/// </summary>
		public int TotalPagesCount
		{
			get
			{
				return _totalPagesCount;
			}
		}

		public int ActivePagesCount
		{
			get
			{
				return _activePagesCount;
			}
		}

		public int InactivePagesCount
		{
			get
			{
				return _inactivePagesCount;
			}
		}

		public DateTime LastBuiltDate
		{
			get
			{
				return _lastBuiltDate;
			}
		}

		/// <summary>
		/// The later of the page-item and page change dates, as chosen in the constructor.
		/// </summary>
		public DateTime LastModifiedDate
		{
			get
			{
				return _lastModifiedDate;
			}
		}

		public DateTime LastPublishedDate
		{
			get
			{
				return _lastPublishedDate;
			}
		}

		#endregion

		#region Private variables

		private readonly int _totalPagesCount;
		private readonly int _activePagesCount;
		private readonly int _inactivePagesCount;

		private readonly DateTime _lastBuiltDate;
		private readonly DateTime _lastModifiedDate;
		private readonly DateTime _lastPublishedDate;

		#endregion
	}
}
