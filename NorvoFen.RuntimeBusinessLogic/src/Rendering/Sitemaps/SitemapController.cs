/*
 * Builds the list of sitemaps for a web project and decides whether they must be regenerated.
 * GetAllInfos queries the project database for pages that carry a sitemap attribute. It then runs
 * a SitemapGeneratorBase for each page in reversed query order and keeps one result per sitemap
 * URL, compared without regard to case. Regeneration state lives in the project's dynamic
 * settings, where NeedGenerateSitemap compares the build date against Sitemap.LatestBuildDate.
 */
using System;
using System.Collections.Generic;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Data.Caching;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBase.Model;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Sitemaps
{
    public sealed class SitemapController
    {
        #region Fields

        /// <summary>
        /// The project whose settings and database every member uses; it is set once by the
        /// constructor.
        /// </summary>
        private WebProject _project;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        public SitemapController(WebProject project)
        {
            _project = project;
        }

        #endregion Constructors

        #region Properties

        #region WantDeleteSitemap

        /// <summary>
        /// Gets or sets a value whether to delete sitemaps on next rebuild.
        /// </summary>
        public bool WantDeleteSitemap
        {
            get { return ConvertHelper.ToBoolean(_project.SettingsDynamic["WantDeleteSitemap"]); }
            set
            {
                // Save dynamic setting
                _project.SettingsDynamic["WantDeleteSitemap"] = value;
                // The setter flushes right after each write, while the LatestBuildDate setter
                // below does not.
                _project.SettingsDynamic.Flush();
            }
        }

        #endregion WantDeleteSitemap

        #region NeedGenerateSitemap

        /// <summary>
        /// Gets a value if the sitemap of this page is deprecated and needs to be regenerated 
        /// when a site is rendered.
        /// </summary>
        public bool NeedGenerateSitemap
        {
            get
            {
                // A modified build state forces regeneration whatever the dates say.
                if (Project.BuildStateModified)
                {
                    return true;
                }
                // Math.Abs drops the sign, so a stored date 5 seconds before or 5 seconds after
                // the build date triggers regeneration only when ToleranceSeconds is below 5.
                return (Math.Abs((Project.BuildDate - LatestBuildDate).TotalSeconds) > DateTimeHelper.ToleranceSeconds);
            }
        }

        /// <summary>
        /// Callers can only set this date; NeedGenerateSitemap is its only reader.
        /// </summary>
        public DateTime LatestBuildDate
        {
            private get
            {
                return ConvertHelper.ToDateTime(Project.SettingsDynamic["Sitemap.LatestBuildDate"]);
            }
            set
            {
                Project.SettingsDynamic["Sitemap.LatestBuildDate"] = value;
            }
        }

        private WebProject Project
        {
            get { return _project; }
        }

        #endregion NeedGenerateSitemap

        #endregion Properties

        #region Methods

        /// <summary>
        /// Generates the sitemap of this whole project.
        /// </summary>
        public IEnumerable<SitemapInformation> GetAllInfos(WebPage scopePage,
            StoreInformation storeInformation)
        {
            // A null folder adds no scope clause to the query, so pages from the whole project are
            // collected.
            var result = this.getAllInfosForProjectFolder(null, scopePage, storeInformation);

            return result;
        }

        private IEnumerable<SitemapInformation> getAllInfosForProjectFolder(WebProjectFolder projectFolder,
            WebPage scopePage,
            StoreInformation storeInformation)
        {
            SitemapInformationCollection result = new();

            // Retrieve all sitemap relevant pages (and groups)
            WebPageCollection sitemapRelevantPages =
                this.GetAllSitemapRelevantPages(projectFolder);

            // For avoiding creating sitemaps multiple times for virtual pages
            List<string> sitemapUrls = new();

            // Generate sitemap for each page (and for each group)...
            // BUT: First reverse sitemap relevant pages, since we want to reference
            //      all childs in the group generator, because of the 
            //		closedsitemaps=true setting.
            {
                // The loop then sees pages in the opposite of the query's ParentPageIDs, Position,
                // Name order, so when two pages yield the same sitemap URL, the one later in query
                // order is kept.
                sitemapRelevantPages.Reverse();
            }
            // When no page qualifies, the collection holds a single null entry, and the generator
            // is built with a null page.
            foreach (WebPage page in sitemapRelevantPages)
            {
                SitemapGeneratorBase generator = new SitemapGeneratorBase(_project, page,
                    storeInformation);
                SitemapInformation sitemapInfo = generator.GetSitemapInfo(scopePage);

                // Ignore already generated virtual sitemaps
                string canonicalSitemapUrlLowerCase = sitemapInfo.SitemapUrl.ToLowerInvariant();
                // For example, if two pages report /Shop/sitemap.xml and /shop/sitemap.xml, both
                // lower to the same key and only the first one reached is added.
                if (!sitemapUrls.Contains(canonicalSitemapUrlLowerCase))
                {
                    sitemapUrls.Add(canonicalSitemapUrlLowerCase);
                    result.Add(sitemapInfo);
                }
            }

            // Return
            return result;
        }

        public WebPageCollection GetAllSitemapRelevantPages()
        {
            var projectFolder = (IWebPage?)null;

            return this.GetAllSitemapRelevantPages(projectFolder);
        }

        private WebPageCollection GetAllSitemapRelevantPages(IWebPage? projectFolder)
        {
            // With a folder, the query keeps only pages inside that folder plus the folder page
            // itself; the ID fills both comparisons. Without a folder the clause is empty.
            string sqlins_scope =
                (projectFolder == null) ? string.Empty :
                string.Format(
@"AND 
                        (
                            [Page].[ProjectFolderID]={0} OR 
                            [Page].[ID]={0}
                        )", projectFolder.ID);
            // Load default pages
            DataCacheInformation dci = new DataCacheInformation(new string[] { "Page", "Attribute" });
            // The query picks pages with at least one attribute named sitemap_filename or
            // sitemap_foldername. If DataQuerier is null, dataTable stays null and no rows load.
            var dataTable = this.Project.DataQuerier?.ExecuteTable
            (@"SELECT *
                FROM [Page]
                WHERE [Page].[ID] IN
                (
                    SELECT [Attribute].[PageID]
                    FROM [Attribute]
                    WHERE [Attribute].[Name]='sitemap_filename'
                    OR [Attribute].[Name]='sitemap_foldername'"
            + @"
                )
                " + sqlins_scope + @"
                ORDER BY [ParentPageIDs], [Position], [Name]"
            , dci);
            WebPageCollection _pages = new WebPageCollection();
            if (dataTable != null)
                foreach (System.Data.DataRow _dataRow in dataTable.Rows)
            {
                // Each row fills a fresh page from the project's page manager, and pages that
                // EmptyHelper reports as empty are skipped.
                WebPage _page = this.Project.PageManager.FactorNewPage();
                _page.Load(_dataRow);
                if (!EmptyHelper.IsNullOrEmpty
               (_page))
                {
                    _pages.Add(_page);
                }
            }

            // Add root-page, if no groups exist
            if (_pages.Count <= 0) { _pages.Insert(0, null); }

            // Return
            return _pages;
        }

        #endregion Methods
    }
}
