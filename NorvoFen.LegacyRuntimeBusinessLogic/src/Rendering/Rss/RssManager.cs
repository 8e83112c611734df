/*
 * Lists a web project's RSS feeds and tracks when they were last built. It queries pages carrying
 * an rss_filename or rss_foldername attribute, optionally limited to one project folder. For each
 * page it builds an RssGeneratorBase to obtain feed information, keeping one entry per feed URL.
 * The last build date lives in the project's dynamic settings, and NeedGenerateRss compares it
 * with the project's build date.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Caching;
using NorvoFen.LegacyRuntimeBase.Model;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Core.Entities;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Rss
{
	/// <summary>
	/// Rss 管理器类。
	/// </summary>
	public sealed class RssManager : IDisposable
	{
		/// <summary>
		/// 构造函数。
		/// </summary>
		/// <param name="webProject">网页项目对象。</param>
		public RssManager(WebProject webProject)
		{
			_webProject = webProject;
		}

		private readonly WebProject _webProject;

		private WebProject WebProject
		{
			get { return (_webProject); }
		}

		/// <summary>
		/// 是否需要生成 Rss。
		/// </summary>
		public bool NeedGenerateRss
		{
			get
			{
				// A modified build state always calls for generation. Otherwise the dates must
				// differ by more than 10 seconds in either direction: 12:00:00 against 12:00:08
				// differs by 8 seconds and gives false.
				if (_webProject.BuildStateModified)
				{
					return (true);
				}

				return (Math.Abs(_webProject.BuildDate.Subtract(LatestBuildDate).TotalSeconds) > 10);
			}
		}

		/// <summary>
		/// 最后一次生成时间。
		/// </summary>
		public DateTime LatestBuildDate
		{
			// Stored in the project's dynamic settings under "Rss.LatestBuildDate".
			get { return (ConvertHelper.ToDateTime(_webProject.SettingsDynamic["Rss.LatestBuildDate"])); }
			set { _webProject.SettingsDynamic["Rss.LatestBuildDate"] = value; }
		}

		void IDisposable.Dispose()
		{
			doDispose();
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// 获得所有的提要信息。
		/// </summary>
		/// <param name="scopePage">范围页面。</param>
		/// <param name="storeInformation">存储信息。</param>
		/// <returns>返回所有的提要信息。</returns>
		public RssFeedInformationCollection GetAllFeedInfos(WebPage scopePage, StoreInformation storeInformation)
		{
			return (GetAllFeedInfosForProjectFolder(null, scopePage, storeInformation));
		}

		/// <summary>
		/// 获得所有的提要信息。
		/// </summary>
		/// <param name="projectFolder">项目文件夹。</param>
		/// <param name="scopePage">范围页面。</param>
		/// <param name="storeInformation">存储信息。</param>
		/// <returns>返回所有的提要信息。</returns>
		public RssFeedInformationCollection GetAllFeedInfosForProjectFolder(
			WebProjectFolder projectFolder, WebPage scopePage, StoreInformation storeInformation)
		{
			var result = new RssFeedInformationCollection();

			WebPageCollection webPages = GetAllRssRelevantPages(projectFolder);
			var urlsDone = new List<string>();

			// Reversing before de-duplication means that, among pages sharing a feed URL, the one
			// last in query order wins. URLs are compared lower-cased, so "Feed.xml" and
			// "feed.xml" count as one.
			webPages.Reverse();
			foreach (WebPage webPage in webPages)
			{
				// Each page gets its own generator using the primary template project; scopePage
				// is only passed to GetFeedInfo.
				var generator = new RssGeneratorBase(
					WebProject,
					webPage,
					storeInformation,
					WebProject.SettingsTemplateLink.PrimaryTemplateLink.GetTemplateProject());
				RssFeedInformation feedInfo = generator.GetFeedInfo(scopePage);
				string url = feedInfo.RssFeedUrl.ToLowerInvariant();
				if (urlsDone.Contains(url))
				{
					continue;
				}
				urlsDone.Add(url);
				result.Add(feedInfo);
			}
			return (result);
		}

		/// <summary>
		/// 获得所有页面包含 rss 相关属性的集合。
		/// </summary>
		/// <returns>返回集合。</returns>
		public WebPageCollection GetAllRssRelevantPages()
		{
			return (GetAllRssRelevantPages(null));
		}

		[SuppressMessage("Microsoft.Globalization", "CA1308:NormalizeStringsToUppercase")]
		[SuppressMessage("Microsoft.Security", "CA2100:ReviewSqlQueriesForSecurityVulnerabilities")]
		private WebPageCollection GetAllRssRelevantPages(IWebPage projectFolder)
		{
			string parameter;
			if (projectFolder == null)
			{
				parameter = string.Empty;
			}
			else
			{
				parameter = string.Format(@"AND 
						(
							[CalculatedPageView].[ProjectFolderID]={0} OR 
							[CalculatedPageView].[ID]={0}
						)", projectFolder.ID);
			}

			DataTable table =
				WebProject.DataQuerier.ExecuteTable(
					string.Format(@"SELECT *
				FROM [CalculatedPageView]
				WHERE [CalculatedPageView].[ID] IN
				(
					SELECT [Attribute].[PageID]
					FROM [Attribute]
					WHERE [Attribute].[Name]='rss_filename'
					OR [Attribute].[Name]='rss_foldername'
				)
				{0}
				ORDER BY [ParentPageIDs], [Position], [Name]", parameter),
					new DataCacheInformation(new[] { "Page", "Attribute" }));

			var result = new WebPageCollection();
			if (table != null)
			{
				foreach (DataRow row in table.Rows)
				{
					WebPage page = WebProject.PageManager.FactorNewPage();
					page.Load(row);
					// Loaded pages that EmptyHelper reports as empty are skipped.
					if (!(EmptyHelper.IsNullOrEmpty(page)))
					{
						result.Add(page);
					}
				}
			}

			// When no page qualifies, the collection holds a single null entry.
			// GetAllFeedInfosForProjectFolder then builds one generator with a null page.
			if (result.Count <= 0)
			{
				result.Insert(0, null);
			}

			return (result);
		}

		~RssManager()
		{
			doDispose();
		}

		private static void doDispose()
		{
		}
	}
}
