/*
 * Finds the pages of a web project that carry RSS attributes and builds a feed description for
 * each. GetAllRssRelevantPages asks the calculated page view for pages with an rss_filename or
 * rss_foldername attribute, optionally narrowed to one project folder.
 * GetAllFeedInfosForProjectFolder makes a generator for each of those pages and drops feeds whose
 * URL repeats. NeedGenerateRss compares the project's build date with LatestBuildDate, which is
 * kept in the project's dynamic settings.
 */
#region using

using System;
using System.Collections.Generic;
using System.Data;

using Ralvenor.EnterpriseLibrary;
using Ralvenor.EnterpriseLibrary.Common;
using Ralvenor.EnterpriseLibrary.Data.Caching;
using NorvoFen.RuntimeBusinessLogic.Code.Licensing;
using NorvoFen.Licensing.Code.Licensing;

using NorvoFen.RuntimeBusinessLogic.Code.AppHost;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Code.Scripting;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects.Versioning;

using NorvoFen.RuntimeBase.Code.Model;

#endregion using


namespace NorvoFen.RuntimeBusinessLogic.Code.Rendering.Rss {
	public sealed class RssManager : IDisposable {

		private readonly WebProject _webProject;

		public RssManager(WebProject webProject) {
			this._webProject = webProject;
		}

		public WebProject WebProject {
			get {
				return this._webProject;
			}
		}

		public bool NeedGenerateRss {
			get {
				if (_webProject.BuildStateModified) {
					return true;
				} else {
					// Without modified build state, RSS needs regenerating only when the two dates
					// differ by more than one minute in either direction; 10:00:30 against
					// 10:01:00 gives 0.5 minutes, so no regeneration.
					return Math.Abs(((_webProject.BuildDate - this.LatestBuildDate).TotalMinutes)) > 1;
				}
			}
		}

		public DateTime LatestBuildDate {
			get {
				return _webProject.Settings.DynamicSettings["Rss.LatestBuildDate"].ToDateTime();
			}
			set {
				_webProject.Settings.DynamicSettings["Rss.LatestBuildDate"] = value;
			}
		}


		[ProducerScripting]
		public RssFeedInformationCollection GetAllFeedInfos(WebPage scopePage) {
			return GetAllFeedInfosForProjectFolder(null, scopePage);
		}

		[ProducerScripting]
		public RssFeedInformationCollection GetAllFeedInfosForProjectFolder(WebProjectFolder projectFolder, WebPage scopePage) {
			RssFeedInformationCollection result = new RssFeedInformationCollection();
			WebPageCollection rssPages = this.GetAllRssRelevantPages(projectFolder);
			List<string> alreadyExistingUrls = new List<string>();
			// Reversing the list means pages that sort later by ParentPageIDs, Position and Name
			// are handled first, so their feed wins when URLs collide.
			rssPages.Reverse();
			foreach (WebPage page in rssPages) {
				RssGeneratorBase rssGenerator = new RssGeneratorBase(this.WebProject, page, VersioningVersion.CurrentVersion, WebProject.Settings.PrimaryTemplateLink.TemplateProject);
				RssFeedInformation feedInfo = rssGenerator.GetFeedInfo(scopePage);

				// URLs are compared case-insensitively, and only the first feed seen for each URL
				// is kept.
				string rssFeedUrlLower = feedInfo.RssFeedUrl.ToLowerInvariant();
				if (!alreadyExistingUrls.Contains(rssFeedUrlLower)) {
					alreadyExistingUrls.Add(rssFeedUrlLower);
					result.Add(feedInfo);
				}
			}
			return result;
		}

		public WebPageCollection GetAllRssRelevantPages() {
			return this.GetAllRssRelevantPages(null);
		}

		public WebPageCollection GetAllRssRelevantPages(WebProjectFolder projectFolder) {
			string whereClauseAdd;
			if (projectFolder == null) {
				whereClauseAdd = string.Empty;
			} else {
				// Narrows the result to pages in the folder plus the folder's own page.
				whereClauseAdd = String.Format(
@"AND 
						(
							[CalculatedPageView].[ProjectFolderID]={0} OR 
							[CalculatedPageView].[ID]={0}
						)", projectFolder.ID);
			}

			string sql = String.Format(
@"SELECT *
				FROM [CalculatedPageView]
				WHERE [CalculatedPageView].[ID] IN
				(
					SELECT [Attribute].[PageID]
					FROM [Attribute]
					WHERE [Attribute].[Name]='rss_filename'
					OR [Attribute].[Name]='rss_foldername'
				)
				{0}
				ORDER BY [ParentPageIDs], [Position], [Name]", whereClauseAdd);

			// The cache information names the Page and Attribute tables that the query depends on.
			DataTable tbl = WebProject.DataQuerier.ExecuteTable(sql, new DataCacheInformation(new string[] { "Page", "Attribute" }));

			WebPageCollection pages = new WebPageCollection();

			if (tbl != null) {
				foreach (DataRow row in tbl.Rows) {
					WebPage page = WebProject.PageManager.FactorNewPage();
					page.Load(row);
					// Rows that load as null or empty pages are skipped.
					if (!DBObjectBase.IsNullOrEmpty(page))
						pages.Add(page);
				}
			}

			// When nothing matches, a single null entry is inserted, so the collection is never
			// empty and anyone iterating it gets a null page.
			if (pages.Count <= 0)
				pages.Insert(0, null);

			return pages;
		}

		#region IDisposable Members

		public void Dispose() {
			this.doDispose();

			GC.SuppressFinalize(this);
		}

		#endregion

		~RssManager() {
			this.doDispose();
		}

		/// <summary>
		/// Holds nothing to release; both Dispose and the finalizer call it.
		/// </summary>
		private void doDispose() {
		}

	}
}
