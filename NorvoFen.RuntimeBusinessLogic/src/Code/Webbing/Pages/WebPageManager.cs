using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Data;
using System.Runtime.CompilerServices;
using Zeta.EnterpriseLibrary.Common.Collections;
using Zeta.EnterpriseLibrary.Common.IO;
using Zeta.EnterpriseLibrary.Common;
using Zeta.EnterpriseLibrary.Data;
using Zeta.EnterpriseLibrary.Data.Base;
using Zeta.EnterpriseLibrary.Data.Caching;
using Zeta.EnterpriseLibrary.Windows.Sorting;
using NorvoFen.RuntimeBase.Code.Caching;
using NorvoFen.RuntimeBase.Code.Sys;
using NorvoFen.RuntimeBase.Code.Model;
using NorvoFen.RuntimeBase.Code.Collections;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects.FreeBackpackInfo;
using NorvoFen.RuntimeBusinessLogic.Properties;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.PageItems;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.UserManagement;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Managers;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects.Versioning;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Entities;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Dependencies;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Styles;
using NorvoFen.RuntimeBusinessLogic.Code.Template.Entities;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Workflow;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Pages.Provider;

namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.Pages
{
    /// <summary>
    /// Handles pages of a website.
    /// </summary>
	public class WebPageManager : WebManagerBase, IActivatableCache, IDataCacheManagerNotification, IDisposable {

        /// <summary>
        /// The defined pattern to create local preview file names from user's login
        /// and a file's name.
        /// </summary>
        public const string LOCAL_PREVIEW_FILE_NAME_FORMAT_STRING = "--localpreview--{0}--{1}";

        #region Events

        private event EventHandler<NeedDecoratePageOutputFileNameEventArgs> m_NeedDecoratePageOutputFileName;

        /// <summary>
        /// In the case a file name of a page's output language name should be decorated
        /// at last with the current versioning version, filter with the a custom event to
        /// decorate it by your own way with an additional rule.
        /// </summary>
        public event EventHandler<NeedDecoratePageOutputFileNameEventArgs> NeedDecoratePageOutputFileName
        {
            // Synchronized locks the instance for add and remove, so concurrent subscriptions do
            // not lose a handler.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                m_NeedDecoratePageOutputFileName += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                m_NeedDecoratePageOutputFileName -= value;
            }
        }

        #endregion

        #region Private Member Variables
        private readonly object _cacheLock = new object();
        private WebPageQueryProviderBase _queryProvider;
        private WebPageManagerCache _cacheFor_Pages;
        private DateTime _lastScavengeTime = DateTime.MinValue;
        private static readonly TimeSpan _scavengeDelta = new TimeSpan(0, 5, 0);
        private int _scavengeCount;

        #endregion

        #region Constructor
        /// <summary>
        /// Creates a new instance of a <see cref="WebPageManager"/>.
        /// </summary>
        public WebPageManager(WebProject webProject) : base(webProject)
        {
            _queryProvider = new WebPageDataTableQueryProvider(webProject);

            // Creating the cache here makes IsCacheActive true from the start, matching the
            // DataTable provider set just above.
            _cacheFor_Pages = new WebPageManagerCache(this);
            // notify that all des not loaded pages have to reload
            AppHost.Host.Current.ApplicationCacheManager.RegisterCache(this);
        }

        /// <summary>
        /// Destructor of class WebPageManager.
        /// </summary>
        ~WebPageManager()
        {
            // Unregisters also for instances that were never disposed.
            doDispose();
        }

        #region Disposal

        /// <summary>
        /// Disposes all resources which are under the control of this
        /// instance aka. internal class members.
        /// </summary>
        public void Dispose()
        {
            doDispose();
            // SuppressFinalize keeps the finalizer from unregistering a second time.
            GC.SuppressFinalize(this);
        }

        private void doDispose()
        {
            NorvoFen.RuntimeBase.Code.AppHost.Host.SafeUnregisterCache(this);
        }
        #endregion

        #endregion

        #region Public Member Methods
        /// <summary>
        /// Settings this manager to attempt to factor objects contained by pages.
        /// </summary>
        /// <param name="numberOfPagesToRender">The number of pages that are intended to be reading during buildings in the near future</param>
        /// <seealso cref="WebPageQueryProviderBase" />
        public void SwitchToQueryProviderForRendering(int numberOfPagesToRender)
        {
            // More than five pages selects the DataTable provider, and five or fewer the OleDB
            // provider. The provider is only replaced when its type differs, so an existing
            // provider and its state are kept. The cache setting is not touched here.
            if (numberOfPagesToRender > 5)
            {
                if (!(this._queryProvider is WebPageDataTableQueryProvider))
                {
                    this._queryProvider = new WebPageDataTableQueryProvider(this.WebProject);
                }
            }
            else
            {
                if (!(this._queryProvider is WebPageOleDBQueryProvider))
                {
                    this._queryProvider = new WebPageOleDBQueryProvider(this.WebProject);
                }
            }
        }

        /// <summary>
        /// An overall safe method for creating a (custom) new page belonging to
        /// the current assigned web project.
        /// </summary>
		public WebPage FactorNewPage() {
			WebPage fi = new WebPage(this);
			return fi;
		}


        /// <summary>
        /// An overall safe method for creating a (custom) new page belonging 
        /// to the provided <see cref="WebPage"/> object but to the current assigned web project.
        /// </summary>
		public WebPage FactorNewPage(WebPage parentPage) {
			WebPage fi = new WebPage(parentPage);
			return fi;
		}


        /// <summary>
        /// An overall safe method for creating a (custom) new page belonging 
        /// to the provided <see cref="WebProjectFolder"/> object but to the current assigned web project.
        /// </summary>
		public WebPage FactorNewPage(WebProjectFolder parentProjectFolder) {
			WebPage fi = new WebPage(parentProjectFolder);
			return fi;
		}


        /// <summary>
        /// An overall safe method for creating a (custom) new project folder that only has to
        /// do with pages.
        /// </summary>
		public WebProjectFolder FactorNewProjectFolder() {
			WebProjectFolder fi = new WebProjectFolder(this);
			return fi;
		}

        /// <summary>
        /// Valid article style names as a string array.
        /// </summary>
        /// <param name="page">The page to consider for, when the page contains custom area valid lists, these lists are prefered</param>
        /// <param name="areaName">The area to consider for, when the area contains custom valid article styles lists, these lists are prefered</param>
        public string[] GetValidArticleStyleNames(WebPage page, string areaName, bool onlyUserSelectable)
        {
            TemplateProject templateProject = WebProject.PrimaryTemplateProject;
            WebPageAreaInfoCollection areaInfosParser = templateProject.GetAreaInfos(page);

            WebPageAreaInfo areaInfoParser = areaInfosParser.AreaInfos[areaName];

            List<string> listValidStyles = areaInfoParser.ValidArticleStyles;
            if (onlyUserSelectable)
            {
                // The names are copied first because the list is cleared and then refilled from
                // the copy.
                List<string> syncItems = new List<string>(listValidStyles);
                listValidStyles.Clear();
                foreach (string val in syncItems)
                {
                    if (this.WebProject.StyleManager.IsArticleStyleUserSelectable(val))
                    {
                        listValidStyles.Add(val);
                    }
                }
            }
            return listValidStyles.ToArray();
        }

        /// <summary>
        /// Valid database style names as a string array.
        /// </summary>
        /// <param name="page">The page to consider for, when the page contains custom area valid lists, these lists are prefered</param>
        /// <param name="areaName">The area to consider for, when the area contains custom valid database styles lists, these lists are prefered</param>
        public string[] GetValidDatabaseStyleNames(WebPage page, string areaName, bool onlyUserSelectable)
        {
            TemplateProject templateProject = WebProject.PrimaryTemplateProject;
            WebPageAreaInfoCollection areaInfosParser = templateProject.GetAreaInfos(page);

            WebPageAreaInfo areaInfoParser = areaInfosParser.AreaInfos[areaName];

            List<string> listValidStyles = areaInfoParser.ValidDatabaseStyles;
            if (onlyUserSelectable)
            {
                // Same copy-and-refill step as for article styles.
                List<string> syncItems = new List<string>(listValidStyles);
                listValidStyles.Clear();
                foreach (string val in syncItems)
                {
                    if (this.WebProject.StyleManager.IsDatabaseStyleUserSelectable(val))
                    {
                        listValidStyles.Add(val);
                    }
                }
            }
            return listValidStyles.ToArray();
        }

        /// <summary>
        /// Valid article style objects as a string array.
        /// </summary>
        /// <param name="page">The page to consider for, when the page contains custom area valid lists, these lists are prefered</param>
        /// <param name="areaName">The area to consider for, when the area contains custom valid article styles lists, these lists are prefered</param>
        public WebStyleBase[] GetValidArticleStyles(WebPage page, string areaName, bool onlyUserSelectable)
        {
            TemplateProject templateProject = WebProject.PrimaryTemplateProject;
            WebPageAreaInfoCollection areaInfosParser = templateProject.GetAreaInfos(page);

            WebPageAreaInfo areaInfoParser = areaInfosParser.AreaInfos[areaName];

            List<string> listValidStyles = areaInfoParser.ValidArticleStyles;

            // An empty or missing list falls back to all article style names of Normal visibility,
            // whether or not onlyUserSelectable is set.
            if (listValidStyles == null || listValidStyles.Count <= 0)
            {   // despite of onlyUserSelectable fill all valid styles into a list
                listValidStyles = new List<string>(this.WebProject.StyleManager.GetAllArticleStyleNames(WebStyleVisibilityKind.Normal));
            }

            // iterate valid styles according to each name in this list and filter out the onlyUserSelectable attribute
            // by the time a new array is filled up with valid styles
            List<WebStyleBase> validStyles = new List<WebStyleBase>();
            foreach (string val in listValidStyles)
            {
                WebArticleStyle wa = this.WebProject.StyleManager.GetArticleStyleByName(val);
                // Names without a matching style are skipped.
                if (!DBObjectBase.IsNullOrEmpty(wa))
                {
                    if ((!onlyUserSelectable) || (wa.IsUserSelectable))
                    {
                        validStyles.Add(wa);
                    }
                }
            }

            return validStyles.ToArray();
        }

        /// <summary>
        /// Valid database style objects as a string array.
        /// </summary>
        /// <param name="page">The page to consider for, when the page contains custom area valid lists, these lists are prefered</param>
        /// <param name="areaName">The area to consider for, when the area contains custom valid database styles lists, these lists are prefered</param>
        public WebStyleBase[] GetValidDatabaseStyles(WebPage page, string areaName, bool onlyUserSelectable)
        {
            TemplateProject templateProject = WebProject.PrimaryTemplateProject;
            WebPageAreaInfoCollection areaInfosParser = templateProject.GetAreaInfos(page);

            WebPageAreaInfo areaInfoParser = areaInfosParser.AreaInfos[areaName];

            List<string> listValidStyles = areaInfoParser.ValidDatabaseStyles;

            // Same fallback to all database style names of Normal visibility.
            if (listValidStyles == null || listValidStyles.Count <= 0)
            {   // despite of onlyUserSelectable fill all valid database styles into a list
                listValidStyles = new List<string>(this.WebProject.StyleManager.GetAllDatabaseStyleNames(WebStyleVisibilityKind.Normal));
            }

            // iterate valid styles according to each name in this list and filter out the onlyUserSelectable attribute
            // by the time a new array is filled up with valid styles
            List<WebStyleBase> validStyles = new List<WebStyleBase>();
            foreach (string val in listValidStyles)
            {
                WebDatabaseStyle wa = this.WebProject.StyleManager.GetDatabaseStyleByName(val);
                if (!DBObjectBase.IsNullOrEmpty(wa) && ((!onlyUserSelectable) || (wa.IsUserSelectable)))
                {
                    validStyles.Add(wa);
                }
            }

            return validStyles.ToArray();
        }

        /// <param name="categoryName">Name of category for the styles to be filtered, if empty it will consider the <see cref="WebStyleManager.StandardCategoryName"/></param>
        /// <param name="page">The page to consider for, when the page contains custom area valid lists, these lists are prefered</param>
        /// <param name="areaName">The area to consider for, when the area contains custom valid article styles lists, these lists are prefered</param>
        /// <param name="onlyUserSelectable">TRUE - consider attribute <see cref="WebStyleBase.IsUserSelectable"/> as well</param>
        /// <param name="visibilityKind">the visibility kind to respect when calling GetAllArticleStyleNames</param>
        public WebStyleBase[] GetValidArticleStylesIntelli(string categoryName, WebPage page, string areaName, bool onlyUserSelectable, WebStyleVisibilityKind visibilityKind)
        {
            TemplateProject templateProject = WebProject.PrimaryTemplateProject;
            WebPageAreaInfoCollection areaInfosParser = templateProject.GetAreaInfos(page);

            return GetValidArticleStylesIntelli(categoryName, areaInfosParser.AreaInfos[areaName], onlyUserSelectable, visibilityKind);
        }
        /// <param name="categoryName">Name of category for the styles to be filtered, if empty it will consider the <see cref="WebStyleManager.StandardCategoryName"/></param>
        /// <param name="areaInfo">The area info of the containing page to consider for when the page contains custom area valid lists, these lists are prefered</param>
        /// <param name="onlyUserSelectable">TRUE - consider attribute <see cref="WebStyleBase.IsUserSelectable"/> as well</param>
        /// <param name="visibilityKind">the visibility kind to respect when calling GetAllArticleStyleNames</param>
        public WebStyleBase[] GetValidArticleStylesIntelli(string categoryName, WebPageAreaInfo areaInfo, bool onlyUserSelectable, WebStyleVisibilityKind visibilityKind)
        {
            // The area's list is copied to an array. If it is empty, the overload below falls back
            // to all names of visibilityKind.
            return GetValidArticleStylesIntelli(categoryName, areaInfo.ValidArticleStyles.ToArray(), onlyUserSelectable, visibilityKind);
        }
        /// <param name="categoryName">Name of category for the styles to be filtered, if empty it will consider the <see cref="WebStyleManager.StandardCategoryName"/></param>
        /// <param name="validStyleNames">This string array consists of all the style names as string objects that are filtered by category and default rules before returned to the caller</param>
        /// <param name="onlyUserSelectable">TRUE - consider attribute <see cref="WebStyleBase.IsUserSelectable"/> as well</param>
        /// <param name="visibilityKind">the visibility kind to respect when calling GetAllArticleStyleNames</param>
        public WebStyleBase[] GetValidArticleStylesIntelli(string categoryName, string[] validStyleNames, bool onlyUserSelectable, WebStyleVisibilityKind visibilityKind)
        {
            if (validStyleNames == null || validStyleNames.Length <= 0)
            {   // despite of onlyUserSelectable fill all valid styles into a list
                validStyleNames = this.WebProject.StyleManager.GetAllArticleStyleNames(visibilityKind);
            }

            // iterate valid styles according to each name in this list and filter out the onlyUserSelectable attribute
            // by the time a new array is filled up with valid styles
            List<WebStyleBase> validStyles = new List<WebStyleBase>();

            // An empty category means the standard category. Categories are compared in lower
            // case, so the match ignores case.
            if (string.IsNullOrEmpty(categoryName))
            {
                categoryName = WebStyleManager.StandardCategoryName;
            }
            categoryName = categoryName.ToLowerInvariant();

            // The "all" category name matches styles of every category.
            string allCat = WebStyleManager.AllCategoryName;
            allCat = allCat.ToLowerInvariant();

            foreach (string val in validStyleNames)
            {
                WebArticleStyle wa = this.WebProject.StyleManager.GetArticleStyleByName(val);
                if (!DBObjectBase.IsNullOrEmpty(wa))
                {
                    if ((!onlyUserSelectable) || (wa.IsUserSelectable))
                    {
                        string testCat = wa.CategoryName.ToLowerInvariant();
                        if ((categoryName == allCat) || (testCat == categoryName))
                        {
                            validStyles.Add(wa);
                        }
                    }
                }
            }

            // Sorted by name, ignoring case, so the input order is not kept.
            validStyles.Sort(delegate(WebStyleBase a, WebStyleBase b) { return String.Compare(a.Name, b.Name, true); });

            return validStyles.ToArray();
        }

        /// <param name="categoryName">Name of category for the styles to be filtered, if empty it will consider the <see cref="WebStyleManager.StandardCategoryName"/></param>
        /// <param name="page">The page to consider for, when the page contains custom area valid lists, these lists are prefered</param>
        /// <param name="areaName">The area to consider for, when the area contains custom valid article styles lists, these lists are prefered</param>
        /// <param name="onlyUserSelectable">TRUE - consider attribute <see cref="WebStyleBase.IsUserSelectable"/> as well</param>
        /// <param name="visibilityKind">the visibility kind to respect when calling GetAllDatabaseStyleNames</param>
        public WebStyleBase[] GetValidDatabaseStylesIntelli(string categoryName, WebPage page, string areaName, bool onlyUserSelectable, WebStyleVisibilityKind visibilityKind)
        {
            TemplateProject templateProject = WebProject.PrimaryTemplateProject;
            WebPageAreaInfoCollection areaInfosParser = templateProject.GetAreaInfos(page);

            return GetValidDatabaseStylesIntelli(categoryName, areaInfosParser.AreaInfos[areaName], onlyUserSelectable, visibilityKind);
        }
        /// <param name="categoryName">Name of category for the styles to be filtered, if empty it will consider the <see cref="WebStyleManager.StandardCategoryName"/></param>
        /// <param name="areaInfo">The area info of the containing page to consider for when the page contains custom area valid lists, these lists are prefered</param>
        /// <param name="onlyUserSelectable">TRUE - consider attribute <see cref="WebStyleBase.IsUserSelectable"/> as well</param>
        /// <param name="visibilityKind">the visibility kind to respect when calling GetAllDatabaseStyleNames</param>
        public WebStyleBase[] GetValidDatabaseStylesIntelli(string categoryName, WebPageAreaInfo areaInfo, bool onlyUserSelectable, WebStyleVisibilityKind visibilityKind)
        {
            // The area's list is copied to an array, with the same fallback in the overload below.
            return GetValidDatabaseStylesIntelli(categoryName, areaInfo.ValidDatabaseStyles.ToArray(), onlyUserSelectable, visibilityKind);
        }
        /// <param name="categoryName">Name of category for the styles to be filtered, if empty it will consider the <see cref="WebStyleManager.StandardCategoryName"/></param>
        /// <param name="validStyleNames">This string array consists of all the style names as string objects that are filtered by category and default rules before returned to the caller</param>
        /// <param name="onlyUserSelectable">TRUE - consider attribute <see cref="WebStyleBase.IsUserSelectable"/> as well</param>
        /// <param name="visibilityKind">the visibility kind to respect when calling GetAllDatabaseStyleNames</param>
        public WebStyleBase[] GetValidDatabaseStylesIntelli(string categoryName, string[] validStyleNames, bool onlyUserSelectable, WebStyleVisibilityKind visibilityKind)
        {
            if (validStyleNames == null || validStyleNames.Length <= 0)
            {   // despite of onlyUserSelectable fill all valid styles into a list
                validStyleNames = this.WebProject.StyleManager.GetAllDatabaseStyleNames(visibilityKind);
            }

            // iterate valid styles according to each name in this list and filter out the onlyUserSelectable attribute
            // by the time a new array is filled up with valid styles
            List<WebStyleBase> validStyles = new List<WebStyleBase>();

            // Same category defaulting and case-insensitive match as for article styles.
            if (string.IsNullOrEmpty(categoryName))
            {
                categoryName = WebStyleManager.StandardCategoryName;
            }
            categoryName = categoryName.ToLowerInvariant();
            
            string allCat = WebStyleManager.AllCategoryName;
            allCat = allCat.ToLowerInvariant();

            foreach (string val in validStyleNames)
            {
                WebDatabaseStyle wa = this.WebProject.StyleManager.GetDatabaseStyleByName(val);
                if (!DBObjectBase.IsNullOrEmpty(wa))
                {
                    if ((!onlyUserSelectable) || (wa.IsUserSelectable))
                    {
                        string testCat = wa.CategoryName.ToLowerInvariant();
                        if ((categoryName == allCat) || (testCat == categoryName))
                        {
                            validStyles.Add(wa);
                        }
                    }
                }
            }

            // Sorted by name, ignoring case.
            validStyles.Sort(delegate(WebStyleBase a, WebStyleBase b) { return String.Compare(a.Name, b.Name, true); });

            return validStyles.ToArray();
        }

        /// <summary>
        /// Checks for <paramref name="page"/> to be not null, otherwise throws an ApplicationException for
        /// command refreshing view;
        /// </summary>
        /// <param name="page">mostly a page that could have caused _invalidated</param>
        public void CheckPageExists(WebPage page)
        {
            // Null and empty pages both throw, with the message asking the user to refresh the
            // view.
            if (DBObjectBase.IsNullOrEmpty(page))
            {
                throw new ApplicationException(Resources.Str_WebPageManager_TheCommandRefreshViewInTheExtrasMenu);
            }
        }
        /// <summary>
        /// Checks for <paramref name="pf"/> to be not null, otherwise throws an ApplicationException for
        /// command refreshing view;
        /// </summary>
        /// <param name="pf">mostly a page that could have caused _invalidated</param>
        public void CheckProjectFolderExists(WebProjectFolder pf)
        {
            if (DBObjectBase.IsNullOrEmpty(pf))
            {
                throw new ApplicationException(Resources.Str_WebPageManager_TheCommandRefreshViewInTheExtrasMenu2);
            }
        }


        /// <summary>
        /// This factors page with the given url (aka. query urel, absolute url) as far as the detected 
        /// file name of the given url exists.
        /// 
        /// In case of existing no page, null is returned by the caller.
        /// </summary>
        /// <param name="url">query url</param>
        /// <param name="versioningVersion">versioning version to consider form</param>
        public WebPage GetPageByUrl(string url, VersioningVersion versioningVersion)
        {
            // The url and every candidate path are lowercased, so the match ignores case.
            string url2 = url.ToLowerInvariant();
            
            string fileNameWithoutExtension = PathHelper.GetNameWithoutExtension(url2).ToLowerInvariant();
            string fileExtension = PathHelper.GetExtension(url2).ToLowerInvariant();

            // Both patterns are wrapped in %, so the SQL only requires the name and type to occur
            // somewhere in the columns. Rows with empty or NULL FileName or FileType pass too. The
            // query is a coarse pre-filter, and the exact test is the path prefix check below.
            // Example: "news/team.html" yields the name pattern "%team%".
            string figure = '%' + fileNameWithoutExtension + '%';
            string figure2 = '%' + fileExtension + '%';

            IAdoNetQuerier querier = WebProject.DataQuerier;
            string selectCommand = @"SELECT * FROM [Page] 
				WHERE 
				([FileName] LIKE @WC1 OR [FileName]='' OR [FileName] IS NULL) AND
				([FileType] LIKE @WC2 OR [FileType]='' OR [FileType] IS NULL)";
            IAdoNetParameterCollection parameters = WebProject.DataQuerier.CreateParameterCollection(
                new System.Data.Common.DbParameter[]{
				WebProject.DataQuerier.CreateParameter("@WC1", figure),
				WebProject.DataQuerier.CreateParameter("@WC2", figure2),
				});

            DataTable dt = querier.ExecuteTable(selectCommand, parameters, new DataCacheInformation("Page"));
            if (dt == null)
            {
                return null;
            }
            // Rows come in no defined order. The first row whose output path matches is returned,
            // and later matches are never looked at.
            foreach (DataRow dr in dt.Rows)
            {
                WebPage page = this.FactorNewPage();
                page.Load(dr);

                // The candidate path is built with the primary template project and the given
                // version. A local preview url therefore only matches when versioningVersion
                // produces the same prefixed name.
                string path = GetVirtualRelativePageOutputFilePath(page, this.WebProject.PrimaryTemplateProject, versioningVersion);
                path = path.ToLowerInvariant();

                // begin of comparison - make the must have EREs of detection

                // lower
                path = path.Trim(new char[] { '\\', '/' }); // trim
                path = path.Replace('\\', '/'); // \  => /

                // The url must start with the page's path after slashes are trimmed from both ends
                // and backslashes turned into '/'. Example: "/news/team.html" becomes
                // "news/team.html", which matches the url "news/team.html" at position 0. A url
                // passed with a leading slash gives position 1 and does not match.
                int position = url2.IndexOf(path);
                if (position == 0)
                {   // we found the match
                    return page;
                }
            }

            return null;
        }

        /// <summary>
        /// Like <see cref="GetAllPageIDsDeep"/> - but without project folder containers.
        /// </summary>
        /// <param name="activeMode">The active mode that means whether inactive pages are returned</param>
        /// <param name="dirtyMode">The dirty mode whether the factored pages are avoiding dependency broken themseves or all pages are returned due to this mode</param>
        public IntCollection GetAllPageIDs(PageRetrieveActiveMode activeMode, PageRetrieveDirtyMode dirtyMode)
        {
            // Delegates unchanged. Project folders are already excluded there by requiring a
            // non-zero ParentPageID.
            return this.GetAllPageIDsDeep(activeMode, dirtyMode);
        }

        /// <summary>
        /// This method grabs the IDs of all pages that are not project folders from the database.
        /// 
        /// Use me, if you don't care about the location of the page inside the web project only of the state.
        /// </summary>
        /// <param name="activeMode">The active mode that means whether inactive pages are returned</param>
        /// <param name="dirtyMode">The dirty mode whether the factored pages are avoiding dependency broken themseves or all pages are returned due to this mode</param>
        public IntCollection GetAllPageIDsDeep(PageRetrieveActiveMode activeMode, PageRetrieveDirtyMode dirtyMode)
        {
            // With OnlyDirty, a COUNT with the same conditions runs first. A result of zero
            // returns an empty collection without building and running the ID query.
            if (dirtyMode == PageRetrieveDirtyMode.OnlyDirty)
            {
                if (activeMode == PageRetrieveActiveMode.OnlyActive)
                {
                    // A page counts as dirty when its BuildState is Changed, when it is marked
                    // AlwaysBuild, or when any of its page items is marked AlwaysBuild. A
                    // ParentPageID that is NULL or 0 marks a project folder, and such rows are
                    // left out.
                    int c = Convert.ToInt32(WebProject.DataQuerier.ExecuteValue(string.Format(@"SELECT COUNT(*)
					FROM [Page] 
					WHERE [Active]=$(true) 
					AND [ParentPageID] IS NOT NULL
					AND [ParentPageID] <> 0
					AND 
					(
						[BuildState]={0}
						OR [AlwaysBuild]=$(true)
						OR 
						(
							[Page].[ID] IN 
							(
								SELECT [PageItem].[PageID] 
								FROM [PageItem] 
								WHERE [PageItem].[AlwaysBuild]=$(true)
							)
						)
					)"
                        , (int)PageBuildState.Changed), new DataCacheInformation("Page", "PageItem")));
                    if (c <= 0)
                    {   // performance trick: only if initial count of affected records > 0, do the rest of the work this function has to do
                        return new IntCollection();
                    }
                }
                else
                {
                    int c = Convert.ToInt32(WebProject.DataQuerier.ExecuteValue(string.Format(
                        @"SELECT COUNT(*)
					FROM [Page] 
					WHERE [ParentPageID] IS NOT NULL
					AND [ParentPageID] <> 0
					AND 
					(
						[BuildState]={0}
						OR [AlwaysBuild]=$(true)
						OR 
						(
							[Page].[ID] IN 
							(
								SELECT [PageItem].[PageID] 
								FROM [PageItem] 
								WHERE [PageItem].[AlwaysBuild]=$(true)
							)
						)
					)"
                        , (int)PageBuildState.Changed), new DataCacheInformation("Page", "PageItem")));
                    if (c <= 0)
                    {   // performance trick: only if initial count of affected records > 0, do the rest of the work this function has to do
                        return new IntCollection();
                    }
                }
            }
            // eg condition for must build
            string tmpSql = @"SELECT [ID] 
				FROM [Page] 
				WHERE 
				([ParentPageID] IS NOT NULL AND
				[ParentPageID] <> 0) AND
				";
            // Each appended condition ends with "AND " so the next can follow. The trimming chain
            // below removes the last connective.
            if (activeMode == PageRetrieveActiveMode.OnlyActive)
            {
                tmpSql += @"[Active]=$(true) AND ";
            }
            if (dirtyMode == PageRetrieveDirtyMode.OnlyDirty)
            {
                tmpSql += " ( ";
                // first eg
                tmpSql += string.Format(" ([BuildState]={0} OR [AlwaysBuild]=$(true)) ", (int)PageBuildState.Changed);
                // second eg
                tmpSql += " OR ";
                tmpSql += @" (
						[ID] IN 
						(
							SELECT [PageItem].[PageID] 
							FROM [PageItem] 
							WHERE [PageItem].[AlwaysBuild]=$(true)
						)
					) ";
                // remaining ANDs or the complete if nothing else found
                tmpSql += " ) AND ";
            }
            // After trimming, the statement ends in its last condition. Example without filters:
            // "...[ParentPageID] <> 0) AND" becomes "...[ParentPageID] <> 0)".
            string sqlAct = tmpSql;
            sqlAct = WebPageManager.TrimEndWord(sqlAct, "WHERE ");
            sqlAct = WebPageManager.TrimEndWord(sqlAct, "WHERE");
            sqlAct = WebPageManager.TrimEndWord(sqlAct, "AND ");
            sqlAct = WebPageManager.TrimEndWord(sqlAct, "AND");
            sqlAct = WebPageManager.TrimEndWord(sqlAct, "OR ");
            sqlAct = WebPageManager.TrimEndWord(sqlAct, "OR");

            IntCollection ret = new IntCollection();
            ret.AddRange(DBObjectBase.LoadSimpleArrayFromTable<int>(WebProject.DataQuerier.ExecuteTable(sqlAct, new DataCacheInformation("Page", "PageItem"))));
            return ret;
        }


        /// <summary>
        /// Like <see cref="GetAllPageIDsDeep"/> but factoring the pages -
        /// but without project folder containers.
        /// </summary>
        /// <param name="activeMode">The active mode that means whether inactive pages are returned</param>
        /// <param name="dirtyMode">The dirty mode whether the factored pages are avoiding dependency broken themseves or all pages are returned due to this mode</param>
        public WebPageCollection GetAllPagesDeep(PageRetrieveActiveMode activeMode, PageRetrieveDirtyMode dirtyMode)
        {
            // Same pre-count as in GetAllPageIDsDeep. Without it, a clean project would still load
            // every page row.
            if (dirtyMode == PageRetrieveDirtyMode.OnlyDirty)
            {
                if (activeMode == PageRetrieveActiveMode.OnlyActive)
                {
                    int c = Convert.ToInt32(WebProject.DataQuerier.ExecuteValue(string.Format(@"SELECT COUNT(*)
					FROM [Page] 
					WHERE [Active]=$(true) 
					AND [ParentPageID] IS NOT NULL
					AND [ParentPageID] <> 0
					AND 
					(
						[BuildState]={0}
						OR [AlwaysBuild]=$(true)
						OR 
						(
							[Page].[ID] IN 
							(
								SELECT [PageItem].[PageID] 
								FROM [PageItem] 
								WHERE [PageItem].[AlwaysBuild]=$(true)
							)
						)
					)"
                    , (int)PageBuildState.Changed), new DataCacheInformation("Page", "PageItem")));
                    if (c <= 0)
                    {   // performance trick: only if initial count of affected records > 0, do the rest of the work this function has to do
                        return new WebPageCollection();
                    }
                }
                else
                {
                    int c = Convert.ToInt32(WebProject.DataQuerier.ExecuteValue(string.Format(
                            @"SELECT COUNT(*)
					FROM [Page] 
					WHERE
					(
						[BuildState]={0}
						OR [AlwaysBuild]=$(true)
						OR 
						(
							[Page].[ID] IN 
							(
								SELECT [PageItem].[PageID] 
								FROM [PageItem] WHERE 
								[PageItem].[AlwaysBuild]=$(true)
							)
						)
					)
					AND [ParentPageID] IS NOT NULL
					AND [ParentPageID] <> 0
					"
                        , (int)PageBuildState.Changed), new DataCacheInformation("Page", "PageItem")));
                    if (c <= 0)
                    {   // performance trick: only if initial count of affected records > 0, do the rest of the work this function has to do
                        return new WebPageCollection();
                    }
                }
            }
            // eg condition for must build
            string tmpSql = @"SELECT * 
				FROM [Page] 
				WHERE 
				([ParentPageID] IS NOT NULL AND
				[ParentPageID] <> 0) AND
				";
            if (activeMode == PageRetrieveActiveMode.OnlyActive)
            {
                tmpSql += @"[Active]=$(true) AND ";
            }
            if (dirtyMode == PageRetrieveDirtyMode.OnlyDirty)
            {
                tmpSql += " ( ";
                // first eg
                tmpSql += string.Format(" ([BuildState]={0} OR [AlwaysBuild]=$(true)) ", (int)PageBuildState.Changed);
                // second eg
                tmpSql += " OR ";
                tmpSql += @"([ID] IN 
					(
						SELECT [PageID] 
						FROM [PageItem] 
						WHERE [PageItem].[AlwaysBuild]=$(true)
					)) ";
                // remaining ANDs or the complete if nothing else found
                tmpSql += " ) AND ";
            }
            string sqlAct = tmpSql;
            sqlAct = WebPageManager.TrimEndWord(sqlAct, "WHERE ");
            sqlAct = WebPageManager.TrimEndWord(sqlAct, "WHERE");
            sqlAct = WebPageManager.TrimEndWord(sqlAct, "AND ");
            sqlAct = WebPageManager.TrimEndWord(sqlAct, "AND");
            sqlAct = WebPageManager.TrimEndWord(sqlAct, "OR ");
            sqlAct = WebPageManager.TrimEndWord(sqlAct, "OR");

            WebPageCollection ret = new WebPageCollection();
            DataTable dt = WebProject.DataQuerier.ExecuteTable(sqlAct, new DataCacheInformation("Page", "PageItem"));
            if (dt != null)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    WebPage fi = FactorNewPage();
                    fi.Load(dr);
                    ret.Add(fi);
                }
            }
            return ret;
        }

        /// <summary>
        /// Gets always a collection of page ids, that have <paramref name="parentPageID"/> as root.
        /// 
        /// The page <paramref name="parentPageID"/> itself is included when it matches the active and dirty restrictions.
        /// </summary>
        /// <param name="parentPageID">the page id to factor the child page ids for (nested)</param>
        /// <param name="activeMode">The active mode that means whether inactive pages are returned</param>
        /// <param name="dirtyMode">The dirty mode whether the factored pages are avoiding dependency broken themseves or all pages are returned due to this mode</param>
        public IntCollection GetAllChildPageIDsDeep(int parentPageID, PageRetrieveActiveMode activeMode, PageRetrieveDirtyMode dirtyMode)
        {
            IntCollection ret = new IntCollection();

            // The parent ID is only added under at least one restriction and only when the parent
            // meets it. With neither restriction this test is false, so the parent itself is not
            // added and only its descendants are returned.
            if((activeMode == PageRetrieveActiveMode.OnlyActive) || (dirtyMode == PageRetrieveDirtyMode.OnlyDirty))
            {
                int c = 0;
                if(activeMode == PageRetrieveActiveMode.OnlyActive && dirtyMode == PageRetrieveDirtyMode.OnlyDirty) {
                c = Convert.ToInt32(WebProject.DataQuerier.ExecuteValue(string.Format(@"SELECT COUNT(*)
								FROM [Page] 
								WHERE 
								[Active]=$(true)
								AND 
								(
									[BuildState]={0}
									OR [AlwaysBuild]=$(true)
									OR 
									(
										[Page].[ID] IN 
										(
											SELECT [PageItem].[PageID] 
											FROM [PageItem] 
											WHERE [PageItem].[AlwaysBuild]=$(true)
										)
									)
								) AND
								[ID]={1}"
                    , (int)PageBuildState.Changed, parentPageID), new DataCacheInformation("Page", "PageItem")));
                } else if(dirtyMode == PageRetrieveDirtyMode.OnlyDirty) {
                    c = Convert.ToInt32(WebProject.DataQuerier.ExecuteValue(string.Format(@"SELECT COUNT(*)
								FROM [Page] 
								WHERE 
								(
									[BuildState]={0}
									OR [AlwaysBuild]=$(true)
									OR 
									(
										[Page].[ID] IN 
										(
											SELECT [PageItem].[PageID] 
											FROM [PageItem] WHERE 
											[PageItem].[AlwaysBuild]=$(true)
										)
									)
								) AND
								[ID]={1}"
                    , (int)PageBuildState.Changed, parentPageID), new DataCacheInformation("Page", "PageItem")));
                } else if(activeMode == PageRetrieveActiveMode.OnlyActive) {
					// With only the active restriction, the parent just has to be active.
					IAdoNetQuerier querier = WebProject.DataQuerier;
					string sqlQuery = @"SELECT COUNT(*)
							FROM [Page] 
							WHERE [Active]=$(true) AND [ID]=@ID";
					IAdoNetParameterCollection parameters = WebProject.DataQuerier.CreateParameterCollection(
						WebProject.DataQuerier.CreateParameter("@ID", parentPageID));
					c = Convert.ToInt32(querier.ExecuteValue(sqlQuery, parameters, new DataCacheInformation("Page")));
                }
                if (c > 0)
                {
                    ret.Add(parentPageID);
                }
            }
            // Descendants follow the parent in depth-first pre-order.
            ret.AddRange(doGetChildPageIDsDeep(parentPageID, activeMode, dirtyMode));
            return ret;
        }


        /// <summary>
        /// Gets always a collection of page ids, that have <paramref name="projectFolderID"/> as root.
        ///
        /// Like <see cref="WebPageManager.GetAllProjectFolderPagesDeep"/> - but only factoring the IDs.
        /// </summary>
        /// <param name="projectFolderID">the project folder page id to factor the page ids for</param>
        /// <param name="activeMode">The active mode that means whether inactive entries are returned or if it entries are NOT returned either</param>
        /// <param name="dirtyMode">The dirty mode whether the factored entries are avoiding dependency broken themseves or all entries are returned due to this mode</param>
        public IntCollection GetAllProjectFolderPageIDsDeep(int projectFolderID, PageRetrieveActiveMode activeMode, PageRetrieveDirtyMode dirtyMode)
        {
			DataTable tmpDt = null;
				
			// Selection is by [ProjectFolderID] in a single query without recursion. Rows are
			// ordered by Position, then ID, and only the ID column is read from the result.
			if (activeMode == PageRetrieveActiveMode.OnlyActive) {
				if (dirtyMode == PageRetrieveDirtyMode.OnlyDirty)
				{
					tmpDt = WebProject.DataQuerier.ExecuteTable(string.Format(@"SELECT [ID], [Active], [BuildState] 
							FROM [Page] 
							WHERE [ProjectFolderID]={0}
							AND [Active]=$(true) 
							AND 
							(
								[BuildState]={1} OR 
								[AlwaysBuild]=$(true) OR
								(
									[ID] IN 
									( 
										SELECT [PageID] 
										FROM [PageItem] 
										WHERE [PageItem].[AlwaysBuild]=$(true)
									)
								)
							)
							ORDER BY [Position], [ID]"
						, projectFolderID, (int)PageBuildState.Changed), new DataCacheInformation("Page", "PageItem"));
				} else {
					IAdoNetQuerier querier = WebProject.DataQuerier;
					string sqlQuery = @"SELECT [ID], [Active], [BuildState] 
						FROM [Page] 
						WHERE [ProjectFolderID]=@ID 
						AND [Active]=$(true)
						ORDER BY [Position], [ID]";
					IAdoNetParameterCollection parameters = WebProject.DataQuerier.CreateParameterCollection(
						WebProject.DataQuerier.CreateParameter("@ID", projectFolderID));
					tmpDt = querier.ExecuteTable(sqlQuery, parameters, new DataCacheInformation("Page"));
				}
			} else {
				if (dirtyMode == PageRetrieveDirtyMode.OnlyDirty)
				{
					tmpDt = WebProject.DataQuerier.ExecuteTable(string.Format(@"SELECT [ID], [Active], [BuildState] 
							FROM [Page] 
							WHERE [ProjectFolderID]={0}
							AND 
							(
								[BuildState]={1} OR 
								[AlwaysBuild]=$(true) OR
								(
									[ID] IN 
									( 
										SELECT [PageID] 
										FROM [PageItem] 
										WHERE [PageItem].[AlwaysBuild]=$(true)
									)
								)
							)
							ORDER BY [Position], [ID]"
						, projectFolderID, (int)PageBuildState.Changed), new DataCacheInformation("Page", "PageItem"));
				} else {
					IAdoNetQuerier querier = WebProject.DataQuerier;
					string sqlQuery = @"SELECT [ID], [Active], [BuildState] 
						FROM [Page] 
						WHERE [ProjectFolderID]=@ID
						ORDER BY [Position], [ID]";
					IAdoNetParameterCollection parameters = WebProject.DataQuerier.CreateParameterCollection(
						WebProject.DataQuerier.CreateParameter("@ID", projectFolderID));
					tmpDt = querier.ExecuteTable(sqlQuery, parameters, new DataCacheInformation("Page"));
				}
			}

            IntCollection ret = new IntCollection();
			
			if (tmpDt != null) {
				foreach (DataRow dr in tmpDt.Rows)
				{
                    ret.Add(DBHelper.ReadFieldInteger(dr["ID"]));
				}
			}


            return ret;
        }


        /// <summary>
        /// Like <see cref="WebPageManager.GetAllProjectFolderPageIDsDeep"/> - but only factoring full projected pages
        /// with all preloaded members.
        /// </summary>
        /// <param name="projectFolderID">the project folder page id to factor the pages for</param>
        /// <param name="activeMode">The active mode that means whether inactive entries are returned or if it entries are NOT returned either</param>
        /// <param name="dirtyMode">The dirty mode whether the factored entries are avoiding dependency broken themseves or all entries are returned due to this mode</param>
        public WebPageCollection GetAllProjectFolderPagesDeep(int projectFolderID, PageRetrieveActiveMode activeMode, PageRetrieveDirtyMode dirtyMode)
        {
			DataTable tmpDt = null;
				
			if (activeMode == PageRetrieveActiveMode.OnlyActive) {
				if (dirtyMode == PageRetrieveDirtyMode.OnlyDirty)
				{
					tmpDt = WebProject.DataQuerier.ExecuteTable(string.Format(@"SELECT * 
							FROM [Page] 
							WHERE [ProjectFolderID]={0}
							AND [Active]=$(true) 
							AND 
							(
								[BuildState]={1} OR	
								[AlwaysBuild]=$(true) OR 
								(
									[ID] IN 
									(
										SELECT [PageID] 
										FROM [PageItem] 
										WHERE [PageItem].[AlwaysBuild]=$(true)
									)
								)
							)
							ORDER BY [Position], [ID]"
						, projectFolderID, (int)PageBuildState.Changed), new DataCacheInformation("Page", "PageItem"));
				} else {
					IAdoNetQuerier querier = WebProject.DataQuerier;
					string sqlQuery = @"SELECT * 
						FROM [Page] 
						WHERE [ProjectFolderID]=@ID 
						AND [Active]=$(true)
						ORDER BY [Position], [ID]";
					IAdoNetParameterCollection parameters = WebProject.DataQuerier.CreateParameterCollection(
						WebProject.DataQuerier.CreateParameter("@ID", projectFolderID));
					tmpDt = querier.ExecuteTable(sqlQuery, parameters, new DataCacheInformation("Page"));
				}
			} else {
				if (dirtyMode == PageRetrieveDirtyMode.OnlyDirty)
				{
					tmpDt = WebProject.DataQuerier.ExecuteTable(string.Format(@"SELECT * 
							FROM [Page] 
							WHERE [ProjectFolderID]={0}
							AND 
							(
								[BuildState]={1} OR 
								[AlwaysBuild]=$(true) OR 
								(
									[ID] IN 
									(
										SELECT [PageID] 
										FROM [PageItem] 
										WHERE [PageItem].[AlwaysBuild]=$(true)
									)
								)
							)
							ORDER BY [Position], [ID]"
						, projectFolderID, (int)PageBuildState.Changed), new DataCacheInformation("Page", "PageItem"));
				} else {
					IAdoNetQuerier querier = WebProject.DataQuerier;
					string sqlQuery = @"SELECT * 
						FROM [Page] 
						WHERE [ProjectFolderID]=@ID
						ORDER BY [Position], [ID]";
					IAdoNetParameterCollection parameters = WebProject.DataQuerier.CreateParameterCollection(
						WebProject.DataQuerier.CreateParameter("@ID", projectFolderID));
					tmpDt = querier.ExecuteTable(sqlQuery, parameters, new DataCacheInformation("Page"));
				}
			}
			
            // A missing table gives an empty collection, never null.
            if (tmpDt == null)
            {
                return new WebPageCollection();
            }

            WebPageCollection ret = new WebPageCollection();
            foreach (DataRow dr in tmpDt.Rows)
            {
                WebPage fi = FactorNewPage();
                fi.Load(dr);
                ret.Add(fi);
            }

            return ret;
        }


        /// <summary>
        /// This checks all pages if <paramref name="id"/> is found in any of the projected rows of this table.
        /// </summary> 
        /// <param name="id">Value to check Page-Primary key to.</param>
        /// <returns>Key exists, true or false</returns>
        public bool IsAProjectFolderID(int id)
        {
            // IDs of 0 or below return false without a query. The type must match too, so a page
            // ID gives false here.
            if (id <= 0)
            {
                return false;
            }
			IAdoNetQuerier querier = WebProject.DataQuerier;
			string sqlQuery = @"SELECT COUNT(*)
						FROM [Page] 
						WHERE [ID]=@ID AND [Type]=@Type";
			IAdoNetParameterCollection parameters = WebProject.DataQuerier.CreateParameterCollection(
				WebProject.DataQuerier.CreateParameter("@ID", id),
				WebProject.DataQuerier.CreateParameter("@Type", (int)PageType.ProjectFolder));
			int c = Convert.ToInt32(querier.ExecuteValue(sqlQuery, parameters, new DataCacheInformation("Page")));
            return c > 0;
        }

        /// <summary>
        /// This checks all pages if <paramref name="id"/> is found in any of the projected rows of this table.
        /// </summary> 
        /// <param name="id">Value to check Page-Primary key to.</param>
        /// <returns>Key exists, true or false</returns>
        public bool IsAPageID(int id)
        {
            // IDs of 0 or below return false without a query. A project folder ID gives false
            // because its type differs.
            if (id <= 0)
            {
                return false;
            }
			IAdoNetQuerier querier = WebProject.DataQuerier;
			string sqlQuery = @"SELECT COUNT(*)
						FROM [Page] 
						WHERE [ID]=@ID AND [Type]=@Type";
			IAdoNetParameterCollection parameters = WebProject.DataQuerier.CreateParameterCollection(
				WebProject.DataQuerier.CreateParameter("@ID", id),
				WebProject.DataQuerier.CreateParameter("@Type", (int)PageType.Normal));
			int c = Convert.ToInt32(querier.ExecuteValue(sqlQuery, parameters, new DataCacheInformation("Page")));
            return c > 0;
        }


        /// <summary>
        /// Factors the found page by searching it by <paramref name="objectID"/>.
        /// </summary>
        /// <param name="objectID">Value to check Page-Primary object to.</param>
        public WebProjectFolder GetProjectFolderByObjectID(string objectID)
        {
            if (string.IsNullOrEmpty(objectID))
            {
                return null;
            }
            lock (_cacheLock)
            {
                // load from cache
                if (((IActivatableCache)this).IsCacheActive)
                {
                    WebProjectFolder cachedPage = _cacheFor_Pages.FindByObjectID(objectID) as WebProjectFolder;
                    if (cachedPage != null)
                    {
                        return cachedPage;
                    }
                }
    			// end cache wrapped code
				
				IAdoNetQuerier querier = WebProject.DataQuerier;
                string sqlQuery = @"SELECT * 
						FROM [Page] 
						WHERE [ObjectID]=@Oid";
				// A cached entry that is not a WebProjectFolder counts as a miss after the cast,
				// so the row is loaded again and a second entry with the same ObjectID is added to
				// the cache.
				IAdoNetParameterCollection parameters = WebProject.DataQuerier.CreateParameterCollection(
                    WebProject.DataQuerier.CreateParameter("@Oid", objectID));
                DataRow dr = querier.ExecuteRow(sqlQuery, parameters, new DataCacheInformation("Page"));
                if (dr == null)
                {
                    return null;
                }
                WebProjectFolder fi = FactorNewProjectFolder();
                fi.Load(dr);
    			// store in cache
                if (((IActivatableCache)this).IsCacheActive)
                {
                    // also save to cache
                    _cacheFor_Pages.Add(fi);
                }
    			// end cache wrapped code
                return fi;
            }
        }


        /// <summary>
        /// Factors the first found page of type <see cref="PageType.ProjectFolder" />.
        /// 
        /// For restriction <paramref name="activeMode"/>, 
        /// You can decide whether the rows for the returned data object are taken from all rows in the table or only from the activated ones;
        /// please see the documentation for <see cref="PageRetrieveActiveMode"/>.
        /// </summary>
        public WebProjectFolder GetFirstProjectFolder(PageRetrieveActiveMode activeMode, PageRetrieveVisibilityMode visibilityMode)
        {
            string sqlQuery = "SELECT TOP 1 * FROM [Page] WHERE ";
            if (activeMode == PageRetrieveActiveMode.OnlyActive)
            {
                sqlQuery += "Active=$(true) AND ";
            }
            if (visibilityMode == PageRetrieveVisibilityMode.OnlyVisible)
            {
                sqlQuery += "Visible=$(true) AND ";
            }
            // Project folders are the rows without a parent. With both filters the clause reads
            // "Active=$(true) AND Visible=$(true) AND ParentPageID IS NULL".
            sqlQuery += "ParentPageID IS NULL ORDER BY [Position], [ID]";
            DataRow dr = WebProject.DataQuerier.ExecuteRow(sqlQuery, new DataCacheInformation("Page"));
            if (dr == null)
            {
                return null;
            }
            WebProjectFolder fi = FactorNewProjectFolder();
            fi.Load(dr);
            return fi;
        }


        /// <summary>
        /// Factors the found page with field value of <see cref="WebPage.ObjectID" />
        /// equal to <paramref name="objectID"/>, null if not found.
        /// </summary>
        /// <param name="objectID">value to search for</param>
        public WebPage GetPageByObjectID(string objectID)
        {
            if (string.IsNullOrEmpty(objectID))
            {
                return null;
            }
            // The lock covers the cache check, the load and the insert, so two callers of this
            // method do not both add the same page. Add and FindByObjectID take the same lock
            // again; Monitor locks are reentrant, so the nesting does not block.
            lock (_cacheLock)
            {
                // load from cache
                if (((IActivatableCache)this).IsCacheActive)
                {
                    // While cached, every caller gets the same instance, so changes made to it are
                    // seen by all callers.
                    WebPage cachedPage = _cacheFor_Pages.FindByObjectID(objectID);
                    if (cachedPage != null)
                    {
                        return cachedPage;
                    }
                }
    			// end cache wrapped code
				
				IAdoNetQuerier querier = WebProject.DataQuerier;
                string sqlQuery = @"SELECT *
						FROM [Page] 
						WHERE [ObjectID]=@ID";
				IAdoNetParameterCollection parameters = WebProject.DataQuerier.CreateParameterCollection(
                    WebProject.DataQuerier.CreateParameter("@ID", objectID));
                DataRow dr = querier.ExecuteRow(sqlQuery, parameters, new DataCacheInformation("Page"));
                if (dr == null)
                {
                    return null;
                }
                WebPage fi = FactorNewPage();
                fi.Load(dr);
    			// store in cache
                if (((IActivatableCache)this).IsCacheActive)
                {
                    // also save to cache
                    _cacheFor_Pages.Add(fi);
                }
    			// end cache wrapped code
                return fi;
            }
        }


        /// <summary>
        /// Factors all pages of type <see cref="PageType.ProjectFolder" />.
        /// 
        /// For restriction <paramref name="activeMode"/>, 
        /// You can decide whether the rows for the returned data object are taken from all rows in the table or only from the activated ones;
        /// please see the documentation for <see cref="PageRetrieveActiveMode"/>.
        /// </summary>
        public WebProjectFolderCollection GetAllProjectFolders(PageRetrieveActiveMode activeMode, PageRetrieveVisibilityMode visibilityMode)
        {
            string sqlQuery = "SELECT * FROM [Page] WHERE ";
            if (activeMode == PageRetrieveActiveMode.OnlyActive)
            {
                sqlQuery += "[Active]=$(true) AND ";
            }
            if (visibilityMode == PageRetrieveVisibilityMode.OnlyVisible)
            {
                sqlQuery += "[Visible]=$(true) AND ";
            }
            sqlQuery += "[ParentPageID] IS NULL ORDER BY [Position], [ID]";
            DataTable dt = WebProject.DataQuerier.ExecuteTable(sqlQuery, new DataCacheInformation("Page"));
            if (dt == null)
            {
                return new WebProjectFolderCollection();
            }
            WebProjectFolderCollection ret = new WebProjectFolderCollection();
            foreach (DataRow dr in dt.Rows)
            {
                WebProjectFolder fi = FactorNewProjectFolder();
                fi.Load(dr);
                ret.Add(fi);
            }
            return ret;
        }

        /// <summary>
        /// Factors all page IDs of type <see cref="PageType.ProjectFolder" />.
        /// 
        /// For restriction <paramref name="activeMode"/>, 
        /// You can decide whether the rows for the returned data object are taken from all rows in the table or only from the activated ones;
        /// please see the documentation for <see cref="PageRetrieveActiveMode"/>.
        /// </summary>
        public IntCollection GetAllProjectFolderIDs(PageRetrieveActiveMode activeMode, PageRetrieveVisibilityMode visibilityMode)
        {
            string sqlQuery = "SELECT [ID] FROM [Page] WHERE ";
            if (activeMode == PageRetrieveActiveMode.OnlyActive)
            {
                sqlQuery += "[Active]=$(true) AND ";
            }
            if (visibilityMode == PageRetrieveVisibilityMode.OnlyVisible)
            {
                sqlQuery += "[Visible]=$(true) AND ";
            }
            sqlQuery += "[ParentPageID] IS NULL ORDER BY [Position], [ID]";
            DataTable dt = WebProject.DataQuerier.ExecuteTable(sqlQuery, new DataCacheInformation("Page"));
            if (dt == null)
            {
                return new IntCollection();
            }
            IntCollection ret = new IntCollection();
            foreach (DataRow dr in dt.Rows)
            {
                int tempID;
                DBHelper.ReadField(out tempID, dr["ID"]);
                ret.Add(tempID);

            }
            return ret;
        }


        /// <summary>
        /// Gets all page IDs of the direct children of the parent <paramref name="parentPageID" />. 
        /// 
        /// For restriction <paramref name="activeMode"/>, 
        /// You can decide whether the rows for the returned data object are taken from all rows in the table or only from the activated ones;
        /// please see the documentation for <see cref="PageRetrieveActiveMode"/>.
        /// 
        /// For restriction <paramref name="visibilityMode"/>, 
        /// You can decide whether the rows for the returned data object are taken from all rows in the table or only from the visible ones;
        /// please see the documentation for <see cref="PageRetrieveVisibilityMode"/>.
        /// </summary>
        /// <param name="parentPageID">ID of the parent page.</param>
        public IntCollection GetAllChildPageIDs(int parentPageID, PageRetrieveActiveMode activeMode, PageRetrieveVisibilityMode visibilityMode)
        {
            string sqlQuery = "SELECT [ID] FROM [Page] WHERE ";
            if (activeMode == PageRetrieveActiveMode.OnlyActive)
            {
                sqlQuery += "[Active]=$(true) AND ";
            }
            if (visibilityMode == PageRetrieveVisibilityMode.OnlyVisible)
            {
                sqlQuery += "[Visible]=$(true) AND ";
            }
            sqlQuery += string.Format("[ParentPageID]={0} ORDER BY [Position], [ID]", parentPageID);
            DataTable dt = WebProject.DataQuerier.ExecuteTable(sqlQuery, new DataCacheInformation("Page"));
            if (dt == null)
            {
                return new IntCollection();
            }
            IntCollection ret = new IntCollection();
            foreach (DataRow dr in dt.Rows)
            {
                int tempID;
                DBHelper.ReadField(out tempID, dr["ID"]);
                ret.Add(tempID);

            }
            return ret;
        }


        /// <summary>
        /// Gets all <see cref="WebPage"/>s that are hierarchically in root of the current project folder.
        /// 
        /// For restriction <paramref name="activeMode"/>, 
        /// You can decide whether the rows for the returned data object are taken from all rows in the table or only from the activated ones;
        /// please see the documentation for <see cref="PageRetrieveActiveMode"/>.
        /// 
        /// For restriction <paramref name="visibilityMode"/>, 
        /// You can decide whether the rows for the returned data object are taken from all rows in the table or only from the visible ones;
        /// please see the documentation for <see cref="PageRetrieveVisibilityMode"/>.
        /// </summary>
        /// <param name="projectFolder">The project folder whose direct children are returned.</param>
        public WebPageCollection GetGlobalPages(WebProjectFolder projectFolder, PageRetrieveActiveMode activeMode, PageRetrieveVisibilityMode visibilityMode)
        {
            string sqlQuery = "SELECT * FROM [Page] WHERE ";
            if (activeMode == PageRetrieveActiveMode.OnlyActive)
            {
                sqlQuery += "[Active]=$(true) AND ";
            }
            if (visibilityMode == PageRetrieveVisibilityMode.OnlyVisible)
            {
                sqlQuery += "[Visible]=$(true) AND ";
            }
            // projectFolder must not be null; its ID is formatted into the statement.
            sqlQuery += string.Format("[ParentPageID]={0} ORDER BY [Position], [ID]", projectFolder.ID);
            DataTable dt = WebProject.DataQuerier.ExecuteTable(sqlQuery, new DataCacheInformation("Page"));
            if (dt == null)
            {
                return new WebPageCollection();
            }
            WebPageCollection ret = new WebPageCollection();
            foreach (DataRow dr in dt.Rows)
            {
                WebPage fi = FactorNewPage();
                fi.Load(dr);
                ret.Add(fi);
            }
            return ret;
        }


        /// <summary>
        /// Gets the active and visible pages of the given hierarchy level (1..n) on the path
        /// of the active page.
        /// 
        /// THIS METHOD should only rely on p_hierarchy_level and active page, because it is used by WebPagingAgent!
        /// </summary>
        public WebPageCollection GetPagesForLevel(WebProjectFolder projectFolder, int activePageID, int hierarchyLevel)
        {
            // Level 1 is the active, visible children of the project folder itself. No path walk
            // is needed for it.
            if (hierarchyLevel == 1)
            {
                return this.GetGlobalPages(projectFolder, PageRetrieveActiveMode.OnlyActive, PageRetrieveVisibilityMode.OnlyVisible);
            }
            WebPageCollection tempColl = this.GetPathToRootPages(projectFolder, activePageID);
			int intcount = tempColl.Count;
            // The path list holds the active page at index 0 and the topmost page below the
            // project folder last. Level n reads the children of the element at count - (n - 1).
            // Example with three pages [active, parent, top]: level 2 gives index 2, the children
            // of top. Level 3 gives index 1, the children of parent. Level 4 gives index 0, the
            // children of the active page. Level 5 gives -1 and an empty collection.
            int tempPos = (hierarchyLevel - 1);
            int realIdx = intcount-tempPos;
            // Levels below 1 or deeper than the active page's children fall outside the list and
            // give an empty collection, not an exception.
            if ((realIdx >= 0) && (realIdx < intcount))
            {
                return this.WebProject.PageManager.GetPageChildPages(tempColl[realIdx], PageRetrieveActiveMode.OnlyActive, PageRetrieveVisibilityMode.OnlyVisible);
            }
            return new WebPageCollection();
        }


        /// <summary>
        /// Gets a collection of WebPage objects with the given <paramref name="activePageID" /> as 
        /// the last item (bottom most) up to the root page (top most). So the collection begins 
        /// with the page matching <paramref name="activePageID" />.
        /// 
        /// Note that the search ends at project folder boundaries.
        /// 
        /// THIS METHOD should only rely on p_hierarchy_level and active page, because it is used by WebPagingAgent!
        /// </summary>
        public WebPageCollection GetPathToRootPages(WebProjectFolder projectFolder, int activePageID)
        {
            WebPageCollection ret = new WebPageCollection();
            // activePageID must resolve to an existing page, since the loop reads its parent.
            WebPage page = this.GetPageByID(activePageID);
            ret.Add(page);
            // The walk stops before a project folder, so the folder is never in the result. The
            // collection runs from the active page up to the topmost page below the folder.
            while ((!page.IsParentEmpty) && (!page.IsParentPageAProjectFolder))
            {
                page = page.ParentPage;
                ret.Add(page);
            }
            return ret;
        }




        /// <summary>
        /// Gets a collection of WebPage objects from the root page (top most) down to
        /// the page with the given <paramref name="activePageID" /> (bottom most).
        ///
        /// This doesn't end when <see cref="WebPage.IsParentPageAProjectFolder"/>, but it does when
        /// the gathered object is empty.
        /// 
        /// THIS METHOD should only rely on p_hierarchy_level and active page, because it is used by WebPagingAgent!
        /// </summary>
        public WebPageCollection GetPathToRootPagesIgnoreProjectFolders(int activePageID)
        {
            WebPageCollection ret = new WebPageCollection();
            WebPage page = this.GetPageByID(activePageID);
            ret.Add(page);
            while ((page != null) && (!page.IsParentEmpty))
            {
				// When the parent is a project folder, the walk steps to the folder and continues
				// from there, so folders are included, unlike in GetPathToRootPages.
				if (page.IsParentPageAProjectFolder) {
					page = page.ProjectFolder;
				} else {
					page = page.ParentPage;
				}
                ret.Add(page);
            }
            // Reversed so the root comes first and the active page last.
            ret.Reverse();
            return ret;
        }




        /// <summary>
        /// Gets the <see cref="WebPage"/> in the root of the project folder with the highest available ordering position,
        /// so 0 is higher than 1.
        /// </summary>
        /// <param name="projectFolder">Top project folder to search pages for</param>
        /// <param name="activeMode">
        /// You can decide whether the rows for the returned data object are taken from all rows in the table or only from the activated ones;
        /// please see the documentation for <see cref="PageRetrieveActiveMode"/>.
        /// </param>
        /// <param name="visibilityMode">
        /// You can decide whether the rows for the returned data object are taken from all rows in the table or only from the visible ones;
        /// please see the documentation for <see cref="PageRetrieveVisibilityMode"/>.
        /// </param>
        public WebPage GetFirstGlobalPage(WebProjectFolder projectFolder, PageRetrieveActiveMode activeMode, PageRetrieveVisibilityMode visibilityMode)
        {
            string sqlQuery = "SELECT TOP 1 * FROM Page WHERE ";
            if (activeMode == PageRetrieveActiveMode.OnlyActive)
            {
                sqlQuery += "Active=$(true) AND ";
            }
            if (visibilityMode == PageRetrieveVisibilityMode.OnlyVisible)
            {
                sqlQuery += "Visible=$(true) AND ";
            }
            sqlQuery += string.Format("ParentPageID={0} ORDER BY [Position], [ID]", projectFolder.ID);
            DataRow dr = WebProject.DataQuerier.ExecuteRow(sqlQuery, new DataCacheInformation("Page"));
            if (dr == null)
            {
                return null;
            }
            WebPage fi = FactorNewPage();
            fi.Load(dr);
            return fi;
        }

        /// <summary>
        /// Gets the first global <see cref="WebPage"/> with the provided position (order position).
        /// </summary>
        /// <param name="projectFolder">Top project folder to search pages for</param>
        /// <param name="position">index of order position to search for in global pages of the provided project folder</param>
        public WebPage GetGlobalPageByPosition(WebProjectFolder projectFolder, int position)
        {
            // The result comes from the current query provider, which
            // SwitchToQueryProviderForRendering and IsCacheActive replace.
            return _queryProvider.GetGlobalPageByPosition(projectFolder, position);
        }


        /// <summary>
        /// Gets the page name of the page with the given <paramref name="id"/>.
        /// Mind, that the name can be not unique, but it should.
        /// </summary>
        public string GetPageNameByID(int id)
        {
            IAdoNetQuerier querier = WebProject.DataQuerier;
            string sqlQuery = @"SELECT [Name]
				FROM [Page] 
				WHERE [ID]=@ID";
            IAdoNetParameterCollection parameters = WebProject.DataQuerier.CreateParameterCollection(
                WebProject.DataQuerier.CreateParameter("@ID", id));
            object o = querier.ExecuteValue(sqlQuery, parameters, new DataCacheInformation("Page"));
            return ConvertHelper.ToString(o);
        }


        /// <summary>
        /// This factors all pages, that have the given <paramref name="backPackInfoKey"/>
        /// defined.
        /// </summary>
        /// <param name="backPackInfoKey">Name of the backback-info-value to search pages for.</param>
        public WebPageCollection GetPagesWithBackpackInfoKey(string backPackInfoKey)
        {
            // Only backpack entries bound to pages are considered, and the key must match exactly.
            // The key is escaped and written into the statement.
            DataTable dt = WebProject.DataQuerier.ExecuteTable(string.Format(@"SELECT * FROM [Page] 
				WHERE [ID] IN 
				(
					SELECT [RefID] 
					FROM [BackpackInfo] 
					WHERE [RefType]={0} AND [Name]='{1}'
				)
				ORDER BY [Position], [ID]", (int)WebBackPackInfo.ReferenceType.Page, DBHelper.EscapeSql(backPackInfoKey))
                , new DataCacheInformation("Page", "BackpackInfo"));
            if (dt == null)
            {
                return new WebPageCollection();
            }
            WebPageCollection ret = new WebPageCollection();
            foreach (DataRow dr in dt.Rows)
            {
                WebPage fi = FactorNewPage();
                fi.Load(dr);
                ret.Add(fi);
            }
            return ret;

        }


        /// <summary>
        /// This factors the first page with matching backpack info key and value.
        /// </summary>
        /// <param name="backPackInfoKey">The key to check for in backpack info</param>
        /// <param name="backPackInfoValue">The value to check in the found key backpack info</param>
        public WebPage GetPageByBackpackInfoKeyValue(string backPackInfoKey, string backPackInfoValue)
        {
            DataRow dr = WebProject.DataQuerier.ExecuteRow(string.Format(@"SELECT * FROM [Page] 
				WHERE [ID] IN 
				(
					SELECT [RefID] 
					FROM [BackpackInfo] 
					WHERE [RefType]={0} AND [Name]='{1}' AND [Value]='{2}'
				)
				ORDER BY [Position], [ID]", (int)WebBackPackInfo.ReferenceType.Page, DBHelper.EscapeSql(backPackInfoKey), DBHelper.EscapeSql(backPackInfoValue))
                , new DataCacheInformation("Page", "BackpackInfo"));
            // If several pages match, the first by Position, then ID, is returned.
            if (dr == null)
            {
                return null;
            }
            WebPage fi = FactorNewPage();
            fi.Load(dr);
            return fi;

        }


        
        /// <summary>
        /// Like <see cref="GetTotalNumberOfPages(WebProjectFolder, PageRetrieveActiveMode, PageRetrieveDirtyMode)"/> for
        /// all page of category <see cref="PageType.Normal"/>.
        /// </summary>
        /// <param name="activeMode">The active mode whether inactive pages are returned</param>
        /// <param name="dirtyMode">The dirty mode whether the factored pages are avoiding dependency broken themseves or all pages are returned due to this mode</param>
        public int GetTotalNumberOfPages(PageRetrieveActiveMode activeMode, PageRetrieveDirtyMode dirtyMode)
        {
            // The clause always starts with the Type condition, so it is never empty and WHERE is
            // always added. The last condition's trailing AND is trimmed.
            string whereClause = string.Format(" [Type]={0} AND ", (int)PageType.Normal);
            if (activeMode == PageRetrieveActiveMode.OnlyActive)
            {
                whereClause += " [Active]=$(true) AND ";
            }
            if (dirtyMode == PageRetrieveDirtyMode.OnlyDirty)
            {
                whereClause += " ( ";
                whereClause += string.Format(" ([BuildState]={0} OR [AlwaysBuild]=$(true)) ", (int)PageBuildState.Changed);
                whereClause += " OR ";
                whereClause += @"([ID] IN 
					(
						SELECT [PageItem].[PageID] 
						FROM [PageItem] 
						WHERE [PageItem].[AlwaysBuild]=$(true)
					)) ";
                whereClause += " ) AND ";
            }
            whereClause = whereClause.TrimEnd(new char[] { }); // empty trim() for TrimEnd()
            whereClause = WebPageManager.TrimEndWord(whereClause, "AND");


            string commandText = "SELECT COUNT(*) AS cnt FROM [Page] ";
            if (!string.IsNullOrEmpty(whereClause))
            {
                commandText = commandText + " WHERE " + whereClause;
            }

            int cnt = Convert.ToInt32(WebProject.DataQuerier.ExecuteValue(commandText, new DataCacheInformation("Page", "PageItem")));
            return cnt;
        }


        /// <summary>
        /// Like <see cref="GetTotalNumberOfPages(PageRetrieveActiveMode, PageRetrieveDirtyMode)"/> - for
        /// all pages of the given <paramref name="projectFolder"/>.
        /// </summary>
        public int GetTotalNumberOfPages(WebProjectFolder projectFolder, PageRetrieveActiveMode activeMode, PageRetrieveDirtyMode dirtyMode)
        {
            string whereClause = string.Empty;
            if (activeMode == PageRetrieveActiveMode.OnlyActive)
            {
                whereClause += " Active=$(true) AND ";
            }
            if (dirtyMode == PageRetrieveDirtyMode.OnlyDirty)
            {
                whereClause += string.Format(@" 
					(
						[BuildState]={0} OR 
						[AlwaysBuild]=$(true) OR
						([ID] IN 
						(
							SELECT [PageID] 
							FROM [PageItem] 
							WHERE [PageItem].[AlwaysBuild]=$(true)
						))
					) ", (int)PageBuildState.Changed);
            }
            // Without a restriction the clause stays empty. The AND before ProjectFolderID is only
            // added when something precedes it. Example with OnlyActive: "Active=$(true) AND
            // [ProjectFolderID]=7". Unlike the overload above, there is no Type filter here.
            whereClause = whereClause.TrimEnd(new char[] { }); // empty trim() for TrimEnd()
            whereClause = WebPageManager.TrimEndWord(whereClause, "AND");


            if (!string.IsNullOrEmpty(whereClause)) whereClause += " AND ";

            whereClause += string.Format(" [ProjectFolderID]={0} ", projectFolder.ID);


            string commandText = "SELECT COUNT(*) AS cnt FROM [Page] ";
            if (!string.IsNullOrEmpty(whereClause))
            {
                commandText = commandText + " WHERE " + whereClause;
            }

            int cnt = Convert.ToInt32(WebProject.DataQuerier.ExecuteValue(commandText, new DataCacheInformation("Page", "PageItem")));
            return cnt;
        }


        /// <summary>
        /// This gets the highest order position of the child pages of <paramref name="page"/>.
        /// When <paramref name="page"/> is empty, the highest position of the pages without
        /// parent is returned.
        /// </summary>
        public int GetHighestChildPagePosition(WebPage page)
        {
            // A null or empty page selects the positions of the rows without a parent.
            if (DBObjectBase.IsNullOrEmpty(page))
            {
                int intRet = Convert.ToInt32(WebProject.DataQuerier.ExecuteValue(@"SELECT MAX([Position]) 
					FROM [Page] 
					WHERE [ParentPageID] IS NULL", new DataCacheInformation("Page")));
                return intRet;
            }
			IAdoNetQuerier querier = WebProject.DataQuerier;
            string sqlQuery = @"SELECT MAX([Position]) 
					FROM [Page] 
					WHERE [ParentPageID]=@ID";
            IAdoNetParameterCollection parameters = WebProject.DataQuerier.CreateParameterCollection(
                WebProject.DataQuerier.CreateParameter("@ID", page.ID));
            int ret = Convert.ToInt32(querier.ExecuteValue(sqlQuery, parameters, new DataCacheInformation("Page")));
            return ret;
        }

        /// <summary>
        /// This gets the lowest order position of the child pages of <paramref name="page"/>.
        /// When the page has no ID yet, the lowest position of the pages without
        /// parent is returned.
        /// </summary>
        public int GetLowestChildPagePosition(WebPage page)
        {
            // page must not be null. An ID of 0 or below, as on an unsaved page, selects the rows
            // without a parent.
            if (page.ID > 0)
            {
				IAdoNetQuerier querier = WebProject.DataQuerier;
                string sqlQuery = @"SELECT MIN([Position]) 
					FROM [Page] 
					WHERE [ParentPageID]=@ID";
				IAdoNetParameterCollection parameters = WebProject.DataQuerier.CreateParameterCollection(
					WebProject.DataQuerier.CreateParameter("@ID", page.ID));
                int ret = Convert.ToInt32(querier.ExecuteValue(sqlQuery, parameters, new DataCacheInformation("Page")));
                return ret;
            }
            int ret2 = Convert.ToInt32(WebProject.DataQuerier.ExecuteValue(@"SELECT MIN([Position]) 
				FROM [Page] 
				WHERE [ParentPageID] IS NULL", new DataCacheInformation("Page")));
            return ret2;
        }



        /// <summary>
        /// Associates the root folder with the folder of <paramref name="page"/> to factor what path the page has in the web site.
        /// This path is used relative to the template and its AreaInfo's base output path.
        /// </summary>
        /// <param name="pf">project folder of the page</param>
        /// <param name="page">page to get the folder path for</param>
        public string GetVirtualPageFolder(WebProjectFolder pf, WebPage page)
        {
            return this.GetVirtualPageFolderPath(pf, page.RootFolderName, page.FolderName);
        }

		
        /// <summary>
        /// Associate <paramref name="rootFolder"/> with <paramref name="folderName"/> to factor what path the page has in the web site.
        /// This path can be used relative to the template and its AreaInfo's base output path.
        /// 
        /// So given <paramref name="rootFolder"/> is eg / or empty and <paramref name="folderName"/> is "base/team"
        /// then the result is "/base/team". A <paramref name="folderName"/> beginning with "/" is
        /// appended to the folder name of the project folder instead.
        /// </summary>
        /// <param name="pf">project folder of the page</param>
        /// <param name="rootFolder">folder name of root folder</param>
        /// <param name="folderName">folder name of current child folder</param>
        public string GetVirtualPageFolderPath(WebProjectFolder pf, string rootFolder, string folderName)
        {
			string path;
			// There are three cases by folderName. One starting with '/' is placed under the
			// project folder's FolderName, e.g. pf "/site/" and "/team" give "/site/team". An
			// empty folderName takes rootFolder as it stands. Otherwise folderName is joined under
			// rootFolder, e.g. "/" and "team" give "/team", and "/base" and "team" give
			// "/base/team".
			if (!string.IsNullOrEmpty(folderName) && folderName.IndexOf('/') == 0) {
				// absolute path to a page overwrites root folder
                path = pf.FolderName;
				// pf is read only in this branch. A null FolderName counts as empty, giving just
				// folderName.
				if (path == null) path = string.Empty;
                // Trailing slashes are removed because folderName brings its own leading one.
                path = path.TrimEnd(new char[] { '/' });
				path += folderName; // no slashes, cause dir starts absolutely
			} else if (string.IsNullOrEmpty(folderName)) {
				path = rootFolder; // could be '/'
			} else {
				if (rootFolder == @"/") {
					path = '/' + folderName;
				} else {
					path = rootFolder + '/' + folderName;
				}
			}
            return path;
        }


		/// <summary>
		/// Get the relative path that is factored of the comparison between the two provided virtual folder paths.
		/// Equal leading parts of both paths are stripped, then one "../" is inserted for each remaining
		/// folder of <paramref name="pathFrom"/>.
		/// </summary>
		/// <param name="pathFrom">Virtual from path</param>
		/// <param name="pathTo">Virtual to path</param>
        public string GetRelativePathFromTo(string pathFrom, string pathTo)
        {
			// The unmodified target is kept for the fallback at the end. Identical paths such as
			// "/a.html" to "/a.html" empty both sides, and the fallback then yields the target's
			// file name "a.html" instead of an empty url.
			string retOri = pathTo;
			// Null paths are treated as empty. An empty pathFrom ends the stripping at once, so no
			// "../" is written.
			if (pathFrom == null)  pathFrom = string.Empty;
			if (pathTo == null) pathTo = string.Empty;
			
			string ret = string.Empty;
			
            // if equal, strip and check again
			int hardMaxProtection = 0;
			// Strips equal leading segments pair by pair. Example: from "/news/2005/a.html" to
			// "/news/team.html". Pass one compares the empty first segments and drops both leading
			// slashes. Pass two drops "news". Pass three meets "2005" against "team.html" and
			// stops, leaving "2005/a.html" and "team.html". The result is "../team.html".
			for ( ; hardMaxProtection < 30; ) {
				if (string.IsNullOrEmpty(pathFrom)) break;
				string[] tmpCompFrom = pathFrom.Split(new char[] { '/' });
				string[] tmpCompTo = pathTo.Split(new char[] { '/' });
				string tmpComp1From = (tmpCompFrom.Length > 0)? tmpCompFrom[0]: string.Empty;
				string tmpComp1To = (tmpCompTo.Length > 0)? tmpCompTo[0]: string.Empty;
				// Stops at the first differing segment. Both remainders are kept from there on,
				// and a target that runs out first compares as an empty segment.
				if (tmpComp1From != tmpComp1To) break;
				// A segment never contains '/', so trimming its own characters from the start
				// stops at the next '/' and removes exactly that segment. For a path starting with
				// '/', the first segment is empty and gives an empty array. TrimStart with an
				// empty array trims white space, and the next line then drops the slash.
				pathFrom = pathFrom.TrimStart(tmpComp1From.ToCharArray());
				pathFrom = pathFrom.TrimStart(new char[] { '/' });
				pathTo = pathTo.TrimStart(tmpComp1To.ToCharArray());
				pathTo = pathTo.TrimStart(new char[] { '/' });
                ++hardMaxProtection;
                // Throws once 30 equal leading segments have been stripped, even when the paths
                // would have ended on the next pass.
                if (hardMaxProtection >= 30)
                {
                    throw new ApplicationException(Resources.Str_WebPageManager_TheNestingLevelIsTooDeep);
                }
			}

			// count the slashes of the remaing part (when some "directories" higher up could match)
			int number = 0;
            // Counts the '/' left in pathFrom. Each one is a folder to climb out of, e.g. the
            // remainder "2005/a.html" has one slash and gives one "../".
            for (int j = 0; ((pathFrom != null) && (pathFrom.IndexOf('/', j) != -1)); j = pathFrom.IndexOf('/', j) + 1)
            {
                ++number;
            }
			
			// just insert one "../" for a "/" seen
            for (int i = 0; i < number; ++i)
            {
                ret += "../";
                pathTo = pathTo.TrimStart(new char[] { '/' });
            }
			
			// insert remaining part
			ret += pathTo;
			// Leading slashes are dropped so the result is always relative.
			ret = ret.TrimStart(new char[] { '/' });
			
			// if none of the matchers, apply pathTo name (sitemap) only
			if (string.IsNullOrEmpty(ret))
			{
				ret = PathHelper.GetNameWithExtension(retOri);
			}

			return ret;
        }





        /// <summary>
        /// Gets the relative virtual url - beginning not with a "/" - from <paramref name="pageFrom"/> to <paramref name="pageTo"/>.
        /// </summary>
        /// <param name="pageFrom">Source page to start search from</param>
        /// <param name="pageTo">Target page to search for</param>
        /// <param name="templateFrom">template from for custom related outputting</param>
        /// <param name="templateTo">template to for custom related outputting</param>
        /// <param name="versioningVersion">versioning version to consider the outputs of the included pages with ones</param>
        public string GetRelativeVirtualPageUrlFromTo(WebPage pageFrom, WebPage pageTo, TemplateProject templateFrom, TemplateProject templateTo, VersioningVersion versioningVersion)
        {
            // A page with a TargetUrl links there directly, made well-formed, whatever the
            // templates and version.
            if ((DBObjectBase.IsNullOrEmpty(pageTo)) || (string.IsNullOrEmpty(pageTo.TargetUrl)))
            {
                string pageFromUrl = GetVirtualRelativePageOutputFilePath(pageFrom, templateFrom, versioningVersion);

                string pageToUrl;
                // A missing or inactive target is replaced by the bad url configured on the source
                // page's project folder.
                if ((DBObjectBase.IsNullOrEmpty(pageTo)) || (!(this.IsPageActive(pageTo))))
                {
                    pageToUrl = GetBadUrlAddress(pageFrom, templateFrom, versioningVersion);
                }
                else
                {
                    pageToUrl = GetVirtualRelativePageOutputFilePath(pageTo, templateTo, versioningVersion);
                }
                string url2 = GetRelativePathFromTo(pageFromUrl, pageToUrl);

                string urlPostfix = this.WebProject.AttributeManager.LookupGlobalAttributeValue("url_postfix");
                if (!String.IsNullOrEmpty(urlPostfix))
                {
                    // Only the placeholder text "#attribute(url_postfix)" is appended, not the
                    // attribute's value, and only when the global attribute is non-empty.
                    url2 += "#attribute(url_postfix)";
                }

                return url2;
            }
            else
            {
                string targUrl = pageTo.TargetUrl;
                targUrl = ProducerStringHelper.GetWellFormedUrl(targUrl);
                return targUrl;
            }
        }






        
        /// <summary>
        /// Gets the supposed url of the bad url where is page should redirect to when
        /// its status is invisible or inactive (or deleted).
        /// </summary>
        /// <param name="page">the page whose properties check the necessity for redirection, eg. for it's <see cref="WebProjectFolder"/> saved bad url path</param>
        public string GetBadUrlAddress(WebPage page, TemplateProject templateProject, VersioningVersion versioningVersion)
        {
            WebProjectFolder pf = page.ProjectFolder;
            string objID;

            // Only a bad url that refers to a page resolves. Any other kind, or a page that cannot
            // be found, gives null. The result is that page's virtual output path for the given
            // template and version.
            if (WebHelper.DetectObjectType(pf.BadUrlAddress, out objID) == ObjectType.Page)
            {
                WebPage bp = this.GetPageByObjectID(objID);
                if (DBObjectBase.IsNullOrEmpty(bp))
                {
                    return null;
                }
                string targUrl = this.GetVirtualRelativePageOutputFilePath(bp, templateProject, versioningVersion);
                return targUrl;
            }
            else
            {
                return null;
            }
        }



        /// <summary>
        /// Generates a valid object id based on the provided <paramref name="name"/>. Actual examples 
        /// of an object identifier are: blue_is_my_favourite_color, sidebar__further_2004, status_10_video-15_10-2005.
        /// 
        /// In the case of no usable identifier based on the <paramref name="name"/>, or when no unused
        /// identifier is found after a few attempts, a new GUID is returned.
        /// </summary>
        /// <param name="name">Name of the page - not the identifier - to apply the generated OID on.</param>
        /// <param name="ignoreID">The ID of the page to ignore when checking whether the identifier is already in use</param>
        public string GeneratePageObjectID(string name, int ignoreID)
        {
            string objectID = ProducerStringHelper.MakeValidObjectID(name, "_");
            // A name without usable characters gives a GUID straight away.
            if (string.IsNullOrEmpty(objectID))
            {
                Guid guid = Guid.NewGuid();
                return guid.ToString();
            }

            int counter = 0;
            bool isInUse;
            string temp;
            do
            {
                // Candidates are the base, then base_01 to base_10, e.g. "team", "team_01", …,
                // "team_10". On the twelfth pass counter is 11 and a GUID is returned instead.
                // Each candidate costs one database query.
                if(counter > 10) { 
                    return Guid.NewGuid().ToString();
                }
                if (counter == 0)
                {
                    temp = objectID;
                }
                else
                {
                    temp = string.Format("{0}{1}{2:00}", objectID, "_", counter);
                }
                ++counter;
                isInUse = this.IsPageObjectIDInUse(temp, ignoreID);
            }
            while (isInUse);

            return temp;
        }

        /// <summary>
        /// Generates a valid file name based on the provided <see cref="WebPage.Name"/>.
        /// Actual examples for a file name are: blob-is-my-favourite-color.pdf, team.php, index.html.
        /// </summary>
        /// <param name="page">The provided page isn't modified, but the data of the page is used to construct valid unique file name</param>
        public string GeneratePageFileName(WebPage page)
        {
            return GeneratePageFileName(page.Name, page.ID, page.RootFolderName, page.FolderName);
        }

        /// <summary>
        /// Generates a valid file name based on the provided <paramref name="name"/>.
        /// Actual examples for a file name are: blob-is-my-favourite-color.pdf, team.php, index.html.
        /// </summary>
        /// <param name="name">Name to generate the file name based on with help of <see cref="ProducerStringHelper.MakeValidObjectID"/>.</param>
        /// <param name="ignoreID">ID of the page to ignore when checking for pages with the same root folder and folder.</param>
        /// <param name="pageRootFolderName">In this root folder name the page's file name have to be unique.</param>
        /// <param name="pageFolderName">In this folder name the page's file name have to be unique.</param>
        public string GeneratePageFileName(string name, int ignoreID, string pageRootFolderName, string pageFolderName)
        {
            string nameCalc = ProducerStringHelper.MakeValidObjectID(name, "-");
            if (string.IsNullOrEmpty(nameCalc))
            {
                Guid guid = Guid.NewGuid();
                return guid.ToString();
            }

            int counter = 0;
            bool isInUse;
            string temp;
            do
            {
                if(counter > 10) { 
                    return Guid.NewGuid().ToString();
                }
                if (counter == 0)
                {
                    temp = nameCalc;
                }
                else
                {
                    temp = string.Format("{0}{1}{2:00}", nameCalc, "-", counter);
                }
                // Each candidate is lowercased before the check, e.g. "team", then "team-01". The
                // same retry limit and GUID fallback apply as for object IDs.
                temp = temp.ToLowerInvariant();
                ++counter;
                // Uniqueness is checked only within the same root folder and folder, ignoring the
                // page with ignoreID.
                isInUse = this.hasOtherPagesWithSamePath(ignoreID, pageRootFolderName, pageFolderName, temp);
            }
            while (isInUse);

            return temp;
        }

        /// <summary>
        /// Checks whether the provided <paramref name="page"/> itself is marked as not to cache its page items,
        /// or whether it contains any page item in the given area with the dont cache attribute on.
        /// </summary>
        /// <param name="page">the page to check</param>
        /// <param name="activeMode">check for active and inactive page items as well</param>
        /// <param name="areaName">the name of the area in a page</param>
        public bool HasPageDontCacheItems(WebPage page, string areaName, PageRetrieveActiveMode activeMode)
        {
            // A null page or an empty area name gives false, even when the page's own flag is set.
            if (DBObjectBase.IsNullOrEmpty(page) || string.IsNullOrEmpty(areaName))
            {
                return false;
            }
            // The page-level flag decides before any page item is queried.
            if (page.DontCachePageItems)
            {
                return true;
            }
            string where = string.Empty;
            // OnlyActive also requires the item's workflow state to be Activated.
            if (activeMode == PageRetrieveActiveMode.OnlyActive)
            {
                where = string.Format(@"AND [Active]=$(true) AND [WorkflowState]={0}", (int)WorkflowState.Activated);
            }
            string sqlQuery = string.Format(
                @"SELECT COUNT(*) 
						FROM [PageItem] 
						WHERE [PageID]={0}
						AND [Area]='{1}' 
						AND [DontCache]=$(true) {2}"
                , page.ID
                , DBHelper.EscapeSql(areaName)
                , where);
            int cnt = Convert.ToInt32(this.WebProject.DataQuerier.ExecuteValue(sqlQuery, new DataCacheInformation("PageItem")));
            return cnt > 0;
        }


        /// <summary>
        /// Checks whether an page with object id <paramref name="objectID"/> 
        /// already exists.
        /// </summary>
        /// <param name="objectID">object id to check ^^</param>
        public bool IsPageObjectIDInUse(string objectID)
        {
            // ignoreID 0 excludes no page, since IDs of 0 or below are treated as no page
            // elsewhere in this class.
            return this.IsPageObjectIDInUse(objectID, 0);
        }

        /// <summary>
        /// Checks whether an page with object id <paramref name="objectID"/>,
        /// with a difference to page with ID of <paramref name="ignoreID"/>
        /// already exists.
        /// </summary>
        /// <param name="objectID">object id to check ^^</param>
        /// <param name="ignoreID">id of the page to ignore in the query</param>
        public bool IsPageObjectIDInUse(string objectID, int ignoreID)
        {
            IAdoNetQuerier querier = WebProject.DataQuerier;
            string sqlQuery = @"SELECT COUNT(*)
				FROM [Page] 
				WHERE [ObjectID]=@OID AND [ID]<>@ID";
            IAdoNetParameterCollection parameters = WebProject.DataQuerier.CreateParameterCollection(
                WebProject.DataQuerier.CreateParameter("@OID", objectID),
                WebProject.DataQuerier.CreateParameter("@ID", ignoreID));
            int n = Convert.ToInt32(querier.ExecuteValue(sqlQuery, parameters, new DataCacheInformation("Page")));
            return n > 0;
        }


        /// <summary>
        /// Checks if any other page has the same name and path of the given <paramref name="page"/>.
        /// </summary>
        /// <param name="page">The provided page isn't modified, but the data of the page is used to construct valid unique file name</param>
        public bool HasOtherPagesWithSamePath(WebPage page)
        {
            // The page's own row is excluded by its ID. An unsaved page with ID 0 is compared
            // against every row.
            return hasOtherPagesWithSamePath(page.ID, page.RootFolderName, page.FolderName, page.FileName);
        }


        /// <summary>
        /// Checks if object id <paramref name="objectID"/> lies in DB, and if so
        /// it tries to convert the current <paramref name="objectID"/> to another 
        /// unique one. The page with ID <paramref name="ignoreID"/> is not considered.
        /// </summary>
        /// <param name="objectID">object id to check ^^</param>
        /// <param name="ignoreID">id of the page to ignore in the query</param>
        public string MakePageObjectIDUnique(string objectID, int ignoreID)
        {
            // An ID not in use is returned unchanged; only an ID already in use is altered.
            bool isIn = this.IsPageObjectIDInUse(objectID, ignoreID);
            if (!isIn)
            {
                return objectID;
            }

            string objectIDInc = objectID;
            if (string.IsNullOrEmpty(objectIDInc))
            {
                Guid guid = Guid.NewGuid();
                return guid.ToString();
            }

            int counter = 0;
            bool isInUse;
            string objectIDTemp;
            do
            {
                if(counter > 10) { 
                    return Guid.NewGuid().ToString();
                }
                if (counter == 0)
                {
                    objectIDTemp = objectIDInc;
                }
                else
                {
                    // Suffixes run "_01" to "_10" after the unchanged ID, then a GUID, e.g. "x",
                    // "x_01", …, "x_10".
                    objectIDTemp = string.Format("{0}_{1:00}", objectIDInc, counter);
                }
                ++counter;
                isInUse = this.IsPageObjectIDInUse(objectIDTemp, ignoreID);
            }
            while (isInUse);

            return objectIDTemp;
        }


        /// <summary>
        /// When setting of pages cascaded <see cref="WebPage.FolderName"/>
        /// and/or <see cref="WebPage.RootFolderName"/> are valued, this function can
        /// be used for propagating it to a given pageID's child pages (coming up in
        /// the entirety of future levels).
        /// </summary>
        public void PropagatePageFolders(int pageID)
        {
			IntCollection idsForRecursion = new IntCollection();
			// Children of pageID are opened for update. Only RootFolder is rewritten; Folder stays
			// as entered.
			using (IAdoNetUpdater datUp = WebProject.DataQuerier.CreateUpdater()) {
	            datUp.Open(new DataCacheInformation("Page"), string.Format(@"SELECT *
					FROM [Page] 
					WHERE [ParentPageID]={0}", pageID));
	            if (datUp.Table != null)
				{
					foreach (DataRow dr in datUp.Rows) {
						IAdoNetQuerier querier = WebProject.DataQuerier;
						string sqlQuery = @"SELECT [RootFolder], [Folder] 
								FROM [Page] 
								WHERE [ID]=@ID";
						IAdoNetParameterCollection parameters = WebProject.DataQuerier.CreateParameterCollection(
							WebProject.DataQuerier.CreateParameter("@ID", DBHelper.ReadFieldString(dr["ParentPageID"])));
						// Every row re-reads the same parent, pageID. If that parent row is
						// missing, "/" is written.
						DataRow drParent = querier.ExecuteRow(sqlQuery, parameters, new DataCacheInformation("Page"));
						string newValue;
						if (drParent == null)
						{
							newValue = "/";
                        
							dr["RootFolder"] = newValue;
						} else {
							WebPage fi = GetPageByID(DBHelper.ReadFieldInteger(dr["ID"]));
                        	WebProjectFolder pf = fi.ProjectFolder;
							// The child's new root is the parent's folder path, built from the
							// parent's RootFolder and Folder. Example: root "/" and folder "team"
							// give "/team". An empty result stores NULL.
							newValue = GetVirtualPageFolderPath(pf, DBHelper.ReadFieldString(drParent["RootFolder"]), DBHelper.ReadFieldString(drParent["Folder"]));
							if (string.IsNullOrEmpty(newValue))
							{
								dr["RootFolder"] = DBNull.Value; // delete value
							} else {
								dr["RootFolder"] = DBHelper.WriteField(newValue);
							}
                        
						}
                    
						idsForRecursion.Add(DBHelper.ReadFieldInteger(dr["ID"]));
					}
					// Rows are written before recursing, so the next level reads its parent's
					// updated RootFolder.
					datUp.Update();
            	}
			}
			// Recursion starts after the updater is disposed and descends one level per call.
			foreach (int id in idsForRecursion) {
				this.PropagatePageFolders(id);
			}
        }




        /// <summary>
        /// Gets the distinct (sorted) enumeration of the page folder names.
        /// </summary>
        public string[] GetDistinctEnteredFolderNames()
        {
			// NULL folders and "/" are left out.
			DataTable dt = WebProject.DataQuerier.ExecuteTable(
				@"SELECT DISTINCT [Folder] 
				FROM [Page] 
				WHERE [Folder] IS NOT NULL AND [Folder]<>'/' 
				ORDER BY [Folder]", new DataCacheInformation("Page"));
			List<string> ret = new List<string>();
			if (dt != null) {
				string tmpStr;
				foreach (DataRow dr in dt.Rows) {
					DBHelper.ReadField(out tmpStr, dr["Folder"]);
					ret.Add(tmpStr);
				}
			}
			return ret.ToArray();
        }


        /// <summary>
        /// This grabs an enumeration of pairs with Name and unique ID of
        /// this object of all existing database persisted instances.
        /// </summary>
        public Pair<string, string>[] GetAllNamesAndObjectIDs()
        {
            DataTable dt = WebProject.DataQuerier.ExecuteTable(
                @"SELECT [Name], [ObjectID]
				FROM [Page] 
				ORDER BY [Name], [ObjectID]", new DataCacheInformation("Page"));
            if (dt == null)
            {
                // Null only when no table comes back. An empty table gives an empty array.
                return null;
            }
            List<Pair<string, string>> ret = new List<Pair<string, string>>();
            foreach (DataRow dr in dt.Rows)
            {
                Pair<string, string> p = new Pair<string, string>();
                p.One = DBHelper.ReadFieldString(dr["Name"]);
                p.Two = DBHelper.ReadFieldString(dr["ObjectID"]);
                ret.Add(p);
            }
            return ret.ToArray();
        }

        /// <see cref="IWebPage.IsActive" /> and <see cref="WebHelper.IsActive" />
        public bool IsPageActive(WebPage page)
        {
            // Null gives false. Otherwise the active flag is combined with the begin and end
            // dates.
            return page != null && WebHelper.IsActive(page.IsActive, page.ActiveBegin, page.ActiveEnd);
        }

        #endregion

        /// <summary>
        /// Note, that pages are sorted by position and ID, so the order of the provided ids is not kept.
        /// </summary>
        public WebPageCollection GetPagesByIDs(int[] ids)
        {
            // Null or empty input returns an empty collection without a query.
            if (ids == null || ids.Length <= 0)
            {
                return new WebPageCollection();
            }

            string sqlIds = string.Empty;
            // The IDs are integers, so the list can be built as text. Duplicate IDs still return
            // each page once.
            foreach (int id in ids)
            {
                if (!string.IsNullOrEmpty(sqlIds))
                    sqlIds += ",";
                sqlIds += id.ToString();
            }

            string commandText = string.Format(@"SELECT *
					FROM [Page]
					WHERE [ID] IN ({0})
					ORDER BY [Position], [ID]", sqlIds);
            DataTable dt = WebProject.DataQuerier.ExecuteTable(commandText, new DataCacheInformation("Page"));
            if (dt == null)
            {
                return new WebPageCollection();
            }
            else
            {
                WebPageCollection coll = new WebPageCollection();
                foreach (DataRow dr in dt.Rows)
                {
                    WebPage page = FactorNewPage();
                    page.Load(dr);
                    coll.Add(page);
                }
                return coll;
            }
        }

        /// <summary>
        /// This allows a fast and bulk loading of page members, that are mostly needed for UI representation.
        /// The following members should be set properly with contents of the database:
        /// 
        /// UI relevant:
        /// <list type="bullet">
        /// <item><see cref="IWebPage.Name"/></item>
        /// <item><see cref="IWebPage.ObjectID"/></item>
        /// <item><see cref="IWebPage.IsActive"/></item>
        /// <item><see cref="IWebPage.IsVisible"/></item>
        /// <item><see cref="IWebPage.ProjectFolderID"/></item>
        /// <item><see cref="IWebPage.Include"/></item>
        /// <item><see cref="IWebPage.Action"/></item>
        /// <item><see cref="IWebPage.ParentPageID"/></item>
        /// <item><see cref="IWebPage.IsPublicVisible"/></item>
        /// <item><see cref="IWebPage.FolderFlags"/></item>
        /// 
        /// Other:
        /// <item><see cref="IWebPage.HierarchyLevel"/></item>
        /// <item><see cref="IWebPage.HasChildPages"/></item>
        /// <item><see cref="IWebPage.VisualIdentification"/></item>
        /// <item><see cref="IWebPage.ParentProjectFolderID"/></item>
        /// </list> 
        /// </summary>
        public IWebPage GetVisualPageInfoByID(int pageID)
        {
            // The row comes from CalculatedPageView. ChildCount counts every direct child in Page,
            // active or not.
            DataRow dr = WebProject.DataQuerier.ExecuteRow(string.Format(@"SELECT 
					p.*, 
					(
						SELECT COUNT(*)
 						FROM [Page] 
						WHERE [Page].[ParentPageID]={0}
					) 
					AS [ChildCount]
 					FROM [CalculatedPageView] p
					WHERE p.[ID]={0}", pageID)
                , new DataCacheInformation("Page", "PrecalculatedValue"));
            if (dr == null)
            {
                return null;
            }
            VisualPageInfo pageInfo = new VisualPageInfo(this.WebProject);
            pageInfo.Load(dr);
            return pageInfo;
        }


        /// <summary>
        /// Like <see cref="GetVisualPageInfoByID"/> but instead of one object an ordered collection
        /// of children of <paramref name="parentPageID"/> typed by <see cref="VisualPageInfo" />.
        /// </summary>
        public List<IWebPage> GetVisualPageInfosByParentID(int parentPageID)
        {
            // Ordered by Position, then Name, unlike the ID tie-break used by the Page queries.
            DataTable dt = WebProject.DataQuerier.ExecuteTable(string.Format(@"SELECT 
					p.*, 
					(
						SELECT COUNT(*)
 						FROM [Page]
						WHERE [Page].[ParentPageID]=p.[ID]
					) 
					AS [ChildCount]
 					FROM [CalculatedPageView] p
					WHERE p.[ParentPageID]={0}
					ORDER BY p.[Position], p.[Name]", parentPageID)
                , new DataCacheInformation("Page", "PrecalculatedValue"));
            List<IWebPage> coll = new List<IWebPage>();
            if (dt != null)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    IWebPage pageInfo = new VisualPageInfo(this.WebProject);
                    pageInfo.Load(dr);
                    coll.Add(pageInfo);
                }
            }
            return coll;
        }

        /// <summary>
        /// Like <see cref="GetVisualPageInfosByParentID"/> for the pages without parent,
        /// returning an ordered collection of project folders, typed by <see cref="VisualPageInfo" />.
        /// </summary>
        public List<IWebPage> AllVisualPageInfoProjectFolders {
            get {
                // Here a project folder is a row whose ParentPageID is 0 or NULL, while
                // GetAllProjectFolders tests only for NULL.
                DataTable dt = WebProject.DataQuerier.ExecuteTable(@"SELECT 
					p.*, 
					(
						SELECT COUNT(*)
 						FROM [Page] 
						WHERE [Page].[ParentPageID]=p.[ID]
					) 
					AS [ChildCount]
 					FROM [CalculatedPageView] p
					WHERE p.[ParentPageID]=0 OR p.[ParentPageID] IS NULL
					ORDER BY p.[Position], p.[Name]", new DataCacheInformation("Page", "PrecalculatedValue"));
                List<IWebPage> coll = new List<IWebPage>();
                if (dt != null)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        IWebPage pageInfo = new VisualPageInfo(this.WebProject);
                        pageInfo.Load(dr);
                        coll.Add(pageInfo);
                    }
                }
                return coll;
            }
        }


        /// <summary>
        /// Loads all pages of type <see cref="PageType.Normal"/>.
        /// </summary>
        /// <param name="filter">filter pages by</param>
        /// <returns>a collection of pages, that may or may not be empty (not null);</returns>
        public WebPageCollection GetAllPages(PageRetrieveFilterMode filter)
        {
            string tmpSql;
            switch (filter)
            {
                // The default case is listed first: any filter value other than the two below
                // returns all pages. MenuInvisible selects Visible=false, and Inactive selects
                // Active=false.
                default:
                    tmpSql = string.Format(
							@"SELECT *
 							FROM [CalculatedPageView]
							WHERE [Type]={0}
							ORDER BY [Position], [Name]
							", (int)PageType.Normal);
                    break;
                case PageRetrieveFilterMode.MenuInvisible:
                    tmpSql = string.Format(
							@"SELECT *
	 							FROM [CalculatedPageView]
								WHERE [Type]={0} AND
								[Visible]=$(false)
								ORDER BY [Position], [Name]
								", (int)PageType.Normal);
                    break;
                case PageRetrieveFilterMode.Inactive:
                    tmpSql = string.Format(
							@"SELECT *
		 							FROM [CalculatedPageView]
									WHERE [Type]={0} AND
									[Active]=$(false)
									ORDER BY [Position], [Name]
									", (int)PageType.Normal);
                    break;
            }
            DataTable dt = WebProject.DataQuerier.ExecuteTable(tmpSql, new DataCacheInformation("Page", "PrecalculatedValue"));

            WebPageCollection coll = new WebPageCollection();
            if (dt != null)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    WebPage fi = FactorNewPage();
                    fi.Load(dr);
					if (!DBObjectBase.IsNullOrEmpty(fi)) { // in this case means don't account redundancy
	                    coll.Add(fi);
					}
                }
            }
            return coll;
        }


        /// <summary>
        /// Factors the found page by searching it by <paramref name="id"/>.
        /// </summary>
        /// <param name="id">ID of the page to find</param>
        public WebPage GetPageByID(int id)
        {
            return GetPageByID(id, DataCacheUsage.Normal);
        }

        /// <summary>
        /// Factors the found page by searching it by <paramref name="id"/>.
        /// </summary>
        /// <param name="id">ID of the page to find</param>
        /// <param name="cacheUsage">The cacheusage to use while making the retrieval of the page by id</param>
        public WebPage GetPageByID(int id, DataCacheUsage cacheUsage)
        {
            if (id <= 0)
            {
                return null;
            }
            // ResetCache skips the cache both ways, the lookup and the insert, so the freshly
            // loaded object does not go into the cache. IDs of 0 or below return null without any
            // query.
            if (cacheUsage != DataCacheUsage.ResetCache && ((IActivatableCache)this).IsCacheActive)
            {
                WebPage cachedPage = _cacheFor_Pages.FindByID(id);
                if (cachedPage != null)
                {
                    return cachedPage;
                }
            }
            // The result comes from whichever query provider is current. A null result is stored
            // as well, and the finders skip null entries.
            WebPage fi = _queryProvider.GetPageByID(id);
            if (cacheUsage != DataCacheUsage.ResetCache && ((IActivatableCache)this).IsCacheActive)
            {
                // also save to cache
                _cacheFor_Pages.Add(fi);
            }
            return fi;
        }

        /// <summary>
        /// Factors a statistics object about all pages based on counters.
        /// </summary>
        public PageStatistics GetPageStatistics()
        {
            PageStatistics tmp = new PageStatistics();

            object o;
            o = WebProject.DataQuerier.ExecuteValue(string.Format(
                @"SELECT COUNT(*)
 					FROM [Page]
					WHERE [Type]={0}", (int)PageType.Normal), new DataCacheInformation("Page"));
            tmp.TotalPagesCount = Convert.ToInt32(o);

            o = WebProject.DataQuerier.ExecuteValue(string.Format(
                @"SELECT COUNT(*)
 					FROM [Page]
					WHERE [Type]={0} AND [Active]=$(true)", (int)PageType.Normal), new DataCacheInformation("Page"));
            // PagesInternetVisibleCount counts Active pages, and PagesMenuVisibleCount counts
            // Visible pages. Only pages of type Normal are counted.
            tmp.PagesInternetVisibleCount = Convert.ToInt32(o);

            o = WebProject.DataQuerier.ExecuteValue(string.Format(
                @"SELECT COUNT(*)
 					FROM [Page]
					WHERE [Type]={0} AND [Visible]=$(true)", (int)PageType.Normal), new DataCacheInformation("Page"));
            tmp.PagesMenuVisibleCount = Convert.ToInt32(o);

            o = WebProject.DataQuerier.ExecuteValue(string.Format(
                @"SELECT COUNT(*)
 					FROM [Page]
					WHERE [Type]={0} AND [TargetUrl] IS NOT NULL AND [TargetUrl]<>''", (int)PageType.Normal), new DataCacheInformation("Page"));
            // A page counts as having a url when TargetUrl is neither NULL nor ''.
            tmp.PagesWithUrlCount = Convert.ToInt32(o);

            return tmp;
        }

        /// <summary>
        /// Gets all dependency dirty reasons as ordered collection (ordered oldest first) as array.
        /// </summary>
        public DependencyDirtyReason[] GetAllDependencyDirtyReasons()
        {
            DataTable dt = WebProject.DataQuerier.ExecuteTable(@"SELECT *
				FROM [DependencyDirtyReason]
				ORDER BY [Date] ASC, [ID] ASC", new DataCacheInformation("DependencyDirtyReason"));
            if (dt == null)
            {
                return null;
            }
            List<DependencyDirtyReason> coll = new List<DependencyDirtyReason>();
            foreach (DataRow dr in dt.Rows)
            {
                DependencyDirtyReason obj = new DependencyDirtyReason(this.WebProject);
                obj.Load(dr);
                coll.Add(obj);
            }

            // Returns null, not an empty array, when no reason is stored.
            if (coll.Count <= 0)
            {
                return null;
            }
            else
            {
                return coll.ToArray();
            }
        }

        /// <summary>
        /// Clears all dependency dirty reasons.
        /// </summary>
        public void ClearDependencyDirtyReasons()
        {
            WebProject.DataQuerier.ExecuteNonQuery(string.Format(
                @"DELETE
				FROM [DependencyDirtyReason]"
                ), new DataCacheInformation("DependencyDirtyReason"));
        }

        /// <summary>
        /// Like <see cref="GetDistinctPageKeywordsNotInPage(WebPage)"/> but 
        /// for all pages.
        /// </summary>
        public string[] GetDistinctPageKeywords()
        {
            DataTable dt = WebProject.DataQuerier.ExecuteTable(@"SELECT DISTINCT ([IndexKeyword])
				FROM [PageIndexKeyword]
				ORDER BY [IndexKeyword] ASC", new DataCacheInformation("PageIndexKeyword"));
            if (dt == null)
            {
                return null;
            }
            List<string> coll = new List<string>();
            foreach (DataRow dr in dt.Rows)
            {
                string s;
                DBHelper.ReadField(out s, dr["IndexKeyword"]);
                // Blank keywords are skipped.
                if (!string.IsNullOrEmpty(s) && s.Trim().Length > 0)
                {
                    coll.Add(s);
                }
            }

            // Returns null, not an empty array, when no keyword remains.
            if (coll.Count <= 0)
            {
                return null;
            }
            else
            {
                return coll.ToArray();
            }
        }


        /// <summary>
        /// Factors distinct page index keywords (string array), that are NOT bound
        /// to the given page.
        /// </summary>
        public string[] GetDistinctPageKeywordsNotInPage(WebPage page)
        {
			IAdoNetQuerier querier = WebProject.DataQuerier;
            // A keyword is listed when at least one row of another page carries it, even if this
            // page carries it as well.
            string tmpSqlQuery = @"SELECT DISTINCT ([IndexKeyword])
				FROM [PageIndexKeyword]
				WHERE [PageID]<>@PageID
				ORDER BY [IndexKeyword] ASC";
			IAdoNetParameterCollection parameters = WebProject.DataQuerier.CreateParameterCollection(
				WebProject.DataQuerier.CreateParameter("PageID", page.ID));
            DataTable dt = querier.ExecuteTable(tmpSqlQuery, parameters, new DataCacheInformation("PageIndexKeyword"));
            if (dt == null)
            {
                return null;
            }
            List<string> coll = new List<string>();
            foreach (DataRow dr in dt.Rows)
            {
                string s;
                DBHelper.ReadField(out s, dr["IndexKeyword"]);
                if (!string.IsNullOrEmpty(s) && s.Trim().Length > 0)
                {
                    coll.Add(s);
                }
            }

            // Returns null, not an empty array, when no keyword remains.
            if (coll.Count <= 0)
            {
                return null;
            }
            else
            {
                return coll.ToArray();
            }
        }

        /// <summary>
        /// Factor <see cref="WebPage"/> objects found by the given <paramref name="pageIDs"/>.
        /// </summary>
        /// <param name="pageIDs">The page IDs to retrieve the related rows of.</param>
        public WebPageCollection GetPagesWithIDs(int[] pageIDs)
        {
            WebPageCollection ret = new WebPageCollection();
            if (pageIDs != null && pageIDs.Length > 0)
            {
                StringBuilder sb = new StringBuilder();
                foreach (int id in pageIDs)
                {
                    if (sb.Length > 0) { sb.Append(','); }
                    sb.Append(id);
                }

                // No ORDER BY here, so rows come in whatever order the database returns.
                DataTable dt = WebProject.DataQuerier.ExecuteTable(string.Format(
					@"SELECT *
 					FROM [Page]
					WHERE [ID] IN ({0})", sb.ToString())
                    , new DataCacheInformation("Page"));
                if (dt != null)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        WebPage fi = FactorNewPage();
                        fi.Load(dr);
                        ret.Add(fi);
                    }
                }
            }
            return ret;
        }


        /// <summary>
        /// Gets all pages found by the given <paramref name="sql"/>.
        /// </summary>
        /// <param name="sql">Sql parameter for database request</param>
        /// <param name="dataCacheInformation">which tables does this sql command touch?</param>
        public WebPageCollection GetPagesBySql(string sql, DataCacheInformation dataCacheInformation)
        {
            WebPageCollection ret = new WebPageCollection();
            DataTable dt = WebProject.DataQuerier.ExecuteTable(sql, dataCacheInformation);
            if (dt != null)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    WebPage fi = FactorNewPage();
                    fi.Load(dr);
                    ret.Add(fi);
                }
            }
            return ret;
        }


        /// <summary>
        /// Associates the method for querying pages from database 
        /// all child pages of the given <paramref name="page"/>.
        /// </summary>
        /// <param name="page">The parent page to get the child pages from</param>
        /// <param name="activeMode">Active or all child pages</param>
        /// <param name="visibilityMode">Visible or all child pages</param>
        public WebPageCollection GetPageChildPages(IWebPage page, PageRetrieveActiveMode activeMode, PageRetrieveVisibilityMode visibilityMode)
        {
            // Each call wraps the provider's result in a new collection.
            return new WebPageCollection(_queryProvider.GetPageChildPages(page, activeMode, visibilityMode));
        }

        /// <summary>
        /// Associates the method for querying pages from database 
        /// all child pages of the given <paramref name="page"/> and all
        /// underlying recursively.
        /// </summary>
        /// <param name="page">The parent page to get the child pages from</param>
        /// <param name="activeMode">Active or all child pages</param>
        /// <param name="visibilityMode">Visible or all child pages</param>
        public WebPageCollection GetPageChildPagesDeep(IWebPage page, PageRetrieveActiveMode activeMode, PageRetrieveVisibilityMode visibilityMode)
        {
            return new WebPageCollection(_queryProvider.GetPageChildPagesDeep(page, activeMode, visibilityMode));
        }


        /// <summary>
        /// Counts the number of children of the provided <paramref name="page"/> according 
        /// to restriction for visiblity and active states. See <see cref="WebPageQueryProviderBase.GetPageChildCount"/> for more.
        /// </summary>
        /// <param name="page">The parent page to get the child pages from</param>
        /// <param name="activeMode">Active or all child pages</param>
        /// <param name="visibilityMode">Visible or all child pages</param>
        public int GetPageChildCount(IWebPage page, PageRetrieveActiveMode activeMode, PageRetrieveVisibilityMode visibilityMode)
        {
            return _queryProvider.GetPageChildCount(page, activeMode, visibilityMode);
        }

        /// <summary>
        /// Counts the number of children of the provided <paramref name="page"/> and all underlying
        /// recursively according to restriction for visiblity and active states. See the method
        /// <see cref="WebPageQueryProviderBase.GetPageChildCountDeep"/> for more.
        /// </summary>
        /// <param name="page">The parent page to get the child pages from</param>
        /// <param name="activeMode">Active or all child pages</param>
        /// <param name="visibilityMode">Visible or all child pages</param>
        public int GetPageChildCountDeep(IWebPage page, PageRetrieveActiveMode activeMode, PageRetrieveVisibilityMode visibilityMode)
        {
            return _queryProvider.GetPageChildCountDeep(page, activeMode, visibilityMode);
        }

        /// <summary>
        /// Returns true, if the provided <paramref name="page"/> does have any child pages according
        /// to restriction for visiblity and active states. It returns false otherwise, see the method <see cref="WebPageQueryProviderBase.GetPageChildCount"/> 
        /// for more.
        /// </summary>
        /// <param name="page">The parent page to get the child pages from</param>
        /// <param name="activeMode">Active or all child pages</param>
        /// <param name="visibilityMode">Visible or all child pages</param>
        public bool HasPageChildren(IWebPage page, PageRetrieveActiveMode activeMode, PageRetrieveVisibilityMode visibilityMode)
        {
            return this.GetPageChildCount(page, activeMode, visibilityMode) > 0;
        }

        /// <summary>
        /// Stores the WebPage.BuildState property for multiple <see cref="WebPage"/> at once.
        /// </summary>
        /// <param name="pageIDs">Array of pages to store the provided build state for.</param>
        internal void StorePagesBuildState(int[] pageIDs, PageBuildState buildState)
        {
            // An empty array sends no query, and the array must not be null. Only the database is
            // updated; WebPage objects already held keep their BuildState.
            if (pageIDs.Length > 0)
            {
                StringBuilder sb = new StringBuilder();
                foreach (int id in pageIDs)
                {
                    if (sb.Length > 0)
                    {
                        sb.Append(",");
                    }
                    sb.Append(id);
                }
				IAdoNetQuerier querier = WebProject.DataQuerier;
                string sqlUpdateCommand = string.Format(
@"UPDATE [Page]
						SET [BuildState]=@BuildState
						WHERE [ID] IN ({0})", sb);
				IAdoNetParameterCollection parameters = WebProject.DataQuerier.CreateParameterCollection(
				WebProject.DataQuerier.CreateParameter("@BuildState", (int)buildState));
                querier.ExecuteNonQuery(sqlUpdateCommand, parameters, new DataCacheInformation("Page"));
            }
        }
        
		/// <summary>
		/// Stores the WebPage.BuildState property for a <see cref="WebPage"/> and this updates the object property.
		/// </summary>
		/// <param name="page">Page to store the provided build state for.</param>
		public void StorePageBuildState(WebPage page, PageBuildState buildState)
		{
			// The object is changed before the database. If the update throws, the in-memory value
			// already differs from the stored one.
			page.BuildState = buildState;
			IAdoNetQuerier querier = WebProject.DataQuerier;
            string sqlUpdateCommand = 
@"UPDATE [Page]
				SET [BuildState]=@BuildState
				WHERE [ID]=@ID";
			IAdoNetParameterCollection parameters = WebProject.DataQuerier.CreateParameterCollection(
				WebProject.DataQuerier.CreateParameter("@BuildState", (int)buildState),
				WebProject.DataQuerier.CreateParameter("@ID", page.ID));
			querier.ExecuteNonQuery(sqlUpdateCommand, parameters, new DataCacheInformation("Page"));
        }


		/// <summary>
		/// Sets modify date of a page.
		/// </summary>
		public void StorePageModifyDate(WebPage page, DateTime modifyDate)
		{
			page.ModifyDate = modifyDate;
			IAdoNetQuerier querier = WebProject.DataQuerier;
			// The date is written into the statement through the querier's FormatDateAndTime; only
			// the ID is a parameter.
			string sqlUpdateCommand = string.Format(@"UPDATE [Page]
					SET [DateChanged]={0}
					WHERE [ID]=@ID", WebProject.DataQuerier.FormatDateAndTime(modifyDate));
			IAdoNetParameterCollection parameters = WebProject.DataQuerier.CreateParameterCollection(
				WebProject.DataQuerier.CreateParameter("@ID", page.ID));
			querier.ExecuteNonQuery(sqlUpdateCommand, parameters, new DataCacheInformation("Page"));
        }

        /// <summary>
        /// Changes the order position of a page.
        /// 
        /// Saves it directly to database an does not only return it to the
        /// caller.
        /// </summary>
        /// <param name="page">the page to change the position</param>
        /// <param name="newOrderPosition">the new position in the parent's children's hierarchy</param>
        public void ChangePageOrderPosition(IWebPage page, int newOrderPosition)
        {
            // Loads through GetPageByID, so with the cache active the shared cached instance
            // receives the new position. The page must exist.
            WebPage webPage = this.GetPageByID(page.ID);
            webPage.OrderPosition = newOrderPosition;
            webPage.StoreOrderPosition(AppHost.Host.Current.ThreadPoolManager, null, AsynchronousMode.Synchronously, null);
        }

        /// <summary>
        /// Associates <see cref="ChangePageOrderPosition"/> with an enumerable for
        /// storing all given <paramref name="pagesAndNewOrderPositions"/> at once.
        /// 
        /// It also marks the provided <paramref name="parentPage"/> entirely dirty.
        /// </summary>
        public void ChangePagesOrderPosition(WebPage parentPage, IList<Pair<IWebPage, int>> pagesAndNewOrderPositions)
        {
            Dictionary<int, int> _dc = new Dictionary<int, int>();
            List<int> _idsToDirty = new List<int>();
            StringBuilder sb = new StringBuilder();
            foreach (Pair<IWebPage, int> part in pagesAndNewOrderPositions) {
                if (sb.Length > 0) { sb.Append(","); } 
                sb.Append(part.First.ID);
                // A page listed twice keeps the last position given.
                _dc[part.First.ID] = part.Second;
                
                _idsToDirty.Add(part.First.ID);
            }
            int tmpInt;
            using (IAdoNetUpdater datUp = WebProject.DataQuerier.CreateUpdater()) {
				// pagesAndNewOrderPositions must hold at least one entry; otherwise the IN list is
				// empty.
				datUp.Open(new DataCacheInformation("Page"), string.Format(
					@"SELECT *
						FROM [Page]
						WHERE [ID] IN ({0})", sb));
                if (datUp.Table != null)
				{
					foreach (DataRow dr in datUp.Rows) {
                    	DBHelper.ReadField(out tmpInt, dr["ID"]);
						dr["Position"] = _dc[tmpInt];
						// Every moved page is also marked Changed so it is rebuilt.
						dr["BuildState"] = (int)PageBuildState.Changed;
					}
					datUp.Update();
            	}
			}
            // The parent's subtree is marked dirty only after the positions are saved.
            this.WebProject.DependencyManager.SetSubtreeDirty(parentPage);
        }


        /// <summary>
        /// Returns the absolute path (in the system format) where the output file for this webpage
        /// will be created in the web site.
        /// </summary>
        /// <param name="page">The <see cref="WebPage"/> to get the output url form</param>
        /// <param name="templateProject">The project the page belongs to in the specialized version, used for retrieving the output url</param>
        /// <param name="versioningVersion">What versioning version does the answer base upon, eg current, local preview or different version</param>
        /// <returns>The absolute path to the page depending on given version</returns>
        public FileInfo GetAbsolutePageOutputFilePath(WebPage page, TemplateProject templateProject, VersioningVersion versioningVersion)
        {
            DirectoryInfo dirOut = page.WebProject.Settings.OutputBaseFolder;
            string relativeVirtualPath = GetVirtualRelativePageOutputFilePath(page, templateProject, versioningVersion);
            // transform it for system
            relativeVirtualPath = relativeVirtualPath.Replace('/', '\\');

            FileInfo fi = new FileInfo(PathHelper.Combine(dirOut.FullName, relativeVirtualPath));
            return fi;
        }

        /// <summary>
        /// Returns the relative path (in the system format) where the output file for this webpage
        /// will be created in the web site. Mind there is a pure virtual counterpart of this function;
        /// please see <see cref="GetVirtualRelativePageOutputFilePath"/>.
        /// </summary>
        /// <param name="page">The <see cref="WebPage"/> to get the output url form</param>
        /// <param name="templateProject">The project the page belongs to in the specialized version, used for retrieving the output url</param>
        /// <param name="versioningVersion">What versioning version does the answer base upon, eg current, local preview or different version</param>
        /// <returns>The path to the page relative to the output base folder depending on given version</returns>
        public FileOrDirectoryInfo GetRelativePageOutputFilePath(WebPage page, TemplateProject templateProject, VersioningVersion versioningVersion)
        {
            FileInfo info = this.GetAbsolutePageOutputFilePath(page, templateProject, versioningVersion);
            // The absolute path must start with OutputBaseFolder.FullName followed by one
            // separator, which the +1 removes. Example: base "C:\out" and "C:\out\en\index.html"
            // give "en\index.html".
            return new FileOrDirectoryInfo(info.FullName.Substring(page.WebProject.Settings.OutputBaseFolder.FullName.Length + 1));
        }

        /// <summary>
        /// Returns the virtual path beginning with a '/' in a human readable form 
        /// where the output file for this webpage
        /// will be created in the web site. 
        /// 
        /// Absolute means relative to the outputbasefolder of the WebProject.
        /// </summary>
        /// <param name="page">The <see cref="WebPage"/> to get the output url form</param>
        /// <param name="templateProject">The project the page belongs to in the specialized version, used for retrieving the output url</param>
        /// <param name="versioningVersion">What versioning version does the answer base upon, eg current, local preview or different version</param>
        /// <returns>The virtual path to the page with base / depending on given version</returns>
        public string GetVirtualRelativePageOutputFilePath(WebPage page, TemplateProject templateProject, VersioningVersion versioningVersion)
        {
			string folderPath;
			// Unlike GetVirtualPageFolderPath, a FolderName starting with '/' is used as it stands
			// here, without the project folder's FolderName in front. An empty FolderName takes
			// RootFolderName, which may itself be empty.
			if (string.IsNullOrEmpty(page.FolderName)) {
                folderPath = page.RootFolderName;
            } else if (page.FolderName.IndexOf('/') == 0) {
                folderPath = page.FolderName;
            } else {
                folderPath = '/' + page.FolderName;
                // A root of "/" is not combined, so the path keeps a single leading slash, e.g.
                // "team" gives "/team".
                if (page.RootFolderName != @"/") {
                    folderPath = PathHelper.CombineVirtual(page.RootFolderName, folderPath);
                }
            }

            if (templateProject != null)
            {
                // The template link is looked up among active and inactive links. Its
                // RawOutputBaseFolder, when set, is put in front of the page folder.
                WebSettingsTemplateLink templateLink = page.WebProject.Settings.LookupTemplateLink(templateProject, PageRetrieveActiveMode.ActiveAndInactive);
                if (templateLink != null)
                {
                    if (!string.IsNullOrEmpty(templateLink.RawOutputBaseFolder))
                    {
                        folderPath = PathHelper.CombineVirtual(@"/", templateLink.RawOutputBaseFolder, folderPath);
                    }
                }
            }

            if (string.IsNullOrEmpty(folderPath))
            {
                folderPath = @"/";
            }

            string fileName = this.GetUndecoratedPageOutputFileName(page, templateProject);
            // Decoration only changes the file name. The folder part is the same for every
            // version.
            fileName = this.DecoratePageOutputFileName(page, fileName, versioningVersion);

			// The root becomes empty so the result is "/name" and not "//name". Example: folder
			// "/base/team/" with file "index.html" gives "/base/team/index.html", and folder "/"
			// gives "/index.html".
			if (folderPath == @"/") {
				folderPath = string.Empty;
			}

			folderPath = folderPath.TrimEnd(new char[] {'/'});
            string ret = string.Format(@"{0}/{1}", folderPath, fileName);

            return ret;
        }

        /// <summary>
        /// Returns the file name that is used to output this page without adding any prefix.
        /// </summary>
        /// <param name="page">The <see cref="WebPage"/> to get the output url form</param>
        /// <param name="templateProject">The project the page belongs to in the specialized version, used for retrieving the output url</param>
        public string GetUndecoratedPageOutputFileName(WebPage page, TemplateProject templateProject)
        {
			string webPageFileName;
			if (string.IsNullOrEmpty(page.FileName)) {
				// Without a stored file name, the page ID padded to eight digits is used, e.g. ID
				// 42 gives "00000042".
				webPageFileName = page.ID.ToString("00000000");
			} else {
				webPageFileName = page.FileName;
			}
			
			string extension;
			// Without a FileType, the extension comes from the page template file found for this
			// page and template project.
			if (string.IsNullOrEmpty(page.FileType)) {
				FileInfo info = this.WebProject.TemplateProjectsManager.GetPageTemplateFilePath(page, templateProject);
	            if (string.IsNullOrEmpty(info.FullName)) {
					extension = string.Empty;
					WebPage parent = page.ParentPage;
					while (parent != null) {
						if (string.IsNullOrEmpty(info.FullName)) {
							parent = parent.ParentPage;
						} else {
							extension = info.Extension;
                            break;
						}
					}
					if (string.IsNullOrEmpty(extension)) {
                        // resort to the page template found in the page template project
                        info = this.WebProject.TemplateProjectsManager.GetPageTemplateFilePath(page, templateProject);
                        extension = info.Extension;
                    }
				} else if (string.IsNullOrEmpty(info.FullName)) {
					extension = string.Empty;
				} else {
					extension = info.Extension;
				}
			} else {
				// FileType is appended as stored, with no separator added, while the template
				// branches use FileInfo.Extension, which includes the leading dot. A FileType
				// therefore carries its own dot, e.g. "team" and ".php" give "team.php".
				extension = page.FileType;
			}

            return webPageFileName + extension;
        }

        
        /// <summary>
        /// Depending on <paramref name="versioningVersion" /> this function
        /// decorates the page's output file name with an adequate prefix or postfix:
        /// <para>
        /// <list type="bullet">
        /// <item><see cref="VersioningVersion.CurrentVersion" /> returns the provided <paramref name="fileName" /> without any changes.</item>
        /// <item><see cref="VersioningVersion.LatestVersion" /> returns a local-preview prefixed provided <paramref name="fileName" /> name for pages with workflow enabled.</item>
        /// </list>
        /// </para>
        /// 
        /// Handlers of <see cref="NeedDecoratePageOutputFileName"/> may change the result afterwards.
        /// </summary>
        /// <param name="fileName">The name to decorate</param>
        /// <param name="versioningVersion">the decoration type determining emum value</param>
        /// <param name="page">the page to decorate the output filename for</param>
        public string DecoratePageOutputFileName(WebPage page, string fileName, VersioningVersion versioningVersion)
        {
            string ret;

            switch (versioningVersion)
            {
                case VersioningVersion.CurrentVersion:
                    ret = fileName;
                    break;
                case VersioningVersion.LatestVersion:
                    // Pages without workflow keep their name even for the latest version.
                    if (page.IsWorkflowEnabled)
                    {
                        // Pages with workflow get the current user's SAM name and the file name in
                        // the local preview pattern, e.g. user "u1" and "index.html" give
                        // "--localpreview--u1--index.html".
                        ret = string.Format(LOCAL_PREVIEW_FILE_NAME_FORMAT_STRING, this.WebProject.Settings.CurrentUserSamName, fileName);
                    }
                    else
                    {
                        ret = fileName;
                    }
                    break;
                // Any other version leaves the name unchanged.
                default:
                    ret = fileName;
                    break;
            }
            if (m_NeedDecoratePageOutputFileName != null)
            {
                // Handlers receive both the undecorated and the decorated name along with the
                // version. Their Result replaces the return value, so a handler can also drop the
                // prefix.
                NeedDecoratePageOutputFileNameEventArgs fiArgs = new NeedDecoratePageOutputFileNameEventArgs(fileName, ret, versioningVersion);
                m_NeedDecoratePageOutputFileName(this, fiArgs);
                ret = fiArgs.Result;
            }
            return ret;
        }


        /// <summary>
        /// Gets all project folders.
        /// </summary>
        public WebProjectFolderCollection AllProjectFolders {
            get {
				DataTable dt = 
						this.WebProject.DataQuerier.ExecuteTable(string.Format(
						@"SELECT *
 						FROM [CalculatedPageView]
						WHERE [Type]={0}
						ORDER BY [Position], [Name]
						", (int)PageType.ProjectFolder)
                        , new DataCacheInformation("Page", "PrecalculatedValue"));
                if (dt == null)
                {
                    return new WebProjectFolderCollection();
                }
                WebProjectFolderCollection ret = new WebProjectFolderCollection();
                foreach (DataRow dr in dt.Rows)
                {
                    WebProjectFolder fi = FactorNewProjectFolder();
                    fi.Load(dr);
					if (!DBObjectBase.IsNullOrEmpty(fi)) { // in this case means don't account redundancy
 	                   ret.Add(fi);
					}
                }
                return ret;
            }
        }


        /// <summary>
        /// Factors the project folder found by searching it by <paramref name="id"/>.
        /// </summary>
        public WebProjectFolder GetProjectFolderByID(int id)
        {
            return this.GetProjectFolderByID(id, DataCacheUsage.Normal);
        }
        /// <summary>
        /// Factors the project folder found by searching it by <paramref name="id"/>.
        /// </summary>
        /// <param name="id">ID of project folder to find</param>
        /// <param name="cacheUsage">The cacheusage to use while making the retrieval of the page by id</param>
        public WebProjectFolder GetProjectFolderByID(int id, DataCacheUsage cacheUsage)
        {
            if (id <= 0)
            {
                return null;
            }
            lock (_cacheLock)
            {
                if (cacheUsage != DataCacheUsage.ResetCache && ((IActivatableCache)this).IsCacheActive)
                {
                    // As in GetProjectFolderByObjectID, a cached entry of another type counts as a
                    // miss and a second entry is added.
                    WebProjectFolder cachedPage = _cacheFor_Pages.FindByID(id) as WebProjectFolder;
                    if (cachedPage != null)
                    {
                        return cachedPage;
                    }
                }
                WebProjectFolder fi = _queryProvider.GetProjectFolderByID(id);
                if (cacheUsage != DataCacheUsage.ResetCache && ((IActivatableCache)this).IsCacheActive)
                {
                    // also save to cache
                    _cacheFor_Pages.Add(fi);
                }
                return fi;
            }
        }




        #region Private methods

        /// <summary>
        /// Apply word trim on a sentence.
        /// </summary>
        /// <param name="text">Sentence like var-chars handling mostly</param>
        /// <param name="word">Word that besides every applied space is to be chopped from collation</param>
        public static string TrimEndWord(string text, string word)
        {
            // Null or empty text is returned as it is.
            if (string.IsNullOrEmpty(text))
            {
                return text;
            }
            // TrimEnd with an empty char array trims white space, the same as TrimEnd(). The text
            // is trimmed before and after every removal, so a word is still matched when spaces or
            // line breaks follow it.
            text = text.TrimEnd(new char[] { });
            // Removes the word as often as it repeats at the end. The match is a case-sensitive
            // suffix test on the raw text with no word-boundary check, so a text ending in
            // "OPERAND" also loses its last three letters when the word is "AND". Example: "x=1
            // AND  AND " with word "AND" gives "x=1". An empty word, or a text shorter than the
            // word, returns the text with only its trailing white space removed.
            while ((!string.IsNullOrEmpty(word)) && (word.Length > 0) && (text.Length >= word.Length))
            {
                if (text.Substring(text.Length - word.Length) == word)
                {
                    text = text.Substring(0, text.Length - word.Length);
                    text = text.TrimEnd(new char[] { });
                }
                else
                {
                    break;
                }
            }
            return text.TrimEnd(new char[] { });
        }

        /// <summary>
        /// Checks if any other page has the same name and path as given.
        /// </summary>
        /// <param name="ignoreID">ID of the page to ignore in the detection</param>
        /// <param name="pageRootFolderName">Folder "container" where comparison should take part</param>
        /// <param name="pageFolderName">Folder where comparison should take part</param>
        /// <param name="pageFileName">seek page file names that correspond with this file name</param>
		private bool hasOtherPagesWithSamePath(int ignoreID, string pageRootFolderName, string pageFolderName, string pageFileName)
        {
            string sqlOperatorPath1, sqlOperatorPath2;
            if (string.IsNullOrEmpty(pageRootFolderName) || pageRootFolderName == "/")
            {
                sqlOperatorPath1 = "IS NULL";
                // ein Eintrag kann in der Datenbank auf / oder auf null stehen, beide sind equivalent zu behandeln
                sqlOperatorPath2 = "='/'";
            }
            else
            {
                sqlOperatorPath1 = sqlOperatorPath2 = string.Format("='{0}'", DBHelper.EscapeSql(pageRootFolderName));
            }

            string sqlOperatorFolder;
            // An empty folder name matches only NULL, not a stored empty string.
            if (string.IsNullOrEmpty(pageFolderName))
            {
                sqlOperatorFolder = "IS NULL";
            }
            else
            {
                sqlOperatorFolder = string.Format("='{0}'", DBHelper.EscapeSql(pageFolderName));
            }

            // Values are escaped with DBHelper.EscapeSql and written into the statement. A null
            // file name compares against ''.
            string sqlQuery = string.Format(
                @"SELECT COUNT(*) 
					FROM [Page] 
					WHERE [ID]<>{0} AND 
					([RootFolder] {1} OR [RootFolder] {2}) AND 
					[Folder] {3} AND 
					[FileName]='{4}'"
                , ignoreID, sqlOperatorPath1, sqlOperatorPath2, sqlOperatorFolder, DBHelper.EscapeSql(pageFileName ?? string.Empty));
            int cnt = Convert.ToInt32(WebProject.DataQuerier.ExecuteValue(sqlQuery, new DataCacheInformation("Page")));
            return cnt > 0;
        }


        /// <summary>
        /// Used for getting all childpage ids deep downwards - eg for 
        /// propagating dirty status to all children.
        /// 
        /// Gets always a collection of page ids, that have <paramref name="parentPageID"/> as root.
        /// </summary>
        /// <param name="parentPageID">the page id to factor the child page ids for (nested)</param>
        /// <param name="activeMode">The active mode; unlike <see cref="GetAllChildPageIDsDeep"/> there is no initial check of the parent page itself</param>
        /// <param name="dirtyMode">The dirty mode whether the factored pages are avoiding dependency broken themseves or all pages are returned due to this mode</param>
        private IntCollection doGetChildPageIDsDeep(int parentPageID, PageRetrieveActiveMode activeMode, PageRetrieveDirtyMode dirtyMode)
        {
            // One query per parent: the method recurses for every child, so the number of queries
            // grows with the size of the subtree. DirtyCount counts the page's AlwaysBuild page
            // items, the third reason a page counts as dirty.
            DataTable dt = WebProject.DataQuerier.ExecuteTable(string.Format(
				@"SELECT [ID], [Active], [BuildState], [AlwaysBuild],
					(
						SELECT COUNT(*) 
						FROM [PageItem]
						WHERE [PageItem].[PageID]=[Page].[ID]
						AND [PageItem].[AlwaysBuild]=$(true)
					) AS DirtyCount
					FROM [Page] 
					WHERE [ParentPageID]={0}", parentPageID)
                , new DataCacheInformation("Page", "PageItem"));
            if (dt == null)
            {
                return new IntCollection();
            }
            IntCollection ret = new IntCollection();
            foreach (DataRow dr in dt.Rows)
            {
				int id = DBHelper.ReadFieldInteger(dr["ID"]);
				int depcnt = DBHelper.ReadFieldInteger(dr["DirtyCount"]);
				bool alwaysBuild =  DBHelper.ReadFieldBoolean(dr["AlwaysBuild"]);
				bool active = DBHelper.ReadFieldBoolean(dr["Active"]);
				PageBuildState buildState = (PageBuildState)DBHelper.ReadFieldInteger(dr["BuildState"]);
				if (activeMode == PageRetrieveActiveMode.OnlyActive) {
					if (dirtyMode == PageRetrieveDirtyMode.OnlyDirty) {
						if (active && (buildState == PageBuildState.Changed
							|| alwaysBuild
							|| depcnt > 0
							)) {
	                        ret.Add(id);
						}
					} else {
						if (active) {
	                        ret.Add(id);
						}
					}
				} else {
					if (dirtyMode == PageRetrieveDirtyMode.OnlyDirty) {
						if (buildState == PageBuildState.Changed
							|| alwaysBuild
							|| depcnt > 0
							) {
	                        ret.Add(id);
						}
					} else {
						ret.Add(id);
					}
				}

                // Recursion runs for every child whether it matched or not. Descendants of an
                // inactive or clean page are still examined and may be returned. IDs come in
                // pre-order: a page, its subtree, then its next sibling. The parent links must
                // form a tree, because a cycle would recurse until the stack overflows.
                ret.AddRange(doGetChildPageIDsDeep(id, activeMode, dirtyMode));
            }
            return ret;
        }


		/// <summary>
		/// Gets the IDs of all inactive pages that have a parent.
		/// </summary>
		public IntCollection GetAllInactivePageIDs() {
			DataTable dt = WebProject.DataQuerier.ExecuteTable(
					@"SELECT [ID]
					FROM [Page] 
					WHERE [Active]=$(false) 
					AND [ParentPageID] IS NOT NULL
					AND [ParentPageID] <> 0
					", WebProject.DataQuerier.CreateParameterCollection(), new DataCacheInformation("Page"));
            IntCollection ret = new IntCollection();
			
			if (dt != null) {
				int tmpInt;
				foreach (DataRow dr in dt.Rows) {
					// Column 0 is the only selected column, the ID.
					DBHelper.ReadField(out tmpInt, dr[0]);
	                ret.Add(tmpInt);
				}
			}
            return ret;
		}

        #endregion

        #region ICachable Members

        bool IActivatableCache.IsCacheActive
        {
            get
            {
                // The cache counts as active exactly while the cache object exists.
                return _cacheFor_Pages != null;
            }
            set
            {
                // Setting the current value again changes nothing, so the provider and cached
                // pages stay.
                if (((IActivatableCache)this).IsCacheActive != value)
                {
                    lock (_cacheLock)
                    {
                        // The query provider is switched together with the cache. Active uses the
                        // DataTable provider and a new, empty cache; inactive uses the OleDB
                        // provider and no cache.
                        if (value)
                        {
                            _queryProvider = new WebPageDataTableQueryProvider(this.WebProject);
                            _cacheFor_Pages = new WebPageManagerCache(this);
                        }
                        else
                        {
                            _queryProvider = new WebPageOleDBQueryProvider(this.WebProject);
                            _cacheFor_Pages = null;
                        }
                    }
                }
            }
        }

        void IActivatableCache.ClearCache()
        {
            lock (_cacheLock)
            {
                if (((IActivatableCache)this).IsCacheActive)
                {
                    _cacheFor_Pages.Clear();
                }
            }
            // Reset runs outside the lock and also when the cache is inactive.
            _queryProvider.Reset();
        }

        DataCacheManagerStatusInformation IActivatableCache.StatusInformation
        {
            get
            {
                return null;
            }
        }

        #endregion

        #region IDataCacheManager members
        void IDataCacheManagerNotification.OnInvalidatedData(object sender, InvalidatedDataEventArgs args)
        {
            // Only invalidations that name the "Page" table clear the cache. A change reported for
            // "PageItem" alone leaves cached pages in place.
            if (args.RelatedObjectNames != null && args.RelatedObjectNames.Contains("Page"))
            {
                ((IActivatableCache)this).ClearCache();
            }
        }

        void IDataCacheManagerNotification.OnScavenged(object sender, EventArgs args)
        {
            // Clears at most once per five minutes. _lastScavengeTime starts at DateTime.MinValue,
            // so the first notification always clears.
            if (_lastScavengeTime + _scavengeDelta < DateTime.Now)
            {
                // ATTENTION: This function is so slow on large page databases, that it could be faster to instantiate a complete new WebProject each X minutes/hour
                ((IActivatableCache)this).ClearCache();
                _lastScavengeTime = DateTime.Now;
                // Counts the clears actually performed, not the notifications.
                ++_scavengeCount;
            }
        }
        #endregion

        #region Permissions

        /// <summary>
        /// Gives the groups of <paramref name="user"/>, that may add sub pages to the parent of <paramref name="page"/>,
        /// the permissions to edit <paramref name="page"/>, its page items and to add sub pages to it.
        /// </summary>
        /// <param name="page">The page to grant the permissions on</param>
        /// <param name="user">The user whose groups are considered</param>
        /// <param name="entail">Whether the granted permissions are passed on to the child pages</param>
        public void PushSubPagePermissionDown(WebPage page, WebUser user, bool entail)
        {
            // A group qualifies when it holds AddSubPages on the parent page or project folder and
            // the user is a member of it. Each qualifying group then receives EditPage,
            // EditPageItems and AddSubPages on page.
            UserPagePermission permissionToCheckFor = UserPagePermission.AddSubPages;
            UserPagePermission permissionToAdd = UserPagePermission.EditPage | UserPagePermission.EditPageItems | UserPagePermission.AddSubPages;

            doPushSubPagePermissionDown(page.ParentPageOrProjectFolder, page, user, entail, permissionToCheckFor, permissionToAdd);
        }

        private static void doPushSubPagePermissionDown(WebPage parentPageToRead, WebPage childPageToModify, WebUser user, bool entail, UserPagePermission permissionToCheckFor, UserPagePermission permissionToAdd)
        {
            WebPagePermissionCollection parentPermissions = parentPageToRead.CumulatedEffectivePermissions;
            // Without effective permissions on the parent, nothing is granted.
            if (parentPermissions == null)
            {
                return;
            }

            // collect the groups of the user that hold the checked permission on the parent
            List<Pair<WebUserGroup, bool>> matchingGroups = new List<Pair<WebUserGroup, bool>>();
            foreach (WebPagePermission permission in parentPermissions)
            {
                WebUserGroup group = permission.UserGroup;
                // All bits of permissionToCheckFor must be present. A group that appears in
                // several qualifying entries is processed once per entry.
                if ((permission.Permissions & permissionToCheckFor) == permissionToCheckFor && user.IsMemberOfGroup(group))
                {
                    matchingGroups.Add(new Pair<WebUserGroup, bool>(group, permission.Entail));
                }
            }

            foreach (Pair<WebUserGroup, bool> groupInfo in matchingGroups)
            {
                WebPagePermissionCollection childPermissions = groupInfo.First.GetCumulatedEffectivePermissionsForPage(childPageToModify);
                bool needsNewPermission = true;
                if (childPermissions != null)
                {
                    foreach (WebPagePermission childPermission in childPermissions)
                    {
                        // Only the first child permission holding all three bits is examined. With
                        // the same Entail, nothing is done. With a different Entail on a
                        // permission set directly on this page, that permission is updated in
                        // place. With a different Entail on an inherited permission, a new one is
                        // created on the page and the inherited one stays. A permission with
                        // EditPage and EditPageItems but without AddSubPages does not count.
                        if ((childPermission.Permissions & permissionToAdd) == permissionToAdd)
                        {
                            if (childPermission.Entail == entail)
                            {
                                needsNewPermission = false;
                            }
                            else if (childPermission.PageID == childPageToModify.ID)
                            {
                                childPermission.Entail = entail;
                                childPermission.Store();
                                needsNewPermission = false;
                            }
                            break;
                        }
                    }
                }

                if (needsNewPermission)
                {
                    WebPagePermission newPermission = new WebPagePermission(childPageToModify);
                    newPermission.Entail = entail;
                    // OR adds the three bits to whatever the new permission starts with.
                    newPermission.Permissions |= permissionToAdd;
                    newPermission.UserGroup = groupInfo.First;
                    newPermission.Store();
                }
            }
        }

        #endregion

        #region Cache

        /// <summary>
        /// Simple in-memory cache of the pages loaded by a <see cref="WebPageManager"/>.
        /// </summary>
        internal class WebPageManagerCache
        {
            private readonly WebPageManager _manager;
            /// <summary>
            /// A plain list: lookups are linear, and Add does not check for duplicates. The finders
            /// return the first match.
            /// </summary>
            private readonly List<WebPage> _cachedItems = new List<WebPage>();

            public WebPageManagerCache(WebPageManager manager)
            {
                _manager = manager;
            }

            public void Add(WebPage item)
            {
                lock (_manager._cacheLock)
                {
                    _cachedItems.Add(item);
                }
            }

            public void Clear()
            {
                // Takes no lock itself. Callers hold _cacheLock, as ClearCache does.
                _cachedItems.Clear();
            }

            public WebPage FindByID(int id)
            {
                lock (_manager._cacheLock)
                {
                    return _cachedItems.Find(delegate(WebPage item) { return item != null && item.ID == id; });
                }
            }

            public WebPage FindByObjectID(string objectID)
            {
                lock (_manager._cacheLock)
                {
                    return _cachedItems.Find(delegate(WebPage item) { return item != null && item.ObjectID == objectID; });
                }
            }
        }

        #endregion

    }
}
