/*
 * Works out which sitemap files a web project has and whether they need to be rebuilt. Sitemap
 * roots are the pages that carry a sitemap_filename or sitemap_foldername attribute. Each root
 * gets its own SitemapGeneratorBase, which describes one sitemap as a SitemapInformation. Entries
 * whose sitemap URL repeats, ignoring case, are dropped. The last build time is kept in the
 * project's dynamic settings, so it persists with the project rather than in this object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Data.Caching;
using NorvoFen.LegacyRuntimeBase.Model;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Flavoring;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Sitemaps {
public sealed  class SitemapController {
	readonly  WebProject _webProject;
	public SitemapController(WebProject webProject)
		: base() {
		_webProject = webProject;
	}
	
	/// <summary>
	/// True when the build state is marked modified or the stored sitemap build date is more than
	/// 10 seconds away from the project build date, in either direction; a 5-second gap with an
	/// unmodified build gives false.
	/// </summary>
	public bool NeedGenerateSitemap {
		get { return WebProject.BuildStateModified || (Math.Abs((WebProject.BuildDate - LatestBuildDate).TotalSeconds) > 10); }
	}
	
	/// <summary>
	/// Stored in the project's dynamic settings under a fixed key; the getter is private, so inside
	/// this class only NeedGenerateSitemap reads it, while callers set it.
	/// </summary>
	public DateTime LatestBuildDate {
		private get { return ConvertHelper.ToDateTime(WebProject.SettingsDynamic["Sitemap.LatestBuildDate"]); }
		set { WebProject.SettingsDynamic["Sitemap.LatestBuildDate"] = value; }
	}
	WebProject WebProject {
		get { return _webProject; }
	}
	
	public IEnumerable<SitemapInformation> GetAllInfos(WebPage scopePage, StoreInformation storeInformation) {
		IEnumerable<SitemapInformation> infos = getAllInfosForProjectFolder(null, scopePage, storeInformation);

		return infos;
	}
	
	/// <summary>
	/// Each relevant page becomes the scope page of its own generator, while the caller's scopePage
	/// is passed as the page the relative sitemap URL is computed from.
	/// </summary>
	IEnumerable<SitemapInformation> getAllInfosForProjectFolder(WebProjectFolder projectFolder,  WebPage scopePage, StoreInformation storeInformation) {
		SitemapInformationCollection infos = new SitemapInformationCollection();

		WebPageCollection projectFolderOrPages = GetAllSitemapRelevantPages(projectFolder);

		ICollection<string> formerSitemapUrls = new List<string>();

		// Iterating in reverse query order means that when two roots yield the same URL, the one
		// later in parent/position/name order is kept.
		projectFolderOrPages.Reverse();
		foreach (WebPage projectFolderOrPage in projectFolderOrPages) {
			SitemapGeneratorBase sgb = new SitemapGeneratorBase(WebProject, projectFolderOrPage, storeInformation, WebProject.SettingsTemplateLink.PrimaryTemplateLink.GetTemplateProject());

			SitemapInformation info = sgb.GetSitemapInfo(scopePage);

			// The lower-cased URL is the duplicate key, so "Sitemap.xml" and "sitemap.xml" count
			// as one sitemap.
			string usAscii = info.SitemapUrl.ToLowerInvariant();
			if (formerSitemapUrls.Contains(usAscii))
				continue;

			formerSitemapUrls.Add(usAscii);

			infos.Add(info);
		}

		return infos;
	}
	public WebPageCollection GetAllSitemapRelevantPages() {
		return GetAllSitemapRelevantPages(null);
	}
	/// <summary>
	/// Loads pages marked as sitemap roots by attribute; a non-null projectFolder narrows the query
	/// to that folder's pages plus the folder itself.
	/// </summary>
	WebPageCollection GetAllSitemapRelevantPages(IWebPage projectFolder) {
		string filterProjectFolder;
		if (projectFolder == null)
			filterProjectFolder = String.Empty;
		else
			filterProjectFolder = String.Format(@"AND 
						(
							[CalculatedPageView].[ProjectFolderID]={0} OR 
							[CalculatedPageView].[ID]={0}
						)", projectFolder.ID);

		// The query result is associated with the Page and Attribute tables through
		// DataCacheInformation.
		DataTable dtProjectFolders = WebProject.DataQuerier.ExecuteTable(
			String.Format(@"SELECT *
				FROM [CalculatedPageView]
				WHERE [CalculatedPageView].[ID] IN
				(
					SELECT [Attribute].[PageID]
					FROM [Attribute]
					WHERE [Attribute].[Name]='sitemap_filename'
					OR [Attribute].[Name]='sitemap_foldername'
				)
				{0}
				ORDER BY [ParentPageIDs], [Position], [Name]", filterProjectFolder), new DataCacheInformation(new string[] { "Page", "Attribute" }));


		WebPageCollection projectFolders = new WebPageCollection();
		if (dtProjectFolders != null) {
			foreach (DataRow dr in dtProjectFolders.Rows) {
				WebPage page = WebProject.PageManager.FactorNewPage();
				page.Load(dr);
				// Rows that load into an empty page are skipped.
				if (!EmptyHelper.IsNullOrEmpty(page))
					projectFolders.Add(page);
			}
		}
		// With no root found, a single null entry is returned so callers still build one
		// project-wide sitemap, whose scope falls back to global attributes and the first project
		// folder.
		if (projectFolders.Count <= 0)
			projectFolders.Insert(0, null);
		return projectFolders;
	}
}
}
