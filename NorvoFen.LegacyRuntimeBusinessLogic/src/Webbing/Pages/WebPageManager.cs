/*
 * Loads, queries and updates the pages and project folders of one web project, all stored as rows
 * of the Page table and read through WebProject.DataQuerier into WebPage and WebProjectFolder
 * objects. Lookups by ID and object ID check an in-memory list cache guarded by _cacheLock before
 * asking a swappable query provider. That cache is emptied when the data cache reports Page
 * changes or, at most once per five minutes, on scavenging. Dirty-page filters use build-state
 * columns picked per output flavor by getPageBuiltColumnName, and other members compute output
 * paths and relative URLs, make unique names, propagate folders and push permissions.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Common.Collections;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Base;
using Ralvenor.VoyagerLibrary.Logging;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Base;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Common;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.UserManagement;
using NorvoFen.LegacyRuntimeBase.Sys;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Core;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Core.Entities;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Misc;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages.Provider;
using Ralvenor.VoyagerLibrary.Data.Caching;
using ZetaLongPaths;
using NorvoFen.LegacyRuntimeBase.Caching;
using NorvoFen.LegacyRuntimeBase.Collections;
using NorvoFen.LegacyRuntimeBase.Model;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering;
using NorvoFen.LegacyRuntimeBusinessLogic.TemplateWebbingConnection;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Articles;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Styles;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Styles;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.UrlRewriting;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages
{
	/// <summary>
	/// Registers itself as a cache in its constructor and unregisters on Dispose or finalization.
	/// Between those two points it receives data invalidation and scavenge notifications through
	/// IDataCacheManagerNotification.
	/// </summary>
	public class WebPageManager : WebManagerBase, IActivatableCache, IDataCacheManagerNotification, IDisposable
	{
		/// <summary>
		/// Backs GetPageByID, GetProjectFolderByID, GetGlobalPageByPosition and the child-page
		/// queries. It is replaced by SwitchToQueryProviderForRendering and by the IsCacheActive
		/// setter.
		/// </summary>
		private WebPageQueryProviderBase _queryProvider;
		/// <summary>
		/// A null value means the cache is switched off, because IActivatableCache.IsCacheActive is
		/// derived only from this field being non-null.
		/// </summary>
		private WebPageManagerCache _cacheForPages;
		/// <summary>
		/// Shared with the nested WebPageManagerCache, whose methods lock the same object. Monitor
		/// locks are reentrant, so calling cache methods from inside an already locked section of
		/// the manager does not block.
		/// </summary>
		private readonly object _cacheLock = new object();

		/// <summary>
		/// Minimum interval between two cache clears triggered by OnScavenged.
		/// </summary>
		private static readonly TimeSpan ScavengeDelta = new TimeSpan(0, 5, 0);
		/// <summary>
		/// Starts at MinValue so that the first scavenge notification always clears the cache.
		/// </summary>
		private DateTime _lastScavengeTime = DateTime.MinValue;

		/// <summary>
		/// Kept so that doDispose can unregister from the same host the constructor registered
		/// with.
		/// </summary>
		private readonly IAppCacheManagerHolder _host;

		/// <summary>
		/// Starts with the DataTable-based provider and an active, empty page cache, matching the
		/// state the IsCacheActive setter produces for true.
		/// </summary>
		public WebPageManager(IAppCacheManagerHolder host, WebProject webProject)
			: base(webProject)
		{
			_host = host;

			_queryProvider = new WebPageDataTableQueryProvider(webProject);
			_cacheForPages = new WebPageManagerCache(this);

			AppCacheManager.SafeRegisterCache(host, this);
		}

		/// <summary>
		/// Unregisters from the host if Dispose was never called.
		/// </summary>
		~WebPageManager()
		{
			doDispose();
		}

		/// <summary>
		/// Suppressing finalization after unregistering keeps the finalizer from unregistering a
		/// second time.
		/// </summary>
		void IDisposable.Dispose()
		{
			doDispose();

			GC.SuppressFinalize(this);
		}

		private void doDispose()
		{
			AppCacheManager.SafeUnregisterCache(_host, this);
		}

		/// <summary>
		/// A positive count selects the DataTable provider, and zero or a negative count selects
		/// the OleDB provider. The current provider is kept if it already has the wanted type, so
		/// its state survives repeated calls. Unlike the IsCacheActive setter, the page cache is
		/// left untouched, so provider and cache state can diverge.
		/// </summary>
		public void SwitchToQueryProviderForRendering(int numberOfPagesToRender)
		{
			if (numberOfPagesToRender > 0)
			{
				if (!(_queryProvider is WebPageDataTableQueryProvider))
				{
					_queryProvider = new WebPageDataTableQueryProvider(WebProject);
				}
			}
			else
			{
				if (!(_queryProvider is WebPageOleDBQueryProvider))
				{
					_queryProvider = new WebPageOleDBQueryProvider(WebProject);
				}
			}
		}

		/// <summary>
		/// The instance overload ties the new page to this manager. The static overloads tie it to
		/// a parent page or project folder instead.
		/// </summary>
		public WebPage FactorNewPage()
		{
			return new WebPage(this);
		}

		public static WebPage FactorNewPage(WebPage parentPage)
		{
			var newPage = new WebPage(parentPage);
			return newPage;
		}

		public static WebPage FactorNewPage(WebProjectFolder parentProjectFolder)
		{
			var newPage = new WebPage(parentProjectFolder);
			return newPage;
		}

		public WebProjectFolder FactorNewProjectFolder()
		{
			return new WebProjectFolder(this);
		}

		/// <summary>
		/// Looks up the named area in the primary template project's area infos for this page. With
		/// onlyUserSelectable set, the list obtained from ValidArticleStyles is cleared and
		/// refilled in place with only the user-selectable names, so any holder of that same list
		/// sees the filtered contents. The returned array is a snapshot.
		/// </summary>
		public IEnumerable<string> GetValidArticleStyleNames(WebPage page, string areaName, bool onlyUserSelectable)
		{
			var templateProject = WebProject.SettingsTemplateLink.PrimaryTemplateProject;
			var areaInfos = templateProject.GetAreaInfos(page);
			var areaInfo = areaInfos.AreaInfos[areaName];
			var validStyleNames = areaInfo.ValidArticleStyles;

			if (onlyUserSelectable)
			{
				var collectedValidStyleNames = new List<string>(validStyleNames);
				validStyleNames.Clear();
				validStyleNames.AddRange(collectedValidStyleNames.Where(it => WebProject.StyleManager.IsArticleStyleUserSelectable(it)));
			}

			return validStyleNames.ToArray();
		}

		/// <summary>
		/// Same as GetValidArticleStyleNames, but for database styles. User-selectability is
		/// checked with Bubble lookup.
		/// </summary>
		public IEnumerable<string> GetValidDatabaseStyleNames(WebPage page, string areaName, bool onlyUserSelectable)
		{
			var templateProject = WebProject.SettingsTemplateLink.PrimaryTemplateProject;
			var areaInfos = templateProject.GetAreaInfos(page);
			var areaInfo = areaInfos.AreaInfos[areaName];
			var validStyleNames = areaInfo.ValidDatabaseStyles;

			if (onlyUserSelectable)
			{
				var collectedValidStyleNames = new List<string>(validStyleNames);
				validStyleNames.Clear();
				validStyleNames.AddRange(collectedValidStyleNames.Where(it => WebProject.StyleManager.IsDatabaseStyleUserSelectable(it, WebStyleLookupKind.Bubble)));
			}

			return validStyleNames.ToArray();
		}

		/// <summary>
		/// A null or empty name list falls back to every article style name for visibilityKind, and
		/// an empty category falls back to the standard category. Categories are compared
		/// lower-invariant, and the "all" category matches every style. For example, category ""
		/// becomes the standard category, and a style whose ChildCategoryInternalName differs from
		/// it only in letter case still matches. Names that resolve to no style are skipped, and
		/// the result is sorted by Name, ordinal and case-insensitive.
		/// </summary>
		public IEnumerable<WebStyleBase> GetValidArticleStylesIntelli(
			string categoryName,
			string[] validStyleNames,
			bool onlyUserSelectable, 
			WebStyleVisibilityKind visibilityKind)
		{
			if (validStyleNames == null || validStyleNames.Length <= 0)
			{
				validStyleNames = WebProject.StyleManager.GetAllArticleStyleNames(visibilityKind);
			}

			var collectedStyles = new List<WebStyleBase>();

			if (string.IsNullOrEmpty(categoryName))
			{
				categoryName = WebStyleManager.StandardCategoryName;
			}
			categoryName = categoryName.ToLowerInvariant();
			var allCategoryName = WebStyleManager.AllCategoryName;
			allCategoryName = allCategoryName.ToLowerInvariant();

			foreach (var styleName in validStyleNames)
			{
				var style = WebProject.StyleManager.GetArticleStyleByName(styleName, WebStyleLookupKind.Bubble);
				if (EmptyHelper.IsNullOrEmpty(style) == false)
				{
					if ((onlyUserSelectable == false || style.IsUserSelectable))
					{
						var styleCategoryName = style.ChildCategoryInternalName.ToLowerInvariant();
						if (categoryName == allCategoryName ||
						    (styleCategoryName == categoryName))
						{
							collectedStyles.Add(style);
						}
					}	
				}
			}

			collectedStyles.Sort((a, b) => string.Compare(a.Name, b.Name, StringComparison.OrdinalIgnoreCase));

			return collectedStyles.ToArray();
		}

		/// <summary>
		/// Database-style twin of GetValidArticleStylesIntelli, with the same fallbacks, category
		/// matching and sorting. Both the name lookup and the style lookup use Bubble.
		/// </summary>
		public IEnumerable<WebStyleBase> GetValidDatabaseStylesIntelli(
			string categoryName,
			string[] validStyleNames,
			bool onlyUserSelectable,
			WebStyleVisibilityKind visibilityKind)
		{
			if (validStyleNames == null || validStyleNames.Length <= 0)
			{
				validStyleNames = WebProject.StyleManager.GetAllDatabaseStyleNames(visibilityKind, WebStyleLookupKind.Bubble);
			}

			var collectedStyles = new List<WebStyleBase>();

			if (string.IsNullOrEmpty(categoryName))
			{
				categoryName = WebStyleManager.StandardCategoryName;
			}
			categoryName = categoryName.ToLowerInvariant();
			var allCategoryName = WebStyleManager.AllCategoryName;
			allCategoryName = allCategoryName.ToLowerInvariant();

			foreach (var styleName in validStyleNames)
			{
				var style = WebProject.StyleManager.GetDatabaseStyleByName(styleName, WebStyleLookupKind.Bubble);
				if (EmptyHelper.IsNullOrEmpty(style) == false)
				{
					if ((onlyUserSelectable == false || style.IsUserSelectable))
					{
						var styleCategoryName = style.ChildCategoryInternalName.ToLowerInvariant();
						if (categoryName == allCategoryName ||
						    (styleCategoryName == categoryName))
						{
							collectedStyles.Add(style);
						}
					}
				}
			}

			collectedStyles.Sort((a, b) => string.Compare(a.Name, b.Name, StringComparison.OrdinalIgnoreCase));

			return collectedStyles.ToArray();
		}

		/// <summary>
		/// Throws for a null or empty page, so callers can use it as a guard before working on a
		/// page that has disappeared.
		/// </summary>
		public void CheckPageExists(WebPage page)
		{
			if (EmptyHelper.IsNullOrEmpty(page))
			{
				throw new ApplicationException(Properties.Resources.Str_WebPageManager_TheCommandRefreshViewInTheExtrasMenu);
			}
		}

		/// <summary>
		/// Resolves an output URL back to its page in two stages. A LIKE query first narrows rows
		/// to those whose FileName or FileType contain the URL's name or extension, or are empty,
		/// because empty values get generated names and extensions. Each candidate's computed
		/// output path is then lowercased, stripped of outer slashes and converted to forward
		/// slashes, and it must occur at position 0 of the lowercased URL. The first such row wins,
		/// and a URL with a leading slash never matches at position 0.
		/// </summary>
		public WebPage GetPageByUrl(string url)
		{
			var srcFile = url.ToLowerInvariant();
			if (containsIllegalPathChars(srcFile))
			{
				return null;
			}

			string pageFileName = ZlpPathHelper.GetNameWithoutExtension(srcFile).ToLowerInvariant();
			string pageFileExt = ZlpPathHelper.GetExtension(srcFile).ToLowerInvariant();

			string wildCard1 = string.Format("%{0}%", pageFileName);
			string wildCard2 = string.Format("%{0}%", pageFileExt);

			const string sql = @"SELECT * FROM [Page] 
					WHERE 
					([FileName] LIKE @WC1 OR [FileName]='' OR [FileName] IS NULL) AND
					([FileType] LIKE @WC2 OR [FileType]='' OR [FileType] IS NULL)";

			var parameters = new DbParameter[]
				{
					WebProject.DataQuerier.CreateParameter("@WC1", wildCard1),
					WebProject.DataQuerier.CreateParameter("@WC2", wildCard2)
				};

			var table = WebProject.DataQuerier.ExecuteTable(sql, WebProject.DataQuerier.CreateParameterCollection(parameters), new DataCacheInformation("Page"));
			if (table == null)
			{
				return null;
			}
			
			foreach (DataRow row in table.Rows)
			{
				WebPage candidatePage = this.FactorNewPage();
				candidatePage.Load(row);

				var pageOutputPath = this.GetVirtualRelativePageOutputFilePath(candidatePage, WebProject.SettingsTemplateLink.PrimaryTemplateProject, true);
				pageOutputPath = pageOutputPath.ToLowerInvariant();
				pageOutputPath = pageOutputPath.Trim('\\', '/');
				pageOutputPath = pageOutputPath.Replace('\\', '/');

				// Only a match at index 0 counts, meaning the page path is a prefix of the URL.
				// For example, URL "news/item.html" matches a page whose output path is
				// "/news/item.html" after trimming.
				var lastIndexOf = srcFile.IndexOf(pageOutputPath, StringComparison.InvariantCultureIgnoreCase);
				if (lastIndexOf == 0)
				{
					return candidatePage;
				}
			}
			return null;
		}

		/// <summary>
		/// An empty or null path is treated as having no illegal characters.
		/// </summary>
		private static bool containsIllegalPathChars(string sourceFile)
		{
			if (string.IsNullOrEmpty(sourceFile))
			{
				return false;	
			}
			var dunno = sourceFile.IndexOfAny(Path.GetInvalidPathChars());
			return dunno >= 0;
		}

		#region P, M, GetPage(s), .

		public IntCollection GetAllPageIDs(PageRetrieveActiveMode activeMode, PageRetrieveDirtyMode dirtyMode, StoreInformation storeInformation)
		{
			return GetAllPageIDsDeep(activeMode, dirtyMode, storeInformation);
		}

		/// <summary>
		/// When only dirty pages are wanted, a COUNT query first checks whether any matching page
		/// exists and returns an empty collection early. Otherwise one ID query is built from
		/// fragments that each end in "AND", and TrimEndWord strips the dangling connector. Rows
		/// with a null or 0 ParentPageID are always excluded. A page counts as dirty when either
		/// build-state column equals Changed, when it has AlwaysBuild, or when any of its PageItems
		/// has AlwaysBuild. Despite walking no tree, this returns all qualifying pages at every
		/// depth in one flat query.
		/// </summary>
		public IntCollection GetAllPageIDsDeep(
			PageRetrieveActiveMode activeMode,
			PageRetrieveDirtyMode dirtyMode,
			StoreInformation storeInformation)
		{
			if (dirtyMode == PageRetrieveDirtyMode.OnlyDirty)
			{
				// Optimierung
				//	Es ist schneller, erst alles fr diese Vorraussetzungen auszufiltern, bevor alle Seiten 
				//	geladen werden.
				if (activeMode == PageRetrieveActiveMode.OnlyActive)
				{
					// Pagebuild ist PageBuildState.Changed oder AlwaysBuild
					int res = System.Convert.ToInt32(WebProject.DataQuerier.ExecuteValue(string.Format(@"SELECT COUNT(*)
								FROM [Page] 
								WHERE [Active]=$(true) 
								AND [ParentPageID] IS NOT NULL
								AND [ParentPageID] <> 0
								AND 
								(
									[{0}]={2} OR
									[{1}]={2}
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
								)",
								getPageBuiltColumnName(storeInformation)[0],
								getPageBuiltColumnName(storeInformation)[1],
								(int)PageBuildState.Changed),
							new DataCacheInformation("Page", "PageItem")));
					
					// check for no results
					if (res <= 0)
					{
						return new IntCollection();
					}
				}
				else
				{
					// Pagebuild ist PageBuildState.Changed oder AlwaysBuild
					int res = System.Convert.ToInt32(WebProject.DataQuerier.ExecuteValue(string.Format(@"SELECT COUNT(*)
								FROM [Page] 
								WHERE [ParentPageID] IS NOT NULL
								AND [ParentPageID] <> 0
								AND 
								(
									[{0}]={2} OR
									[{1}]={2}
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
								)",
								getPageBuiltColumnName(storeInformation)[0],
								getPageBuiltColumnName(storeInformation)[1],
								(int)PageBuildState.Changed),
							new DataCacheInformation("Page", "PageItem")));
					// check for no results
					if (res <= 0)
					{
						return new IntCollection();
					}
				}

			}

			// optimiert.
			string sql = $@"SELECT [ID] 
				FROM [Page] 
				WHERE 
				([ParentPageID] IS NOT NULL AND
				[ParentPageID] <> 0) AND
				";
			// Each optional filter appends its clause plus a trailing "AND ", which the trimming
			// below removes when it ends up last.
			if (activeMode == PageRetrieveActiveMode.OnlyActive)
			{
				sql += "[Active]=$(true) AND ";
			}
			if (dirtyMode == PageRetrieveDirtyMode.OnlyDirty)
			{
				sql += " ( ";
				sql += string.Format(
					" ([{0}]={2} OR [{1}]={2} OR [AlwaysBuild]=$(true)) ",
					getPageBuiltColumnName(storeInformation)[0], getPageBuiltColumnName(storeInformation)[1], (int)PageBuildState.Changed);
				sql += " OR ";
				sql += @" (
						[ID] IN 
						(
							SELECT [PageItem].[PageID] 
							FROM [PageItem] 
							WHERE [PageItem].[AlwaysBuild]=$(true)
						)
					) ";
				sql += " ) AND ";
			}

			// TrimEndWord trims whitespace before comparing, so the variants with a trailing space
			// never match, and the bare "WHERE", "AND" and "OR" variants do the removal. For
			// example, with no filters the text ends in "<> 0) AND" plus whitespace and loses the
			// final "AND".
			sql = TrimEndWord(sql, "WHERE ");
			sql = TrimEndWord(sql, "WHERE");
			sql = TrimEndWord(sql, "AND ");
			sql = TrimEndWord(sql, "AND");
			sql = TrimEndWord(sql, "OR ");
			sql = TrimEndWord(sql, "OR");

			var result = new IntCollection();
			result.AddRange(WebObjectBase.LoadSimpleArrayFromTable<int>(WebProject.DataQuerier.ExecuteTable(sql, new DataCacheInformation("Page", "PageItem"))));
			return result;
		}

		/// <summary>
		/// Same filtering as GetAllPageIDsDeep, including the early COUNT check, but full rows are
		/// loaded into WebPage objects. No ORDER BY is given, so row order is whatever the database
		/// returns.
		/// </summary>
		public IEnumerable<WebPage> GetAllPagesDeep(
			PageRetrieveActiveMode activeMode,
			PageRetrieveDirtyMode dirtyMode,
			StoreInformation storeInformation)
		{
			if (dirtyMode == PageRetrieveDirtyMode.OnlyDirty)
			{
				// Optimierung
				//	Es ist schneller, erst alles fr diese Vorraussetzungen auszufiltern, bevor alle Seiten 
				//	geladen werden.
				if (activeMode == PageRetrieveActiveMode.OnlyActive)
				{
					// Pagebuild ist PageBuildState.Changed oder AlwaysBuild
					int res = System.Convert.ToInt32(WebProject.DataQuerier.ExecuteValue(string.Format(@"SELECT COUNT(*)
								FROM [Page] 
								WHERE [Active]=$(true) 
								AND [ParentPageID] IS NOT NULL
								AND [ParentPageID] <> 0
								AND 
								(
									[{0}]={2} OR
									[{1}]={2}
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
								)",
								getPageBuiltColumnName(storeInformation)[0],
								getPageBuiltColumnName(storeInformation)[1],
								(int)PageBuildState.Changed),
							new DataCacheInformation("Page", "PageItem")));
					// check for no results
					if (res <= 0)
					{
						return new WebPageCollection();
					}
				}
				else
				{
					// Pagebuild ist PageBuildState.Changed oder AlwaysBuild
					int res = System.Convert.ToInt32(WebProject.DataQuerier.ExecuteValue(string.Format(@"SELECT COUNT(*)
								FROM [Page] 
								WHERE
								(
									[{0}]={2} OR
									[{1}]={2}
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
								)
								AND [ParentPageID] IS NOT NULL
								AND [ParentPageID] <> 0
								",
								getPageBuiltColumnName(storeInformation)[0],
								getPageBuiltColumnName(storeInformation)[1],
								(int)PageBuildState.Changed),
							new DataCacheInformation("Page", "PageItem")));
					// check for no results
					if (res <= 0)
					{
						return new WebPageCollection();
					}
				}
			}

			// optimiert.
			string sql = $@"SELECT * 
				FROM [Page] 
				WHERE 
				([ParentPageID] IS NOT NULL AND
				[ParentPageID] <> 0) AND
				";
			if (activeMode == PageRetrieveActiveMode.OnlyActive)
			{
				sql += "[Active]=$(true) AND ";
			}
			if (dirtyMode == PageRetrieveDirtyMode.OnlyDirty)
			{
				sql += " ( ";
				sql += string.Format(
					" ([{0}]={2} OR [{1}]={2} OR [AlwaysBuild]=$(true)) ",
					getPageBuiltColumnName(storeInformation)[0],
					getPageBuiltColumnName(storeInformation)[1],
					(int)PageBuildState.Changed);
				sql += " OR ";
				sql += @"([ID] IN 
					(
						SELECT [PageID] 
						FROM [PageItem] 
						WHERE [PageItem].[AlwaysBuild]=$(true)
					)) ";
				sql += " ) AND ";
			}

			sql = TrimEndWord(sql, "WHERE ");
			sql = TrimEndWord(sql, "WHERE");
			sql = TrimEndWord(sql, "AND ");
			sql = TrimEndWord(sql, "AND");
			sql = TrimEndWord(sql, "OR ");
			sql = TrimEndWord(sql, "OR");

			var result = new WebPageCollection();
			var table = WebProject.DataQuerier.ExecuteTable(sql, new DataCacheInformation("Page", "PageItem"));
			if (table != null)
			{
				foreach (DataRow row in table.Rows)
				{
					var page = this.FactorNewPage();
					page.Load(row);
					result.Add(page);
				}
			}
			return result;
		}

		/// <summary>
		/// The parent itself is added only when at least one filter applies and its own COUNT query
		/// finds the parent satisfying it. With ActiveAndInactive and no dirty filter the parent is
		/// never included, only its descendants. Descendants come from the recursive
		/// doGetChildPageIDsDeep, which applies the same filters row by row.
		/// </summary>
		public IntCollection GetAllChildPageIDsDeep(
			int parentPageID,
			PageRetrieveActiveMode activeMode,
			PageRetrieveDirtyMode dirtyMode,
			StoreInformation storeInformation)
		{
			var pageIDs = new IntCollection();
			
			if (activeMode == PageRetrieveActiveMode.OnlyActive || dirtyMode == PageRetrieveDirtyMode.OnlyDirty)
			{
				var count = 0;
				if (activeMode == PageRetrieveActiveMode.OnlyActive && dirtyMode == PageRetrieveDirtyMode.OnlyDirty)
				{
					// Pagebuild ist PageBuildState.Changed oder AlwaysBuild
					string countSql = $@"SELECT COUNT(*)
									FROM [Page] 
									WHERE 
									[Active]=$(true)
									AND 
									(
										[{getPageBuiltColumnName(storeInformation)[0]}]={(int)PageBuildState.Changed} OR
										[{getPageBuiltColumnName(storeInformation)[1]}]={(int)PageBuildState.Changed}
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
									[ID]={parentPageID}";
					count = System.Convert.ToInt32(WebProject.DataQuerier.ExecuteValue(countSql, new DataCacheInformation("Page", "PageItem")));
				}
				else if (dirtyMode == PageRetrieveDirtyMode.OnlyDirty)
				{
					// Pagebuild ist PageBuildState.Changed oder AlwaysBuild
					string countSql = $@"SELECT COUNT(*)
									FROM [Page] 
									WHERE 
									(
										[{getPageBuiltColumnName(storeInformation)[0]}]={(int)PageBuildState.Changed} OR
										[{getPageBuiltColumnName(storeInformation)[1]}]={(int)PageBuildState.Changed}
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
									[ID]={parentPageID}";
					count = System.Convert.ToInt32(WebProject.DataQuerier.ExecuteValue(countSql, new DataCacheInformation("Page", "PageItem")));
				}
				else if (activeMode == PageRetrieveActiveMode.OnlyActive)
				{
					// "gleiche" Abfrage, nur andere Tabelle.
					var parameters = new DbParameter[]
					{
						WebProject.DataQuerier.CreateParameter("@ID", parentPageID)
					};
					count = System.Convert.ToInt32(WebProject.DataQuerier.ExecuteValue(
						@"SELECT COUNT(*)
							FROM [Page] 
							WHERE [Active]=$(true) AND [ID]=@ID",
						WebProject.DataQuerier.CreateParameterCollection(parameters),
						new DataCacheInformation("Page")));
				}

				// A count above zero means the parent page itself passes the active and dirty
				// filters.
				if (count > 0)
				{
					pageIDs.Add(parentPageID);
				}
			}

			pageIDs.AddRange(doGetChildPageIDsDeep(parentPageID, activeMode, dirtyMode, storeInformation));

			return pageIDs;
		}

		/// <summary>
		/// A single flat query over pages whose ProjectFolderID equals the given ID, ordered by
		/// Position and then ID. One of four SQL variants is chosen by the active and dirty modes.
		/// The dirty variants embed the build-state column names and the ID directly; the others
		/// pass the ID as a parameter.
		/// </summary>
		public IntCollection GetAllProjectFolderPageIDsDeep(
			int projectFolderID,
			PageRetrieveActiveMode activeMode,
			PageRetrieveDirtyMode dirtyMode,
			StoreInformation storeInformation)
		{
			DataTable table = null;

			if (activeMode == PageRetrieveActiveMode.OnlyActive)
			{
				if (dirtyMode == PageRetrieveDirtyMode.OnlyDirty)
				{
					table = WebProject.DataQuerier.ExecuteTable($@"SELECT [ID], [Active], [BuildState] , [PreviewBuildState] 
							FROM [Page] 
							WHERE [ProjectFolderID]={projectFolderID}
							AND [Active]=$(true) 
							AND 
							(
								[{getPageBuiltColumnName(storeInformation)[0]}]={(int)PageBuildState.Changed} OR 
								[{getPageBuiltColumnName(storeInformation)[1]}]={(int)PageBuildState.Changed} OR 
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
							ORDER BY [Position], [ID]",
						new DataCacheInformation("Page", "PageItem"));
				}
				else
				{
					var parameters = new DbParameter[]
					{
						WebProject.DataQuerier.CreateParameter("@ID", projectFolderID)
					};
					table = WebProject.DataQuerier.ExecuteTable(
						@"SELECT [ID], [Active], [BuildState] , [PreviewBuildState] 
						FROM [Page] 
						WHERE [ProjectFolderID]=@ID 
						AND [Active]=$(true)
						ORDER BY [Position], [ID]",
						WebProject.DataQuerier.CreateParameterCollection(parameters),
						new DataCacheInformation("Page"));
				}
			}
			else
			{
				if (dirtyMode == PageRetrieveDirtyMode.OnlyDirty)
				{
					table = WebProject.DataQuerier.ExecuteTable(
						$@"SELECT [ID], [Active], [BuildState], [PreviewBuildState]
												FROM [Page] 
												WHERE [ProjectFolderID]={projectFolderID}
												AND 
												(
													[{getPageBuiltColumnName(storeInformation)[0]}]={(int)PageBuildState.Changed} OR 
													[{getPageBuiltColumnName(storeInformation)[1]}]={(int)PageBuildState.Changed} OR 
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
												ORDER BY [Position], [ID]",
						new DataCacheInformation("Page", "PageItem"));
				}
				else
				{
					var parameters = new DbParameter[]
					{
						WebProject.DataQuerier.CreateParameter("@ID", projectFolderID)
					};
					table = WebProject.DataQuerier.ExecuteTable(
						@"SELECT [ID], [Active], [BuildState] , [PreviewBuildState] 
						FROM [Page] 
						WHERE [ProjectFolderID]=@ID
						ORDER BY [Position], [ID]",
						WebProject.DataQuerier.CreateParameterCollection(parameters),
						new DataCacheInformation("Page"));
				}
			}

			var intCollection = new IntCollection();

			if (table != null)
			{
				// Only the ID column is read, although the queries also select Active and the
				// build-state columns.
				intCollection.AddRange(table.Rows.Cast<DataRow>().Select(row => DBHelper.ReadFieldInteger(row["ID"])));
			}

			return intCollection;
		}

		/// <summary>
		/// Same four query variants as GetAllProjectFolderPageIDsDeep, but every column is selected
		/// and each row becomes a WebPage in Position/ID order.
		/// </summary>
		public WebPageCollection GetAllProjectFolderPagesDeep(
			int projectFolderID,
			PageRetrieveActiveMode activeMode,
			PageRetrieveDirtyMode dirtyMode,
			StoreInformation storeInformation)
		{
			DataTable table;

			if (activeMode == PageRetrieveActiveMode.OnlyActive)
			{
				if (dirtyMode == PageRetrieveDirtyMode.OnlyDirty)
				{
					table = WebProject.DataQuerier.ExecuteTable(
						$@"SELECT * 
						FROM [Page] 
						WHERE [ProjectFolderID]={projectFolderID}
						AND [Active]=$(true) 
						AND 
						(
							[{getPageBuiltColumnName(storeInformation)[0]}]={(int)PageBuildState.Changed} OR	
							[{getPageBuiltColumnName(storeInformation)[1]}]={(int)PageBuildState.Changed} OR	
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
						ORDER BY [Position], [ID]",
						new DataCacheInformation("Page", "PageItem"));
				}
				else
				{
					var parameters = new DbParameter[]
					{
						WebProject.DataQuerier.CreateParameter("@ID", projectFolderID)
					};
					table = WebProject.DataQuerier.ExecuteTable(
						@"SELECT * 
						FROM [Page] 
						WHERE [ProjectFolderID]=@ID 
						AND [Active]=$(true)
						ORDER BY [Position], [ID]",
						WebProject.DataQuerier.CreateParameterCollection(parameters),
						new DataCacheInformation("Page"));
				}
			}
			else
			{
				if (dirtyMode == PageRetrieveDirtyMode.OnlyDirty)
				{
					table = WebProject.DataQuerier.ExecuteTable(
						$@"SELECT * 
						FROM [Page] 
						WHERE [ProjectFolderID]={projectFolderID}
						AND 
						(
							[{getPageBuiltColumnName(storeInformation)[0]}]={(int)PageBuildState.Changed} OR 
							[{getPageBuiltColumnName(storeInformation)[1]}]={(int)PageBuildState.Changed} OR 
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
						ORDER BY [Position], [ID]",
						new DataCacheInformation("Page", "PageItem"));
				}
				else
				{
					var parameters = new DbParameter[]
					{
						WebProject.DataQuerier.CreateParameter("@ID", projectFolderID)
					};
					table = WebProject.DataQuerier.ExecuteTable(
						@"SELECT * 
						FROM [Page] 
						WHERE [ProjectFolderID]=@ID
						ORDER BY [Position], [ID]",
						WebProject.DataQuerier.CreateParameterCollection(parameters),
						new DataCacheInformation("Page"));
				}
			}

			if (table == null)
			{
				return new WebPageCollection();
			}
			
			var result = new WebPageCollection();
			foreach (DataRow row in table.Rows)
			{
				var page = this.FactorNewPage();
				page.Load(row);
				result.Add(page);
			}
			return result;
		}

		/// <summary>
		/// Non-positive IDs return false without querying. Otherwise a row counts as a project
		/// folder only if its Type is ProjectFolder.
		/// </summary>
		public bool IsAProjectFolderID(int id)
		{
			if (id <= 0)
			{
				return false;
			}
			
			int count = System.Convert.ToInt32(WebProject.DataQuerier.ExecuteValue(
					@"SELECT COUNT(*)
						FROM [Page] 
						WHERE [ID]=@ID AND [Type]=@Type",
					WebProject.DataQuerier.CreateParameterCollection(
						WebProject.DataQuerier.CreateParameter("@ID", id),
						WebProject.DataQuerier.CreateParameter("@Type", (int)PageType.ProjectFolder)),
					new DataCacheInformation("Page")));

			return (count > 0);
		}

		/// <summary>
		/// Project folders here are rows with a null ParentPageID, taken in Position/ID order. The
		/// optional filters are appended before the final clause, so no trailing "AND" ever needs
		/// trimming.
		/// </summary>
		public WebProjectFolder GetFirstProjectFolder(
			PageRetrieveActiveMode activeMode,
			PageRetrieveVisibilityMode visibilityMode)
		{
			string sql = "SELECT TOP 1 * FROM [Page] WHERE ";
			if (activeMode == PageRetrieveActiveMode.OnlyActive)
			{
				sql += "Active=$(true) AND ";
			}
			if (visibilityMode == PageRetrieveVisibilityMode.OnlyVisible)
			{
				sql += "Visible=$(true) AND ";
			}
			sql += "ParentPageID IS NULL ORDER BY [Position], [ID] ";
			
			var row = WebProject.DataQuerier.ExecuteRow(sql, new DataCacheInformation("Page"));
			if (row == null)
			{
				return null;
			}
			
			var pf = this.FactorNewProjectFolder();
			pf.Load(row);
			return pf;
		}

		/// <summary>
		/// The cache check, database read and cache insert all run inside one _cacheLock section.
		/// Two concurrent misses for the same object ID therefore cannot both insert the page.
		/// Matching is exact on ObjectID, and a page is cached only when caching is active.
		/// </summary>
		public WebPage GetPageByObjectID(string objectID)
		{
			if (string.IsNullOrEmpty(objectID))
			{
				return null;
			}
			
			// PERF
			lock (_cacheLock)
			{
				if (((IActivatableCache)this).IsCacheActive)
				{
					var page = _cacheForPages.FindByObjectID(objectID);
					if (page != null)
					{
						return page;
					}
				}

				var parameters = new DbParameter[]
				{
					WebProject.DataQuerier.CreateParameter("@ID", objectID)
				};

				var row = WebProject.DataQuerier.ExecuteRow(
					@"SELECT *
					FROM [Page] 
					WHERE [ObjectID]=@ID",
					WebProject.DataQuerier.CreateParameterCollection(parameters),
					new DataCacheInformation("Page"));
				
				if (row == null)
				{
					return null;
				}
				
				var newPage = this.FactorNewPage();
				newPage.Load(row);

				if (((IActivatableCache)this).IsCacheActive)
				{
					_cacheForPages.Add(newPage);
				}

				return newPage;
			}
		}

		/// <summary>
		/// A leading '$' is stripped, and then a page matches when its ObjectID equals the rest or
		/// ends with "$" plus it. For example, "$about" matches "about" and "x$about". The cache
		/// finder uses the same rule as the SQL, and the whole lookup runs under _cacheLock like
		/// GetPageByObjectID.
		/// </summary>
		public WebPage GetPageByObjectIDLazy(string objectIDLazy)
		{
			if (string.IsNullOrEmpty(objectIDLazy))
			{
				return null;
			}
			objectIDLazy = objectIDLazy.TrimStart('$');
			
			// PERF
			lock (_cacheLock)
			{
				if (((IActivatableCache)this).IsCacheActive)
				{
					var page = _cacheForPages.FindByObjectIDLazy(objectIDLazy);
					if (page != null)
					{
						return page;
					}
				}

				var parameters = new DbParameter[]
				{
					WebProject.DataQuerier.CreateParameter("@ID1", "%$" + objectIDLazy),
					WebProject.DataQuerier.CreateParameter("@ID2", objectIDLazy)
				};

				var row = WebProject.DataQuerier.ExecuteRow(
					@"SELECT *
					FROM [Page] 
					WHERE [ObjectID] LIKE @ID1 OR [ObjectID] = @ID2",
					WebProject.DataQuerier.CreateParameterCollection(parameters),
					new DataCacheInformation("Page"));
				
				if (row == null)
				{
					return null;
				}
				
				var newPage = this.FactorNewPage();
				newPage.Load(row);

				if (((IActivatableCache)this).IsCacheActive)
				{
					_cacheForPages.Add(newPage);
				}

				return newPage;
			}
		}

		/// <summary>
		/// Reads CalculatedPageView rows of Type ProjectFolder, ordered by Position and Name, and
		/// skips folders that load as empty. The cache information also names PrecalculatedValue,
		/// because the view depends on it.
		/// </summary>
		public WebProjectFolderCollection GetAllProjectFolders()
		{
			DataTable table = WebProject.DataQuerier.ExecuteTable(
				$@"SELECT *
						FROM [CalculatedPageView]
						WHERE [Type]={(int)PageType.ProjectFolder}
						ORDER BY [Position], [Name]
						",
				new DataCacheInformation(new string[] { "Page", "PrecalculatedValue" }));

			if (table == null)
			{
				return new WebProjectFolderCollection();
			}

			var result = new WebProjectFolderCollection();
			foreach (DataRow row in table.Rows)
			{
				var pf = FactorNewProjectFolder();
				pf.Load(row);
				if (EmptyHelper.IsNullOrEmpty(pf) == false)
				{
					result.Add(pf);
				}
			}
			return result;
		}

		/// <summary>
		/// Unlike the parameterless overload, this selects root rows by a null ParentPageID rather
		/// than by Type, orders by Position and ID, and does not skip empty folders.
		/// </summary>
		public WebProjectFolderCollection GetAllProjectFolders(
			PageRetrieveActiveMode activeMode,
			PageRetrieveVisibilityMode visibilityMode)
		{
			string sql = "SELECT * FROM [Page] WHERE ";
			if (activeMode == PageRetrieveActiveMode.OnlyActive)
			{
				sql += "[Active]=$(true) AND ";
			}
			if (visibilityMode == PageRetrieveVisibilityMode.OnlyVisible)
			{
				sql += "[Visible]=$(true) AND ";
			}
			sql += "[ParentPageID] IS NULL ORDER BY [Position], [ID]";
			DataTable table = WebProject.DataQuerier.ExecuteTable(sql, new DataCacheInformation("Page"));
			if (table == null)
			{
				return new WebProjectFolderCollection();
			}
			
			var result = new WebProjectFolderCollection();
			foreach (DataRow row in table.Rows)
			{
				WebProjectFolder pf = FactorNewProjectFolder();
				pf.Load(row);
				result.Add(pf);
			}
			return result;
		}

		/// <summary>
		/// Same root-row query as GetAllProjectFolders with filters, but only IDs are read.
		/// </summary>
		public IntCollection GetAllProjectFolderIDs(
			PageRetrieveActiveMode activeMode,
			PageRetrieveVisibilityMode visibilityMode)
		{
			string sql = "SELECT [ID] FROM [Page] WHERE ";
			if (activeMode == PageRetrieveActiveMode.OnlyActive)
			{
				sql += "[Active]=$(true) AND ";
			}
			if (visibilityMode == PageRetrieveVisibilityMode.OnlyVisible)
			{
				sql += "[Visible]=$(true) AND ";
			}
			sql += "[ParentPageID] IS NULL ORDER BY [Position], [ID]";
			DataTable table = WebProject.DataQuerier.ExecuteTable(sql, new DataCacheInformation("Page"));
			if (table == null)
			{
				return new IntCollection();
			}
			
			var result = new IntCollection();
			foreach (DataRow row in table.Rows)
			{
				int pageID;
				DBHelper.ReadField(out pageID, row["ID"]);
				result.Add(pageID);
			}
			return result;
		}

		/// <summary>
		/// Direct children only, in Position/ID order. Use GetAllChildPageIDsDeep for the whole
		/// subtree.
		/// </summary>
		public IntCollection GetAllChildPageIDs(
			int parentPageID,
			PageRetrieveActiveMode activeMode,
			PageRetrieveVisibilityMode visibilityMode)
		{
			string sql = "SELECT [ID] FROM [Page] WHERE ";
			if (activeMode == PageRetrieveActiveMode.OnlyActive)
			{
				sql += "[Active]=$(true) AND ";
			}
			if (visibilityMode == PageRetrieveVisibilityMode.OnlyVisible)
			{
				sql += "[Visible]=$(true) AND ";
			}
			sql += $"[ParentPageID]={parentPageID} ORDER BY [Position], [ID]";
			DataTable table = WebProject.DataQuerier.ExecuteTable(sql, new DataCacheInformation("Page"));
			if (table == null)
			{
				return new IntCollection();
			}
			
			var result = new IntCollection();
			foreach (DataRow row in table.Rows)
			{
				int pageID;
				DBHelper.ReadField(out pageID, row["ID"]);
				result.Add(pageID);
			}
			return result;
		}

		/// <summary>
		/// Returns the direct children of the given folder. The folder must not be null, because
		/// its ID is read unconditionally.
		/// </summary>
		public WebPageCollection GetGlobalPages(WebProjectFolder projectFolder, PageRetrieveActiveMode activeMode, PageRetrieveVisibilityMode visibilityMode)
		{
			string sql = "SELECT * FROM [Page] WHERE ";
			if (activeMode == PageRetrieveActiveMode.OnlyActive)
			{
				sql += "[Active]=$(true) AND ";
			}
			if (visibilityMode == PageRetrieveVisibilityMode.OnlyVisible)
			{
				sql += "[Visible]=$(true) AND ";
			}
			sql += $"[ParentPageID]={projectFolder.ID} ORDER BY [Position], [ID]";
			DataTable table = WebProject.DataQuerier.ExecuteTable(sql, new DataCacheInformation("Page"));
			if (table == null)
			{
				return new WebPageCollection();
			}
			
			var result = new WebPageCollection();
			foreach (DataRow row in table.Rows)
			{
				var page = this.FactorNewPage();
				page.Load(row);
				result.Add(page);
			}
			return result;
		}

		/// <summary>
		/// Level 1 is the pages directly under the project folder. For deeper levels the path from
		/// the active page upward is used; path[0] is the active page and the last entry is its
		/// top-level ancestor. For example, with path [p3,p2,p1] (count 3), level 2 gives findLevel
		/// 3-1=2, the children of p1. Level 4 gives index 0, the children of p3, and level 5 gives
		/// -1, an empty collection.
		/// </summary>
		public WebPageCollection GetPagesForLevel(WebProjectFolder projectFolder, int activePageID, int hierarchyLevel)
		{
			if (hierarchyLevel < 1)
			{
				throw new Exception(Properties.Resources.WebPageManager_GetPagesForLevel_Hierarchy_level_is_below_1_);
			}
			if (hierarchyLevel == 1)
			{
				return GetGlobalPages(projectFolder, PageRetrieveActiveMode.OnlyActive, PageRetrieveVisibilityMode.OnlyVisible);
			}

			var path = GetPathToRootPages(activePageID);
			int count = path.Count;
			int queryLevel = hierarchyLevel - 1;
			int findLevel = count - queryLevel;
			if (findLevel >= 0 && findLevel < count)
			{
				return WebProject.PageManager.GetPageChildPages(path[findLevel], PageRetrieveActiveMode.OnlyActive, PageRetrieveVisibilityMode.OnlyVisible);
			}
			else
			{
				return new WebPageCollection();
			}
		}

		/// <summary>
		/// Walks parent links from the active page and stops before a project folder or at an empty
		/// parent, so the folder is not included. Order is active page first. An unknown ID yields
		/// an empty collection.
		/// </summary>
		public WebPageCollection GetPathToRootPages(int activePageID)
		{
			var result = new WebPageCollection();
			WebPage activePage = GetPageByID(activePageID);
			if (activePage != null)
			{
				result.Add(activePage);

				while (!activePage.IsParentEmpty && !activePage.IsParentPageAProjectFolder)
				{
					activePage = activePage.ParentPage;
					result.Add(activePage);
				}
			}
			return result;
		}

		/// <summary>
		/// Unlike GetPathToRootPages, the project folder is included and the list is reversed, so
		/// the topmost entry comes first and the active page last. An unknown ID throws instead of
		/// returning an empty list.
		/// </summary>
		public IList<WebPage> GetPathToRootPagesIgnoreProjectFolders(int activePageID)
		{
			var result = new WebPageCollection();
			var activePage = GetPageByID(activePageID);
			if (activePage == null)
			{
				throw new NullReferenceException();
			}

			result.Add(activePage);

			while (activePage != null && !activePage.IsParentEmpty)
			{
				activePage = activePage.IsParentPageAProjectFolder
					? activePage.ProjectFolder
					: activePage.ParentPage;
				result.Add(activePage);
			}

			result.Reverse();

			return result;
		}

		/// <summary>
		/// A null project folder is queried as ParentPageID=0.
		/// </summary>
		public WebPage GetFirstGlobalPage(WebProjectFolder projectFolder, PageRetrieveActiveMode activeMode, PageRetrieveVisibilityMode visibilityMode)
		{
			string sql = "SELECT TOP 1 * FROM Page WHERE ";
			if (activeMode == PageRetrieveActiveMode.OnlyActive)
			{
				sql += "Active=$(true) AND ";
			}
			if (visibilityMode == PageRetrieveVisibilityMode.OnlyVisible)
			{
				sql += "Visible=$(true) AND ";
			}
			sql += $"ParentPageID={(projectFolder == null ? 0 : projectFolder.ID)} ORDER BY [Position], [ID] ";
			
			DataRow row = WebProject.DataQuerier.ExecuteRow(sql, new DataCacheInformation("Page"));
			if (row == null)
			{
				return null;
			}
			
			var page = this.FactorNewPage();
			page.Load(row);
			return page;
		}

		public WebPage GetGlobalPageByPosition(WebProjectFolder projectFolder, int position)
		{
			return _queryProvider.GetGlobalPageByPosition(projectFolder, position);
		}

		/// <summary>
		/// Runs caller-supplied SQL as is. The active filter is applied afterwards in memory with
		/// IsPageActive, which also honours the ActiveBegin and ActiveEnd window, not just the
		/// Active column.
		/// </summary>
		public WebPageCollection GetPagesBySql(string sql, PageRetrieveActiveMode activeMode)
		{
			DataTable table = WebProject.DataQuerier.ExecuteTable(sql, new DataCacheInformation("Page"));
			if (table == null)
			{
				return new WebPageCollection();
			}

			var result = new WebPageCollection();
			foreach (DataRow row in table.Rows)
			{
				var page = this.FactorNewPage();
				page.Load(row);
				if (activeMode == PageRetrieveActiveMode.ActiveAndInactive || IsPageActive(page))
				{
					result.Add(page);
				}
			}
			return result;
		}

		/// <summary>
		/// Finds pages that have a BackpackInfo row of page type with the given key. The key is
		/// escaped with DBHelper.EscapeSql and placed inside the SQL literal.
		/// </summary>
		public WebPageCollection GetPagesWithBackpackInfoKey(string backPackInfoKey)
		{
			string sql = $@"SELECT * FROM [Page] 
						WHERE [ID] IN 
						(
							SELECT [RefID] 
							FROM [BackpackInfo] 
							WHERE [RefType]={(int)BackpackInfoType.Page} AND [Name]='{DBHelper.EscapeSql(backPackInfoKey)}'
						)
						ORDER BY [Position], [ID]";

			DataTable table = WebProject.DataQuerier.ExecuteTable(sql, new DataCacheInformation("Page", "BackpackInfo"));
			if (table == null)
			{
				return new WebPageCollection();
			}
			
			var result = new WebPageCollection();
			foreach (DataRow row in table.Rows)
			{
				var page = this.FactorNewPage();
				page.Load(row);
				result.Add(page);
			}
			return result;
		}

		/// <summary>
		/// Both key and value must match. When several pages match, the first in Position/ID order
		/// is returned.
		/// </summary>
		public WebPage GetPageByBackpackInfoKeyValue(string backPackInfoKey, string backPackInfoValue)
		{
			string sql = $@"SELECT * FROM [Page] 
						WHERE [ID] IN 
						(
							SELECT [RefID] 
							FROM [BackpackInfo] 
							WHERE [RefType]={(int)BackpackInfoType.Page} AND [Name]='{DBHelper.EscapeSql(backPackInfoKey)}' AND [Value]='{DBHelper.EscapeSql(backPackInfoValue)}'
						)
						ORDER BY [Position], [ID]";

			DataRow row = WebProject.DataQuerier.ExecuteRow(sql, new DataCacheInformation("Page", "BackpackInfo"));
			if (row == null)
			{
				return null;
			}
			var page = this.FactorNewPage();
			page.Load(row);
			return page;

		}

		/// <summary>
		/// Counts only rows of Type Page, so project folders are never counted. The Type clause
		/// guarantees a non-empty WHERE. For example, with no filters " [Type]=n AND " is trimmed
		/// to "[Type]=n".
		/// </summary>
		public int GetTotalNumberOfPages(PageRetrieveActiveMode activeMode, PageRetrieveDirtyMode dirtyMode, StoreInformation storeInformation)
		{
			string where = $" [Type]={(int)PageType.Page} AND ";

			if (activeMode == PageRetrieveActiveMode.OnlyActive)
			{
				// Aktiv-Flag setzen...
				where += " [Active]=$(true) AND ";
			}

			if (dirtyMode == PageRetrieveDirtyMode.OnlyDirty)
			{
				where += " ( ";
				where += string.Format(
					" ([{0}]={2} OR [{1}]={2} OR [AlwaysBuild]=$(true)) ",
					getPageBuiltColumnName(storeInformation)[0], getPageBuiltColumnName(storeInformation)[1], (int)PageBuildState.Changed);
				where += " OR ";
				where += @"([ID] IN 
					(
						SELECT [PageID] 
						FROM [PageItem] 
						WHERE [PageItem].[AlwaysBuild]=$(true)
					)) ";
				where += " ) AND ";
			}
			where = where.TrimEnd();
			where = TrimEndWord(where, "AND");

			string sql = "SELECT COUNT(*) AS cnt FROM [Page] ";
			if (!string.IsNullOrEmpty(where))
			{
				sql += " WHERE " + where;
			}

			int anzahl = System.Convert.ToInt32(WebProject.DataQuerier.ExecuteValue(sql, new DataCacheInformation(new string[] { "Page", "PageItem" })));

			return anzahl;
		}

		/// <summary>
		/// A null or empty page means the maximum position among root rows, those with a null
		/// ParentPageID. Otherwise it is the maximum among that page's direct children.
		/// </summary>
		public int GetMaxChildPosition(WebPage page)
		{
			if (EmptyHelper.IsNullOrEmpty(page))
			{
				int max = System.Convert.ToInt32(
					WebProject.DataQuerier.ExecuteValue(@"SELECT MAX([Position]) 
							FROM [Page] 
							WHERE [ParentPageID] IS NULL",
						new DataCacheInformation("Page")));
				return max;
			}
			else
			{
				var parameters = new DbParameter[]
				{
					WebProject.DataQuerier.CreateParameter("@ID", page.ID)
				};
				int max = System.Convert.ToInt32(
					WebProject.DataQuerier.ExecuteValue(
						@"SELECT MAX([Position]) 
							FROM [Page] 
							WHERE [ParentPageID]=@ID",
						WebProject.DataQuerier.CreateParameterCollection(parameters),
						new DataCacheInformation("Page")));
				return max;
			}
		}

		/// <summary>
		/// Get the virtual folder path after evaluating the user input into the web project folder.
		/// </summary>
		public string GetVirtualPageFolderPath(WebProjectFolder pf, string rootFolder, string folderName)
		{
			// A folder name starting with '/' is taken relative to the project folder's
			// FolderName; for example, FolderName "/site/" with "/x" gives "/site/x". An empty
			// folder name keeps rootFolder. Otherwise the name is appended to rootFolder, so root
			// "/" with "a" gives "/a" and root "/r" gives "/r/a".
			var result = "";
			if (folderName != null && folderName.IndexOf('/') == 0)
			{
				result = pf.FolderName ?? string.Empty;
				result = result.TrimEnd('/');
				result += folderName;
			}
			else
			{
				if (string.IsNullOrEmpty(folderName))
				{
					result = rootFolder;
				}
				else
				{
					// PERF
					if (rootFolder == "/")
					{
						result = "/" + folderName;
					}
					else
					{
						result = rootFolder + "/" + folderName;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Strips leading segments shared by both paths, at most 30 passes, and then emits one
		/// "../" per slash left in pathFrom, followed by the rest of pathTo. For example,
		/// "a/b/p.html" to "a/c/q.html" drops "a", leaves "b/p.html" with one slash, and gives
		/// "../c/q.html". A leading slash on both paths forms an empty first segment that is
		/// consumed on the first pass.
		/// </summary>
		public string GetRelativePathFromTo(string pathFrom, string pathTo)
		{
			var targetFullPathToFile = pathTo;

			if (string.IsNullOrEmpty(pathFrom))
			{
				pathFrom = string.Empty;
			}
			if (string.IsNullOrEmpty(pathTo))
			{
				pathTo = string.Empty;
			}

			var result = string.Empty;
			const int maxIterations = 30;
			var nslIndent = 0;
			var indentIndex = 0;

			for (var i = 0; i < maxIterations; i++)
			{
				if (string.IsNullOrEmpty(pathFrom))
				{
					break;
				}

				var splitFrom = pathFrom.Split('/');
				var splitTo = pathTo.Split('/');
				var compFrom = (splitFrom.Length > 0) ? splitFrom[0] : string.Empty;
				var compTo = (splitTo.Length > 0) ? splitTo[0] : string.Empty;

				if (compFrom != compTo)
				{
					break;
				}

				pathFrom = pathFrom.TrimStart(compFrom.ToCharArray());
				pathFrom = pathFrom.TrimStart('/');
				pathTo = pathTo.TrimStart(compTo.ToCharArray());
				pathTo = pathTo.TrimStart('/');
				indentIndex++;

				// Reaching 30 shared segments is treated as too deep and throws, instead of
				// returning a partial path.
				if (indentIndex >= maxIterations)
				{
					throw new ApplicationException(Properties.Resources.Str_WebPageManager_TheNestingLevelIsTooDeep);
				}
			}

			indentIndex = 0;
			while (pathFrom.IndexOf('/', indentIndex) != -1)
			{
				indentIndex = pathFrom.IndexOf('/', indentIndex) + 1;
				nslIndent++;
			}

			for (indentIndex = 0; indentIndex < nslIndent; indentIndex++)
			{
				result += "../";
				pathTo = pathTo.TrimStart('/');
			}

			result += pathTo;
			result = result.TrimStart('/');

			// An empty result means both paths were identical, for example "a/p.html" to itself.
			// The target's file name is returned so the link still points at the page.
			if (string.IsNullOrEmpty(result))
			{
				result = ZlpPathHelper.GetNameWithExtension(ZlpPathHelper.ConvertForwardSlashsToBackSlashs(targetFullPathToFile));
			}

			return result;
		}

		public string GetRelativeVirtualPageUrlFromTo(
			WebPage pageFrom,
			WebPage pageTo,
			TemplateProject templateFrom,
			TemplateProject templateTo,
			StoreInformation storeInformation,
			bool wantExpandInternalUrls = false)
		{
			if (EmptyHelper.IsNullOrEmpty(pageFrom))
			{
				throw new ArgumentNullException("pageFrom");
			}

			if (EmptyHelper.IsNullOrEmpty(pageTo) || string.IsNullOrEmpty(pageTo.TargetUrl))
			{
				var pathFrom = GetVirtualRelativePageOutputFilePath(pageFrom, templateFrom);
				string pathTo;

				if (EmptyHelper.IsNullOrEmpty(pageTo) || !IsPageActive(pageTo))
				{
					// Seite inaktiv
					pathTo = this.GetBadUrlAddress(pageFrom, templateFrom);
				}
				else
				{
					// Seite aktiv
					pathTo = GetVirtualRelativePageOutputFilePath(pageTo, templateTo);
				}

				var result1 = GetRelativePathFromTo(pathFrom, pathTo);

				// In preview output an inline-editing link with the target page ID is appended.
				// pageTo can be null here because this branch is also entered for a missing
				// target, and only then a warning is logged instead.
				if ((storeInformation.OutputFlavor & OutputFlavor.PreviewFlavor) != 0)
				{
					if (pageTo == null)
					{
						LogCentral.Current.LogWarn($"pageTo ist null. pageFrom: {pageFrom.Name}");
					}
					else
					{
						result1 += PreviewManager.BuildInlineEditingLinkString($"?page-id={pageTo.ID}");
					}
				}

				var urlPostfix = WebProject.AttributeManager.LookupGlobalAttributeValue("url_postfix");
				if (!string.IsNullOrEmpty(urlPostfix))
				{
					// Appends the literal placeholder text, not the attribute's value.
					result1 = result1 + $"#attribute(url_postfix)";
				}
				return result1;
			}
			else
			{
				var targetUrl = pageTo.TargetUrl;
				targetUrl = ProducerStringHelper.GetWellFormedUrl(targetUrl);
				if (targetUrl.StartsWith("oid://page/"))
				{
					if (wantExpandInternalUrls)
					{
						var objectID = WebHelper.ExtractObjectIDString(targetUrl, ObjectType.Page);
						var page = WebProject.PageManager.GetPageByObjectIDLazy(objectID);
						if (page != null)
						{
							return GetRelativeVirtualPageUrlFromTo(pageFrom, page, templateFrom, templateTo, storeInformation, false);
						}
					}
				}

				return targetUrl;
			}
		}

		/// <summary>
		/// The folder's BadUrlAddress is parsed for an object type. Only a page reference that
		/// resolves to an existing page is used; any other type or a missing page falls back to the
		/// folder's first global page.
		/// </summary>
		internal string GetBadUrlAddress(WebPage page, TemplateProject templateProject)
		{
			var pf = page.ProjectFolder;
			string objectID;
			var objectType = WebHelper.DetectObjectType(pf.BadUrlAddress, out objectID);
			if (objectType == ObjectType.Page)
			{
				var badPage = this.GetPageByObjectID(objectID);
				if (EmptyHelper.IsNullOrEmpty(badPage))
				{
					// FALLBACK
					return getFallBackBadUrlAddress(pf, templateProject);
				}
				var result = GetVirtualRelativePageOutputFilePath(badPage, templateProject);
				return result;
			}

			// FALLBACK
			return getFallBackBadUrlAddress(pf, templateProject);
		}

		/// <summary>
		/// Prefers the first active global page of the folder, visible or not, and then any global
		/// page. It throws when the folder has no pages at all.
		/// </summary>
		private string getFallBackBadUrlAddress(WebProjectFolder pf, TemplateProject templateProject)
		{
			var page = pf.WebProject.PageManager.GetFirstGlobalPage(pf, PageRetrieveActiveMode.OnlyActive, PageRetrieveVisibilityMode.VisibleAndInvisible)
							?? pf.WebProject.PageManager.GetFirstGlobalPage(pf, PageRetrieveActiveMode.ActiveAndInactive, PageRetrieveVisibilityMode.VisibleAndInvisible);
			if (page == null)
			{
				throw new Exception(Properties.Resources.SR_BadUrlNotFound);
			}
			var result = GetVirtualRelativePageOutputFilePath(page, templateProject);
			return result;
		}

		/// <summary>
		/// An empty head gives a random GUID. Otherwise candidates are head, head-01 up to head-10,
		/// each checked against every page except ignoreID. For example, with head "news" the 11th
		/// taken candidate makes appendix reach 11 and a GUID is returned. The chosen ID is
		/// lowercased only on return.
		/// </summary>
		public string GeneratePageObjectID(string name, int ignoreID)
		{
			string id;

			string objectIDHead = ProducerStringHelper.MakeValidObjectID(name, "-");

			if (string.IsNullOrEmpty(objectIDHead))
			{
				return Guid.NewGuid().ToString();
			}

			var appendix = 0;
			do
			{
				if (appendix > 10)
				{
					return Guid.NewGuid().ToString();
				}
				if (appendix == 0)
				{
					id = objectIDHead;
				}
				else
				{
					id = $"{objectIDHead}{"-"}{appendix:00}";
				}
				appendix++;
			}
			while (IsPageObjectIDInUse(id, ignoreID));
			return id.ToLowerInvariant();
		}

		public string GeneratePageFileName(WebPage page)
		{
			return GeneratePageFileName(page.Name, page.ID, page.RootFolderName, page.FolderName);
		}

		/// <summary>
		/// Same candidate scheme as GeneratePageObjectID, but each candidate is lowercased before
		/// checking. Uniqueness is judged by root folder, folder and file name together through
		/// hasOtherPagesWithSamePath, so equal names in different folders are allowed.
		/// </summary>
		public string GeneratePageFileName(string name, int ignoreID, string pageRootFolderName, string pageFolderName)
		{
			string fileNameHead = ProducerStringHelper.MakeValidObjectID(name, "-");

			if (string.IsNullOrEmpty(fileNameHead))
			{
				return Guid.NewGuid().ToString();
			}

			var appendix = 0;
			string fileName;
			do
			{
				if (appendix > 10)
				{
					return Guid.NewGuid().ToString();
				}

				if (appendix == 0)
				{
					fileName = fileNameHead;
				}
				else
				{
					fileName = $"{fileNameHead}{"-"}{appendix:00}";
				}
				fileName = fileName.ToLowerInvariant();

				appendix++;
			}
			while (hasOtherPagesWithSamePath(ignoreID, pageRootFolderName, pageFolderName, fileName));

			return fileName;
		}

		/// <summary>
		/// ignoreID excludes the page being renamed from the count. The default 0 excludes no page
		/// as long as no row has ID 0.
		/// </summary>
		public bool IsPageObjectIDInUse(string objectID, int ignoreID = 0)
		{
			var parameters = new DbParameter[]
			{
				WebProject.DataQuerier.CreateParameter("@OID", objectID),
				WebProject.DataQuerier.CreateParameter("@ID", ignoreID)
			};

			var count = System.Convert.ToInt32(
				WebProject.DataQuerier.ExecuteValue(
					@"SELECT COUNT(*)
						FROM [Page] 
						WHERE [ObjectID]=@OID AND [ID]<>@ID",
					WebProject.DataQuerier.CreateParameterCollection(parameters),
					new DataCacheInformation("Page")));

			return (count > 0);
		}

		public bool HasOtherPagesWithSamePath(WebPage page)
		{
			return hasOtherPagesWithSamePath(page.ID, page.RootFolderName, page.FolderName, page.FileName);
		}

		#endregion

		#region OBSOLETE: P, M, MakeID(s), obsolet

		/// <summary>
		/// Returns the ID unchanged when it is free. Otherwise it appends "_01" to "_10", using an
		/// underscore unlike the hyphen in GeneratePageObjectID, and falls back to a GUID. The
		/// first loop pass re-tests the original ID, which is already known to be taken. No
		/// lowercasing is applied.
		/// </summary>
		public string MakePageObjectIDUnique(string objectID, int ignoreID)
		{
			if (!IsPageObjectIDInUse(objectID, ignoreID))
			{
				return objectID;
			}
			
			string objectIDHead = objectID;

			string id;
			if (string.IsNullOrEmpty(objectIDHead))
			{
				return Guid.NewGuid().ToString();
			}
			
			var appendix = 0;
			do
			{
				if (appendix > 10)
				{
					// Notbremse, verhindert endlos schleife...
					return Guid.NewGuid().ToString();
				}

				if (appendix == 0)
				{
					id = objectIDHead;
				}
				else
				{
					id = $"{objectIDHead}{"_"}{appendix:00}";
				}

				appendix++;
			}
			while (IsPageObjectIDInUse(id, ignoreID));

			if (string.IsNullOrEmpty(id))
			{
				throw new NullReferenceException();
			}
			return id;
		}

		#endregion

		#region P, M, Ensure/Normalize*

		/// <summary>
		/// For each direct child, the RootFolder is recomputed from its parent's RootFolder and
		/// Folder with GetVirtualPageFolderPath and written back through the updater. Pages whose
		/// RootFolder changed are reported to the URL-rewriting controller only after Update has
		/// stored the rows. Recursion into each child follows Update, so a level's rows are stored
		/// before their own children are recomputed.
		/// </summary>
		public void PropagatePageFolders(int pageID)
		{
			var childPageIDs = new IntCollection();
			var webPageCollection = new List<WebPage>();

			using (var updater = WebProject.DataQuerier.CreateUpdater())
			{
				updater.Open(new DataCacheInformation("Page"), 
					$@"SELECT *
						FROM [Page] 
						WHERE [ParentPageID]={pageID}");
				if (updater.Table != null)
				{
					// rekursiv child-Seiten auf korrekte RootFolder normalisieren ... oder hinzufgen...

					foreach (DataRow row in updater.Rows)
					{
						// Rootfolder rekursiv neu besetzen (wegen minimalen Redundanz, hier)
						// Ermittle ParentPage ...
						var parentPageRow = WebProject.DataQuerier.ExecuteRow(
							@"SELECT [RootFolder], [Folder] 
							FROM [Page] 
							WHERE [ID]=@ID",
							WebProject.DataQuerier.CreateParameterCollection(
								WebProject.DataQuerier.CreateParameter("@ID", DBHelper.ReadFieldString(row["ParentPageID"]))),
							new DataCacheInformation("Page"));

						var pageRootFolderOld = DBHelper.ReadFieldString(row["RootFolder"]);
						WebPage webPage;
						string pageRootFolder;
						// A child whose parent row cannot be read falls back to root "/". Its page
						// object is loaded later, and only if that changes its stored value.
						if (parentPageRow == null)
						{
							// FALL-Back
							webPage = null;
							pageRootFolder = "/";
							row["RootFolder"] = pageRootFolder;
						}
						else
						{
							webPage = this.GetPageByID(DBHelper.ReadFieldInteger(row["ID"]));
							var projectFolder = webPage.ProjectFolder;
							pageRootFolder = GetVirtualPageFolderPath(
								projectFolder,
								DBHelper.ReadFieldString(parentPageRow["RootFolder"]),
								DBHelper.ReadFieldString(parentPageRow["Folder"]));
							// An empty computed folder is stored as DBNull rather than an empty
							// string.
							if (string.IsNullOrEmpty(pageRootFolder))
							{
								row["RootFolder"] = DBNull.Value;
							}
							else
							{
								row["RootFolder"] = DBHelper.WriteField(pageRootFolder);
							}
						}

						if (!string.Equals(pageRootFolderOld, pageRootFolder))
						{
							if (webPage == null)
							{
								webPage = this.GetPageByID(DBHelper.ReadFieldInteger(row["ID"]));
							}
							webPageCollection.Add(webPage);
						}

						childPageIDs.Add(DBHelper.ReadFieldInteger(row["ID"]));
					}
					updater.Update();
				}
			}

			foreach (var webPage in webPageCollection)
			{
				new UrlRewritingPageChangeController(WebProject).NotifyPageStored(webPage);
			}
			webPageCollection.Clear();

			// Kindseiten rekursiv aktualisieren...
			foreach (int childPageID in childPageIDs)
			{
				PropagatePageFolders(childPageID);
			}
		}

		#endregion

		#region P, M, Enum*

		/// <summary>
		/// Root "/" and NULL folder values are excluded, and the rest come back sorted and
		/// distinct.
		/// </summary>
		public string[] GetDistinctEnteredFolderNames()
		{
			var table = this.WebProject.DataQuerier.ExecuteTable(@"SELECT DISTINCT [Folder] 
				FROM [Page] 
				WHERE [Folder] IS NOT NULL AND [Folder]<>'/' 
				ORDER BY [Folder]", new DataCacheInformation("Page"));

			var tmp = new List<string>();
			if (table != null)
			{
				foreach (DataRow row in table.Rows)
				{
					string text;
					DBHelper.ReadField(out text, row["Folder"]);
					tmp.Add(text);
				}
			}
			return tmp.ToArray();
		}

		/// <summary>
		/// Null counts as inactive. Otherwise the Active flag and the ActiveBegin/ActiveEnd window
		/// decide together, through WebHelper.IsActive.
		/// </summary>
		public static bool IsPageActive(IWebPage page)
		{
			return page != null && WebHelper.IsActive(page.IsActive, page.ActiveBegin, page.ActiveEnd);
		}

		/// <summary>
		/// IDs are joined with invariant-culture formatting into an IN list. Null or empty input
		/// returns an empty collection without querying. The result is ordered by Position and ID,
		/// not by the input order.
		/// </summary>
		public WebPageCollection GetPagesByIDs(int[] ids)
		{
			if (ids == null || ids.Length <= 0)
			{
				return new WebPageCollection();
			}

			var whereInStatement = string.Empty;
			foreach (int id in ids)
			{
				if (!string.IsNullOrEmpty(whereInStatement))
				{
					whereInStatement += ",";
				}
				whereInStatement += id.ToString(System.Globalization.CultureInfo.InvariantCulture);
			}

			var sql = $@"SELECT *
					FROM [Page]
					WHERE [ID] IN ({whereInStatement})
					ORDER BY [Position], [ID]";
			
			var table = WebProject.DataQuerier.ExecuteTable(sql, new DataCacheInformation("Page"));
			if (table == null)
			{
				return new WebPageCollection();
			}

			var result = new WebPageCollection();
			foreach (DataRow row in table.Rows)
			{
				var item = this.FactorNewPage();
				item.Load(row);
				result.Add(item);
			}
			return result;
		}

		#endregion

		#region P, M, GetVisualModelByXXX

		/// <summary>
		/// Unless the settings show hidden pages, this fragment excludes pages with HideInTree set;
		/// a NULL HideInTree counts as not hidden. It begins with " AND", so it must follow an
		/// existing condition.
		/// </summary>
		private string getAddSql()
		{
			if (!WebProject.SettingsGeneral.ShowTreeHiddenPages)
			{
				return " AND ([HideInTree] IS NULL OR [HideInTree]=$(false)) ";
			}
			return string.Empty;
		}

		/// <summary>
		/// ChildCount counts direct children and applies the same hidden-page filter. The page row
		/// itself is not filtered, so a hidden page can still be fetched by ID.
		/// </summary>
		public IWebPage GetVisualPageInfoByID(int pageID)
		{
			DataRow row = WebProject.DataQuerier.ExecuteRow(
				$@"SELECT 
					p.*, 
					(
						SELECT COUNT(*)
						FROM [Page] 
						WHERE [Page].[ParentPageID]={pageID}
						{getAddSql()}
					) 
					AS [ChildCount]
					FROM [CalculatedPageView] p
					WHERE p.[ID]={pageID}",
					new DataCacheInformation("Page", "PrecalculatedValue"));

			if (row == null)
			{
				return null;
			}

			VisualPageInfo pageInfo = new VisualPageInfo(WebProject);
			pageInfo.Load(row);
			return pageInfo;
		}

		/// <summary>
		/// The hidden-page filter applies both to the listed rows and to each row's ChildCount, so
		/// tree counts agree with what is shown.
		/// </summary>
		public IEnumerable<IWebPage> GetVisualPageInfosByParentID(int parentPageID)
		{
			DataTable table = WebProject.DataQuerier.ExecuteTable(
				$@"SELECT 
					p.*, 
					(
						SELECT COUNT(*)
						FROM [Page] 
						WHERE [Page].[ParentPageID]=p.[ID]
						{getAddSql()}
					) 
					AS [ChildCount]
					FROM [CalculatedPageView] p
					WHERE p.[ParentPageID]={parentPageID}
					{getAddSql()}
					ORDER BY p.[Position], p.[Name]",
				new DataCacheInformation("Page", "PrecalculatedValue"));

			var list = new List<IWebPage>();
			if (table != null)
			{
				foreach (DataRow row in table.Rows)
				{
					// convert to page info...
					VisualPageInfo pageInfo = new VisualPageInfo(WebProject);
					pageInfo.Load(row);
					list.Add(pageInfo);
				}
			}
			return list;
		}

		/// <summary>
		/// Root rows are those with ParentPageID 0 or NULL.
		/// </summary>
		public List<IWebPage> GetAllVisualPageInfoProjectFolders()
		{
			DataTable table = WebProject.DataQuerier.ExecuteTable(
				$@"SELECT 
						p.*, 
						(
							SELECT COUNT(*)
							FROM [Page] 
							WHERE [Page].[ParentPageID]=p.[ID]
							{getAddSql()}
						) 
						AS [ChildCount]
						FROM [CalculatedPageView] p
						WHERE p.[ParentPageID]=0 OR p.[ParentPageID] IS NULL
						{getAddSql()}
						ORDER BY p.[Position], p.[Name]",
				new DataCacheInformation("Page", "PrecalculatedValue"));
			
			var list = new List<IWebPage>();
			if (table != null)
			{
				foreach (DataRow row in table.Rows)
				{
					// convert to page info...
					VisualPageInfo pageInfo = new VisualPageInfo(WebProject);
					pageInfo.Load(row);
					list.Add(pageInfo);
				}
			}
			return list;
		}

		/// <summary>
		/// Any filter other than MenuInvisible or Inactive falls to the default, which returns
		/// every row of Type Page. The Visible and Active columns are checked directly, without the
		/// ActiveBegin/ActiveEnd window, and pages that load as empty are skipped.
		/// </summary>
		public WebPageCollection GetAllPages(PageRetrieveFilterMode filter)
		{
			string sql;

			switch (filter)
			{
				default:
					sql = $@"SELECT *
						FROM [CalculatedPageView]
						WHERE [Type]={(int)PageType.Page}
						ORDER BY [Position], [Name]
						";
					break;
				case PageRetrieveFilterMode.MenuInvisible:

					sql = $@"SELECT *
						FROM [CalculatedPageView]
						WHERE [Type]={(int)PageType.Page} AND
						[Visible]=$(false)
						ORDER BY [Position], [Name]
						";
					break;
				case PageRetrieveFilterMode.Inactive:

					sql = $@"SELECT *
						FROM [CalculatedPageView]
						WHERE [Type]={(int)PageType.Page} AND
						[Active]=$(false)
						ORDER BY [Position], [Name]
						";
					break;
			}

			var table = WebProject.DataQuerier.ExecuteTable(sql, new DataCacheInformation(new string[] { "Page", "PrecalculatedValue" }));
			WebPageCollection pages = new WebPageCollection();
			if (table != null)
			{
				foreach (DataRow row in table.Rows)
				{
					var page = this.FactorNewPage();
					page.Load(row);
					if (EmptyHelper.IsNullOrEmpty(page))
					{
						continue;
					}
					pages.Add(page);
				}
			}
			return pages;
		}

		/// <summary>
		/// The articles are already limited to active ones. The first article whose page passes the
		/// filter decides the result, and an unsupported filter value throws on the first article.
		/// With no articles the result is null.
		/// </summary>
		public WebPage GetPageWithArticleWithMetaInfo(PageRetrieveActiveMode filter, PageItemMetaInfo metaInfo)
		{
			var articles = WebProject.PageItemManager.GetArticlesWithMetaInfo(metaInfo, PageItemRetrieveActiveMode.OnlyActive);
			if (articles == null || articles.Count <= 0)
			{
				return null;
			}
			foreach (var pagedArticle in articles)
			{
				var page = pagedArticle.Page;
				switch (filter)
				{
					case PageRetrieveActiveMode.ActiveAndInactive:
						return page;
					case PageRetrieveActiveMode.OnlyActive:
						if (IsPageActive(page))
						{
							return page;
						}
						break;
					default:
						throw new ArgumentOutOfRangeException(nameof(filter));
				}
				
			}
			return null;
		}

		/// <summary>
		/// Non-positive IDs return null. AvoidCache bypasses both the cache read and the cache
		/// insert. Unlike GetProjectFolderByID, this method does not hold _cacheLock around the
		/// whole miss, only inside the cache's own methods. A null provider result is still added,
		/// and the cache's finders skip null entries.
		/// </summary>
		public WebPage GetPageByID(int id, DataCacheUsage cacheUsage = DataCacheUsage.UseCache)
		{
			if (id <= 0)
			{
				return null;
			}
			if (cacheUsage != DataCacheUsage.AvoidCache)
			{
				// PERF
				if (((IActivatableCache)this).IsCacheActive)
				{
					var page = _cacheForPages.FindByID(id);
					if (page != null)
					{
						return page;
					}
				}
			}

			var page1 = _queryProvider.GetPageByID(id);
			if (cacheUsage != DataCacheUsage.AvoidCache)
			{
				// PERF
				if (((IActivatableCache)this).IsCacheActive)
				{
					_cacheForPages.Add(page1);
				}
			}
			return page1;
		}

		/// <summary>
		/// Like GetPagesByIDs but without ORDER BY.
		/// </summary>
		public IEnumerable<WebPage> GetPagesWithIDs(int[] pageIDs)
		{
			var result = new WebPageCollection();
			if (pageIDs != null && pageIDs.Length > 0)
			{
				var ids = new System.Text.StringBuilder();
				foreach (int id in pageIDs)
				{
					if (ids.Length > 0)
						ids.Append(',');
					ids.Append(id);
				}
				var table = WebProject.DataQuerier.ExecuteTable($"SELECT * FROM [Page] WHERE [ID] IN ({ids})",
					new DataCacheInformation("Page"));
				if (table != null)
				{
					foreach (DataRow row in table.Rows)
					{
						var page = this.FactorNewPage();
						page.Load(row);
						result.Add(page);
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Wraps the provider's result in a new collection.
		/// </summary>
		public WebPageCollection GetPageChildPages(IWebPage page, PageRetrieveActiveMode activeMode, PageRetrieveVisibilityMode visibilityMode)
		{
			return new WebPageCollection(this._queryProvider.GetPageChildPages(page, activeMode, visibilityMode));
		}

		private int GetPageChildCount(IWebPage page, PageRetrieveActiveMode activeMode, PageRetrieveVisibilityMode visibilityMode)
		{
			return this._queryProvider.GetPageChildCount(page, activeMode, visibilityMode);
		}

		public bool HasPageChildren(IWebPage page, PageRetrieveActiveMode activeMode, PageRetrieveVisibilityMode visibilityMode)
		{
			return GetPageChildCount(page, activeMode, visibilityMode) > 0;
		}

		#endregion

		#region P, M, Store*

		/// <summary>
		/// Store jede Seite in die Datenbank und setzt gleichzeitig DirtyState im Preview-Modus auf Published
		/// (fr aktuell ausgebaute Seiten).
		/// </summary>
		/// <param name="pageIDs"></param>
		/// <param name="storeInformation">Store</param>
		/// <param name="buildState"></param>
		internal void StorePagesBuildState(int[] pageIDs, PageBuildState buildState, StoreInformation storeInformation)
		{
			if (pageIDs.Length <= 0)
				return;
			
			var ids = new System.Text.StringBuilder();
			foreach (int id in pageIDs)
			{
				if (ids.Length > 0)
				{
					ids.Append(",");
				}
				ids.Append(id);
			}

			if ((storeInformation.OutputFlavor & OutputFlavor.PreviewFlavor) != 0)
			{
				var parameters = new DbParameter[] 
				{
					WebProject.DataQuerier.CreateParameter("@BuildState1", (int)buildState)
				};

				WebProject.DataQuerier.ExecuteNonQuery(
					$@"UPDATE [Page]
							SET [{getPageBuiltColumnName(storeInformation.Clone(OutputFlavor.PreviewFlavor))[0]}]=@BuildState1
							WHERE [ID] IN ({ids})",
					WebProject.DataQuerier.CreateParameterCollection(parameters),
					new DataCacheInformation("Page"));
			}

			if ((storeInformation.OutputFlavor & OutputFlavor.OutputFlavor) != 0)
			{
				var parameters = new DbParameter[] 
				{
					WebProject.DataQuerier.CreateParameter("@BuildState1", (int)buildState)
				};

				WebProject.DataQuerier.ExecuteNonQuery(
					$@"UPDATE [Page]
							SET [{getPageBuiltColumnName(storeInformation.Clone(OutputFlavor.OutputFlavor))[0]}]=@BuildState1
							WHERE [ID] IN ({ids})",
					WebProject.DataQuerier.CreateParameterCollection(parameters),
					new DataCacheInformation("Page"));
			}

			if (storeInformation.OutputFlavor == 0)
			{
				throw new ArgumentException();
			}

			foreach (var id in pageIDs)
			{
				_cacheForPages.ClearByID(id);
			}
		}

		/// <summary>
		/// Maps flavors to the two columns used in "[0]=Changed OR [1]=Changed" checks. Preview
		/// alone gives [PreviewBuildState, PreviewBuildState] and output alone gives [BuildState,
		/// BuildState]. Both together give [PreviewBuildState, BuildState]. No flavor bit throws.
		/// </summary>
		private static string[] getPageBuiltColumnName(StoreInformation storeInformation)
		{
			var result = new string[2];

			var numberOfResults = 0;

			if ((storeInformation.OutputFlavor & OutputFlavor.PreviewFlavor) != 0)
			{
				result[0] = "PreviewBuildState";
				result[1] = "PreviewBuildState"; // BugFix: absolute URLs fr Links in content wurden im Preview auf Output kompiliert, wenn Output noch auf "changed" stand, Preview aber bereits auf "aktuell".
				numberOfResults++;
			}

			if ((storeInformation.OutputFlavor & OutputFlavor.OutputFlavor) != 0)
			{
				if( numberOfResults == 0)
				{
					result[0] = "BuildState";
					result[1] = "BuildState";
				}
				else
				{
					result[1] = "BuildState";
				}
				numberOfResults++;
			}

			if (numberOfResults <= 0)
			{
				throw new ArgumentOutOfRangeException(nameof(storeInformation), string.Format(Properties.Resources.WebPageManager_getPageBuiltColumnName_Unknown_output_flavor___0___, storeInformation.OutputFlavor));
			}
			
			return result;
		}

		/// <summary>
		/// Store jede Seite in die Datenbank und setzt gleichzeitig DirtyState im Preview-Modus auf Published
		/// (fr aktuell ausgebaute Seiten).
		/// </summary>
		/// <param name="page"></param>
		/// <param name="buildState"></param>
		public void StorePageBuildState(WebPage page, PageBuildState buildState, StoreInformation storeInformation)
		{
			if (storeInformation == null)
			{
				storeInformation = StoreInformation.All;
			}

			if ((storeInformation.OutputFlavor & OutputFlavor.PreviewFlavor) != 0)
			{
				page.PreviewBuildState = buildState;

				var parameters = new DbParameter[] 
				{
					WebProject.DataQuerier.CreateParameter("@BuildState1", (int)buildState),
					WebProject.DataQuerier.CreateParameter("@ID", page.ID)
				};

				WebProject.DataQuerier.ExecuteNonQuery(
					$@"UPDATE [Page]
						SET [{getPageBuiltColumnName(storeInformation.Clone(OutputFlavor.PreviewFlavor))[0]}]=@BuildState1
						WHERE [ID]=@ID",
					WebProject.DataQuerier.CreateParameterCollection(parameters),
					new DataCacheInformation("Page"));
			}

			if ((storeInformation.OutputFlavor & OutputFlavor.OutputFlavor) != 0)
			{
				page.OutputBuildState = buildState;

				var parameters = new DbParameter[] 
				{
					WebProject.DataQuerier.CreateParameter("@BuildState1", (int)buildState),
					WebProject.DataQuerier.CreateParameter("@ID", page.ID)
				};

				WebProject.DataQuerier.ExecuteNonQuery(
					$@"UPDATE [Page]
						SET [{getPageBuiltColumnName(storeInformation.Clone(OutputFlavor.OutputFlavor))[0]}]=@BuildState1
						WHERE [ID]=@ID",
					WebProject.DataQuerier.CreateParameterCollection(parameters),
					new DataCacheInformation("Page"));
			}

			if (storeInformation.OutputFlavor == 0)
			{
				throw new ArgumentException();
			}
		}

		/// <summary>
		/// Changes only the in-memory page and writes nothing to the database. It still throws when
		/// no flavor bit is set.
		/// </summary>
		public void SetPageBuildState(WebPage page, PageBuildState buildState, StoreInformation storeInformation)
		{
			if ((storeInformation.OutputFlavor & OutputFlavor.PreviewFlavor) != 0)
			{
				page.PreviewBuildState = buildState;
			}
			if ((storeInformation.OutputFlavor & OutputFlavor.OutputFlavor) != 0)
			{
				page.OutputBuildState = buildState;
			}
			if (storeInformation.OutputFlavor == 0)
			{
				throw new ArgumentException();
			}
		}

		/// <summary>
		/// The date is placed into the SQL as a literal formatted by DataQuerier, while the ID is
		/// passed as a parameter.
		/// </summary>
		public void StorePageModifyDate(WebPage page, DateTime modifyDate)
		{
			page.ModifyDate = modifyDate;

			var parameters = new DbParameter[]
			{
				WebProject.DataQuerier.CreateParameter("@ID", page.ID)
			};

			WebProject.DataQuerier.ExecuteNonQuery(
				$@"UPDATE [Page]
					SET [DateChanged]={WebProject.DataQuerier.FormatDateAndTime(modifyDate)}
					WHERE [ID]=@ID",
				WebProject.DataQuerier.CreateParameterCollection(parameters),
				new DataCacheInformation("Page"));
		}

		#endregion

		#region P, M, GetPageOutputPath, PageBase, Html-Ausgabegenerator

		/// <summary>
		/// Berechnet den absoluten Pfad zu der erzeugten Seite (Zielpfad, BasisPfad, Seitenunterordner)
		/// Die Endung auf der erzeugten Seite ist aber immer die des gerenderten Templates, nicht der ursprnglichen
		/// Seite im CMS.
		/// </summary>
		/// <param name="page"></param>
		/// <param name="templateProject"></param>
		/// <param name="storeInformation"></param>
		/// <returns></returns>
		public ZlpFileInfo GetAbsolutePageOutputFilePath(WebPage page, TemplateProject templateProject, StoreInformation storeInformation)
		{
			var basePath = new FlavorManager(page.WebProject).GetOutputBaseFolderPath(storeInformation);
			var pageOutputVirtualFilePath = GetVirtualRelativePageOutputFilePath(page, templateProject);
			// Convert path to Windows Path Style.
			pageOutputVirtualFilePath = pageOutputVirtualFilePath.Replace('/', '\\');
			var physcialFilePath = new ZlpFileInfo(ZlpPathHelper.Combine(basePath.FullName, pageOutputVirtualFilePath));
			return physcialFilePath;
		}

		/// <summary>
		/// An empty FolderName uses RootFolderName, and a FolderName starting with '/' is absolute.
		/// A relative FolderName is placed under RootFolderName unless that is "/". The template
		/// link's RawOutputBaseFolder, if set, is prefixed, and a missing link throws. A root of
		/// "/" becomes empty, so a page at root yields "/file.ext", and with includingFileName
		/// false the same page yields "".
		/// </summary>
		public string GetVirtualRelativePageOutputFilePath(WebPage page, TemplateProject templateProject, bool includingFileName = true)
		{
			string normalizedRootFolder;

			if (string.IsNullOrEmpty(page.FolderName))
			{
				normalizedRootFolder = page.RootFolderName;
			}
			else if (page.FolderName.IndexOf('/') == 0)
			{
				normalizedRootFolder = page.FolderName;
			}
			else
			{
				normalizedRootFolder = "/" + page.FolderName;

				if (page.RootFolderName != "/")
				{
					normalizedRootFolder = ZlpPathHelper.CombineVirtual(page.RootFolderName, normalizedRootFolder);
				}
			}

			if (templateProject != null)
			{
				var templateLink = page.WebProject.SettingsTemplateLink.LookupTemplateLink(templateProject);
				if (templateLink == null)
				{
					throw new NullReferenceException(Properties.Resources.SR_NoTemplateLinkFound);
				}
				
				if (!string.IsNullOrEmpty(templateLink.RawOutputBaseFolder))
				{
					normalizedRootFolder = ZlpPathHelper.CombineVirtual("/", templateLink.RawOutputBaseFolder, normalizedRootFolder);
				}
			}

			if (string.IsNullOrEmpty(normalizedRootFolder))
			{
				normalizedRootFolder = "/";
			}

			string outputPageFileName;
			if (includingFileName)
			{
				outputPageFileName = GetUndecoratedPageOutputFileName(page, templateProject);
			}
			else
			{
				outputPageFileName = string.Empty;
			}
			if (normalizedRootFolder == "/")
			{
				normalizedRootFolder = string.Empty;
			}
			normalizedRootFolder = normalizedRootFolder.TrimEnd('/');
			var resultRelativePath = $"{normalizedRootFolder}/{outputPageFileName}".TrimEnd('/');
			return resultRelativePath;
		}

		/// <summary>
		/// Cuts the base folder path plus one separator off the absolute path, so the absolute path
		/// must lie under that base folder.
		/// </summary>
		public ZlpFileOrDirectoryInfo GetRelativePageOutputFilePath(WebPage page, TemplateProject templateProject, StoreInformation storeInformation)
		{
			var absolutePageOutputFilePath = GetAbsolutePageOutputFilePath(page, templateProject, storeInformation);
			var basePath = new FlavorManager(WebProject).GetOutputBaseFolderPath(storeInformation);
			var result = new ZlpFileOrDirectoryInfo(absolutePageOutputFilePath.FullName.Substring(basePath.FullName.Length + 1));
			return result;
		}

		/// <summary>
		/// A missing file name becomes the ID padded to eight digits; for example, ID 42 gives
		/// "00000042". The extension is the page's FileType if set, otherwise its page template's
		/// extension. When the page has no template, ancestors are searched for the nearest one
		/// that has one. If none has a template, the page's own template is checked again and an
		/// empty extension throws. Name and extension are concatenated with no separator added.
		/// </summary>
		public string GetUndecoratedPageOutputFileName(WebPage page, TemplateProject templateProject)
		{
			string fileExt;
			var fileName = string.IsNullOrEmpty(page.FileName) ? page.ID.ToString("00000000") : page.FileName;

			if (string.IsNullOrEmpty(page.FileType))
			{
				var pageTemplate = TemplateHelper.GetPageTemplateFilePath(page, templateProject);
				if (string.IsNullOrEmpty(pageTemplate.FullName))
				{
					fileExt = string.Empty;
					var parentPage = page.ParentPage;
					while (parentPage != null)
					{
						pageTemplate = TemplateHelper.GetPageTemplateFilePath(parentPage, templateProject);
						if (string.IsNullOrEmpty(pageTemplate.FullName))
						{
							parentPage = parentPage.ParentPage;
						}
						else
						{
							fileExt = pageTemplate.Extension;
							break;
						}
					}
					if (string.IsNullOrEmpty(fileExt))
					{
						pageTemplate = TemplateHelper.GetPageTemplateFilePath(page, templateProject);
						fileExt = pageTemplate.Extension;
						if (string.IsNullOrEmpty(fileExt))
						{
							throw new Exception(Properties.Resources.WebPageManager_GetUndecoratedPageOutputFileName_Empty_page_file_extension_);
						}
					}
				}
				else
				{
					if (string.IsNullOrEmpty(pageTemplate.FullName))
					{
						fileExt = string.Empty;
					}
					else
					{
						fileExt = pageTemplate.Extension;
					}
				}
			}
			else
			{
				fileExt = page.FileType;
			}
			var result = fileName + fileExt;
			return result;
		}

		#endregion

		#region P, M, GetProjectFolderByID

		/// <summary>
		/// The whole lookup runs under _cacheLock. A cached entry with this ID that is not a
		/// WebProjectFolder counts as a miss, and the provider result is then added alongside it.
		/// AvoidCache skips both the cache read and the cache insert.
		/// </summary>
		public WebProjectFolder GetProjectFolderByID(int id, DataCacheUsage cacheUsage = DataCacheUsage.UseCache)
		{
			if (id <= 0)
			{
				return null;
			}

			lock (_cacheLock)
			{
				if (cacheUsage != DataCacheUsage.AvoidCache)
				{
					// PERF
					if (((IActivatableCache)this).IsCacheActive)
					{
						var pf = _cacheForPages.FindByID(id) as WebProjectFolder;
						if (pf != null)
						{
							return pf;
						}
					}
				}

				var pf1 = _queryProvider.GetProjectFolderByID(id);
				if (cacheUsage != DataCacheUsage.AvoidCache)
				{
					// PERF
					if (((IActivatableCache)this).IsCacheActive)
					{
						_cacheForPages.Add(pf1);
					}
				}

				return pf1;
			}
		}

		#endregion

		#region P, OBSOLET: Art

		/// <summary>
		/// Trailing whitespace is removed first, then the word is cut off repeatedly while the text
		/// ends with it, case-sensitively. For example, "x AND AND" with "AND" gives "x". A word
		/// ending in a space never matches after trimming.
		/// </summary>
		public static string TrimEndWord(string text, string word)
		{
			if (string.IsNullOrEmpty(text))
			{
				return text;
			}
			text = text.TrimEnd();
			while (!string.IsNullOrEmpty(word) && (word.Length > 0) && text.Length >= word.Length)
			{
				if (text.Substring(text.Length - word.Length) != word)
				{
					break;
				}
				text = text.Substring(0, text.Length - word.Length);
				text = text.TrimEnd();
			}
			return text.TrimEnd();
		}

		#endregion

		#region private bool hasOtherPagesWithSamePath

		/// <summary>
		/// A root folder of "/" or empty matches rows whose RootFolder is NULL or '/'; any other
		/// root must match exactly. An empty FolderName matches only NULL, not an empty string, and
		/// a null file name is compared as empty. The row with ignoreID is excluded.
		/// </summary>
		private bool hasOtherPagesWithSamePath(int ignoreID, string pageRootFolderName, string pageFolderName, string pageFileName)
		{
			var parameters = new List<DbParameter>
			{
				WebProject.DataQuerier.CreateParameter("@ID", ignoreID)
			};

			string query1;
			string query2;
			if (string.IsNullOrEmpty(pageRootFolderName) || pageRootFolderName == "/")
			{
				query1 = "IS NULL";
				query2 = "='/'";
			}
			else
			{
				query1 = "=@RootFolder1";
				query2 = "=@RootFolder2";
				parameters.Add(WebProject.DataQuerier.CreateParameter("@RootFolder1", pageRootFolderName));
				parameters.Add(WebProject.DataQuerier.CreateParameter("@RootFolder2", pageRootFolderName));
			}
			string query3;
			if (string.IsNullOrEmpty(pageFolderName))
			{
				query3 = "IS NULL";
			}
			else
			{
				query3 = "=@Folder";
				parameters.Add(WebProject.DataQuerier.CreateParameter("@Folder", pageFolderName));
			}
			parameters.Add(WebProject.DataQuerier.CreateParameter("@FileName", pageFileName ?? string.Empty));

			string sql = $@"SELECT COUNT(*) 
					FROM [Page] 
					WHERE [ID]<>@ID AND 
					([RootFolder] {query1} OR [RootFolder] {query2}) AND 
					[Folder] {query3} AND 
					[FileName]=@FileName";

			int count = System.Convert.ToInt32(WebProject.DataQuerier.ExecuteValue(
				sql,
				WebProject.DataQuerier.CreateParameterCollection(parameters.ToArray()),
				new DataCacheInformation("Page")));
			return count > 0;
		}

		#endregion

		#region private IEnumerable<int> doGetChildPageIDsDeep

		/// <summary>
		/// Issues one query per tree node and returns IDs in depth-first preorder, each page before
		/// its descendants. Recursion continues below pages that fail the filters, so a dirty
		/// grandchild under a clean child is still found. DirtyCount is the number of the page's
		/// AlwaysBuild items. Both build-state columns are selected, so whichever names
		/// getPageBuiltColumnName returns can be read.
		/// </summary>
		private IEnumerable<int> doGetChildPageIDsDeep(
			int parentPageID,
			PageRetrieveActiveMode activeMode,
			PageRetrieveDirtyMode dirtyMode,
			StoreInformation storeInformation)
		{
			string sql = $@"SELECT [ID], [Active], [BuildState], [PreviewBuildState], [AlwaysBuild],
					(
						SELECT COUNT(*) 
						FROM [PageItem]
						WHERE [PageItem].[PageID]=[Page].[ID]
						AND [PageItem].[AlwaysBuild]=$(true)
					) AS DirtyCount
					FROM [Page] 
					WHERE [ParentPageID]={parentPageID}";
			DataTable result = WebProject.DataQuerier.ExecuteTable(sql, new DataCacheInformation("Page", "PageItem"));
			if (result == null)
			{
				return new IntCollection();
			}

			var pageIDs = new IntCollection();
			foreach (DataRow row in result.Rows)
			{
				int id = DBHelper.ReadFieldInteger(row["ID"]);
				int itemCount = DBHelper.ReadFieldInteger(row["DirtyCount"]);
				bool alwaysBuild = DBHelper.ReadFieldBoolean(row["AlwaysBuild"]);
				bool pageIsActive = DBHelper.ReadFieldBoolean(row["Active"]);
				var buildState = (PageBuildState)DBHelper.ReadFieldInteger(row[getPageBuiltColumnName(storeInformation)[0]]);
				var previewBuildState = (PageBuildState)DBHelper.ReadFieldInteger(row[getPageBuiltColumnName(storeInformation)[1]]);
				if (activeMode == PageRetrieveActiveMode.OnlyActive)
				{
					if (dirtyMode == PageRetrieveDirtyMode.OnlyDirty)
					{
						if (pageIsActive && (buildState == PageBuildState.Changed || previewBuildState == PageBuildState.Changed || alwaysBuild || itemCount > 0))
						{
							pageIDs.Add(id);
						}
					}
					else
					{
						if (pageIsActive)
						{
							pageIDs.Add(id);
						}
					}
				}
				else
				{
					if (dirtyMode == PageRetrieveDirtyMode.OnlyDirty)
					{
						if (buildState == PageBuildState.Changed || previewBuildState == PageBuildState.Changed || alwaysBuild || itemCount > 0)
						{
							pageIDs.Add(id);
						}
					}
					else
					{
						pageIDs.Add(id);
					}
				}

				pageIDs.AddRange(doGetChildPageIDsDeep(id, activeMode, dirtyMode, storeInformation));
			}
			return pageIDs;
		}

		#endregion

		/// <summary>
		/// Uses only the Active column, not the ActiveBegin/ActiveEnd window. Root rows with a NULL
		/// or 0 parent are excluded.
		/// </summary>
		public IntCollection GetAllInactivePageIDs()
		{
			string sql = $@"SELECT [ID]
					FROM [Page] 
					WHERE [Active]=$(false) 
					AND [ParentPageID] IS NOT NULL
					AND [ParentPageID] <> 0
					";

			var parameters = WebProject.DataQuerier.CreateParameterCollection();
			var table = WebProject.DataQuerier.ExecuteTable(sql, parameters, new DataCacheInformation("Page"));
			var result = new IntCollection();
			if (table != null)
			{
				foreach (DataRow row in table.Rows)
				{
					int tmp;
					DBHelper.ReadField(out tmp, row[0]);

					result.Add(tmp);
				}
			}
			return result;
		}

		#region IActivatableCache-Implementierung

		/// <summary>
		/// The setter does nothing when the value is unchanged. Enabling installs the DataTable
		/// provider with a fresh, empty cache; disabling installs the OleDB provider and drops the
		/// cache.
		/// </summary>
		bool IActivatableCache.IsCacheActive
		{
			get
			{
				return _cacheForPages != null;
			}

			set
			{
				if (((IActivatableCache)this).IsCacheActive == value)
				{
					return;
				}

				lock (_cacheLock)
				{
					if (value)
					{
						_queryProvider = new WebPageDataTableQueryProvider(WebProject);
						_cacheForPages = new WebPageManagerCache(this);
					}
					else
					{
						_queryProvider = new WebPageOleDBQueryProvider(WebProject);
						_cacheForPages = null;
					}
				}
			}
		}

		/// <summary>
		/// The list is cleared under _cacheLock. The provider is reset afterwards, outside the
		/// lock.
		/// </summary>
		void IActivatableCache.ClearCache()
		{
			lock (_cacheLock)
			{
				if (((IActivatableCache)this).IsCacheActive)
				{
					_cacheForPages.Clear();
				}
			}

			this._queryProvider.Reset();
		}

		#endregion

		/// <summary>
		/// Only invalidations that name the Page table clear the cache; changes reported for other
		/// tables alone leave it intact.
		/// </summary>
		void IDataCacheManagerNotification.OnInvalidatedData(object sender, InvalidatedDataEventArgs args)
		{
			if (args.RelatedObjectNames != null)
			if (args.RelatedObjectNames.Contains("Page"))
			{
				((IActivatableCache)this).ClearCache();
			}
		}

		/// <summary>
		/// Scavenge notifications clear the cache at most once per ScavengeDelta. The first one
		/// always clears, because _lastScavengeTime starts at MinValue.
		/// </summary>
		void IDataCacheManagerNotification.OnScavenged(object sender, EventArgs args)
		{
			if (this._lastScavengeTime + ScavengeDelta < DateTime.Now)
			{
				((IActivatableCache)this).ClearCache();
				this._lastScavengeTime = DateTime.Now;
			}
		}

		#region WebPageManagerCache

		/// <summary>
		/// A plain list searched linearly. Add does not check for duplicates, so the same ID can be
		/// present more than once, and the finders return the first match. Each method locks the
		/// manager's _cacheLock except Clear, which relies on ClearCache holding it.
		/// </summary>
		private class WebPageManagerCache
		{
			private readonly WebPageManager _manager;
			private readonly List<WebPage> _cachedItems = new List<WebPage>();

			public WebPageManagerCache(WebPageManager manager)
			{
				this._manager = manager;
			}

			public void Add(WebPage item)
			{
				lock (_manager._cacheLock)
				{
					this._cachedItems.Add(item);
				}
			}

			public void Clear()
			{
				this._cachedItems.Clear();
			}

			public WebPage FindByID(int id)
			{
				lock (_manager._cacheLock)
				{
					return this._cachedItems.Find(item => item != null && item.ID == id);
				}
			}

			public void ClearByID(int id)
			{
				lock (_manager._cacheLock)
				{
					this._cachedItems.RemoveAll(item => item != null && item.ID == id);
				}
			}

			public WebPage FindByObjectID(string objectID)
			{
				lock (_manager._cacheLock)
				{
					return this._cachedItems.Find(item => item != null && item.ObjectID == objectID);
				}
			}

			public WebPage FindByObjectIDLazy(string objectIDLazy)
			{
				lock (_manager._cacheLock)
				{
					// Mirrors the SQL in GetPageByObjectIDLazy: ObjectID equals the ID or ends
					// with "$" plus the ID.
					return this._cachedItems.Find(item => item != null &&
																		(
																			item.ObjectID.EndsWith('$' + objectIDLazy)
																			|| item.ObjectID == objectIDLazy
																		)
								);
				}
			}
		}

		#endregion

		#region US5130: Backend, GUI, Page Permissions, sub page permissions

		/// <summary>
		/// Does nothing when user management is disabled. Permissions are read from the parent page
		/// or project folder, and the child receives EditPage, EditPageItems and AddSubPages for
		/// each qualifying group.
		/// </summary>
		public void PushSubPagePermissionDown(WebPage page, WebUser user, bool entail, StoreInformation storeInformation)
		{
			if (WebProject.SettingsGeneral.UserManagementDisabled)
			{
				return;
			}

			var childPageToModify = page;
			var parentPageToRead = page.ParentPageOrProjectFolder;

			doPushSubPagePermissionDown(parentPageToRead, childPageToModify, user, entail, UserPagePermission.AddSubPages, UserPagePermission.EditPage | UserPagePermission.EditPageItems | UserPagePermission.AddSubPages, storeInformation);
		}

		/// <summary>
		/// Relevant groups are those whose permission on the parent includes every bit of
		/// permissionToCheckFor and that the user belongs to. For each group, the first child
		/// permission containing all bits of permissionToAdd decides the outcome. With the same
		/// Entail nothing is done. If the entry belongs to another page, a new entry is created. If
		/// it belongs to the child, its Entail is updated and stored. Without such an entry, a new
		/// one is created.
		/// </summary>
		private static void doPushSubPagePermissionDown(WebPage parentPageToRead, WebPage childPageToModify, WebUser user, bool entail, UserPagePermission permissionToCheckFor, UserPagePermission permissionToAdd, StoreInformation storeInformation)
		{
			var parentPageCumulatedEffectivePermissions = parentPageToRead.CumulatedEffectivePermissions;
			if (parentPageCumulatedEffectivePermissions != null)
			{
				var foundRelevantGroups = new List<MyTuple<WebUserGroup,bool>>();
				foreach (var permission in parentPageCumulatedEffectivePermissions)
				{
					var userGroup = permission.UserGroup;
					if ((permission.Permissions & permissionToCheckFor) == permissionToCheckFor && user.IsMemberOfGroup(userGroup))
					{
						foundRelevantGroups.Add(new MyTuple<WebUserGroup, bool>(userGroup, permission.Entail));
					}
				}

				foreach (var x in foundRelevantGroups)
				{
					var cp = x.Item1.GetCumulatedEffectivePermissionsForPage(childPageToModify);

					var mustCreateNew = true;
					if (cp != null)
					{
						foreach (var xx in cp)
						{
							if ((xx.Permissions & permissionToAdd) == permissionToAdd)
							{
								if (xx.Entail == entail)
								{
									// Seite hat bereits denselben Eintrag in Form eines Blattes.
									mustCreateNew = false;
									break;
								}
								else if (xx.PageID != childPageToModify.ID)
								{
									break;
								}
								xx.Entail = entail;
								xx.Store(storeInformation);
								mustCreateNew = false;
								break;
							}
						}
					}

					if (mustCreateNew)
					{
						// Erzeuge NEUEN PagePerm-Eintrag
						var pagePermission = new WebPagePermission(childPageToModify);
						{
							pagePermission.Entail = entail;
							pagePermission.Permissions |= permissionToAdd;
							pagePermission.UserGroup = x.Item1;
						}
						pagePermission.Store(storeInformation);
					}
				}
			}	
		}

		#endregion

		#region US6120: Produce must render items in a non-existence page only with active GetPageItems()

		/// <summary>
		/// An empty page yields an empty collection, and an empty area name throws. In OnlyActive
		/// mode the SQL filters the Active column, and IsItemActive is then applied in memory as
		/// well, so items outside their active time window are also dropped.
		/// </summary>
		public WebPageItemCollection GetPageItems(WebPage page, string areaName, PageItemRetrieveActiveMode activeMode)
		{
			var result = new WebPageItemCollection();
			if (!page.IsEmpty)
			{
				if (string.IsNullOrEmpty(areaName))
				{
					throw new Exception($"Area to retrieve for page '{this}' is NULL or empty.");
				}

				DataTable table;
				var queryPart = string.Empty;
				if (activeMode == PageItemRetrieveActiveMode.OnlyActive)
				{
					var parameters = new DbParameter[]
					{
						WebProject.DataQuerier.CreateParameter("@ID", page.ID),
						WebProject.DataQuerier.CreateParameter("@AreaName", areaName)
					};
					table = WebProject.DataQuerier.ExecuteTable(
						$@"SELECT * 
							FROM [PageItem] 
							WHERE [PageID]=@ID
							AND [Area]=@AreaName 
							AND [Active]=$(true) 
							{queryPart}
							ORDER BY [Position], [ID]",
						WebProject.DataQuerier.CreateParameterCollection(parameters), new DataCacheInformation("PageItem"));
				}
				else
				{
					var parameters = new DbParameter[]
					{
						WebProject.DataQuerier.CreateParameter("@ID", page.ID),
						WebProject.DataQuerier.CreateParameter("@AreaName", areaName)
					};
					table = WebProject.DataQuerier.ExecuteTable(
						$@"SELECT * 
							FROM [PageItem] 
							WHERE [PageID]=@ID
							AND [Area]=@AreaName 
							{queryPart}
							ORDER BY [Position], [ID]",
						WebProject.DataQuerier.CreateParameterCollection(parameters), new DataCacheInformation("PageItem")
						);
				}
				if (table != null)
				{
					result.AddRange(
						table.Rows.Cast<DataRow>().Select(row => WebProject.PageItemManager.CreateAndLoad(page, row))
							.Where(item => activeMode == PageItemRetrieveActiveMode.ActiveAndInactive || WebPageItemManager.IsItemActive(item))
						);
				}
			}
			return result;
		}

		/// <summary>
		/// A non-positive page ID gives 0 without querying. The count uses only the Active column,
		/// so it can exceed what GetPageItems returns for items outside their time window.
		/// </summary>
		public int CountPageItems(int pageID, string areaName, PageItemRetrieveActiveMode activeMode)
		{
			if (pageID > 0)
			{
				if (string.IsNullOrEmpty(areaName))
				{
					throw new Exception($"Area to retrieve for page '{this}' is NULL or empty.");
				}
				if (activeMode == PageItemRetrieveActiveMode.OnlyActive)
				{
					var parameters = new DbParameter[]
					{
						WebProject.DataQuerier.CreateParameter("@ID", pageID),
						WebProject.DataQuerier.CreateParameter("@AreaName", areaName)
					};
					return ConvertHelper.ToInt32(
						WebProject.DataQuerier.ExecuteValue(
							@"SELECT COUNT(*) 
							FROM [PageItem] 
							WHERE [PageID]=@ID
							AND [Area]=@AreaName 
							AND [Active]=$(true)",
							WebProject.DataQuerier.CreateParameterCollection(parameters), new DataCacheInformation("PageItem")));
				}
				else
				{
					var parameters = new DbParameter[]
					{
						WebProject.DataQuerier.CreateParameter("@ID", pageID),
						WebProject.DataQuerier.CreateParameter("@AreaName", areaName)
					};
					return ConvertHelper.ToInt32(
						WebProject.DataQuerier.ExecuteValue(
							@"SELECT COUNT(*) 
							FROM [PageItem] 
							WHERE [PageID]=@ID
							AND [Area]=@AreaName",
							WebProject.DataQuerier.CreateParameterCollection(parameters), new DataCacheInformation("PageItem")));
				}
			}
			return 0;
		}

		/// <summary>
		/// All areas of the page, with the same two-stage active filtering as the area-specific
		/// overload.
		/// </summary>
		public WebPageItemCollection GetPageItems(WebPage page, PageRetrieveActiveMode activeMode)
		{
			var result = new WebPageItemCollection();
			if (!page.IsEmpty)
			{
				DataTable table;
				var queryPart = string.Empty;
				if (activeMode == PageRetrieveActiveMode.OnlyActive)
				{
					var parameters = new DbParameter[]
					{
						WebProject.DataQuerier.CreateParameter("@ID", page.ID)
					};
					table = WebProject.DataQuerier.ExecuteTable(
						$@"SELECT * 
							FROM [PageItem] 
							WHERE [PageID]=@ID
							AND [Active]=$(true) 
							{queryPart}
							ORDER BY [Position], [ID]",
						WebProject.DataQuerier.CreateParameterCollection(parameters), new DataCacheInformation("PageItem"));
				}
				else
				{
					var parameters = new DbParameter[]
					{
						WebProject.DataQuerier.CreateParameter("@ID", page.ID)
					};
					table = WebProject.DataQuerier.ExecuteTable(
						$@"SELECT * 
							FROM [PageItem] 
							WHERE [PageID]=@ID
							{queryPart}
							ORDER BY [Position], [ID]",
						WebProject.DataQuerier.CreateParameterCollection(parameters), new DataCacheInformation("PageItem")
						);
				}

				if (table == null)
				{
					return result;
				}

				result.AddRange(
					table.Rows.Cast<DataRow>().Select(row => WebProject.PageItemManager.CreateAndLoad(page, row))
						.Where(item => activeMode == PageRetrieveActiveMode.ActiveAndInactive || WebPageItemManager.IsItemActive(item))
					);
			}
			return result;
		}

		/// <summary>
		/// Filters on the Active column only, in Position/ID order.
		/// </summary>
		public IEnumerable<int> GetActivePageItemIDs(int pageID)
		{
			var intCollection = new IntCollection();
			var table = WebProject.DataQuerier.ExecuteTable(
				$@"SELECT [ID]
					FROM [PageItem]
					WHERE [PageID]={pageID}
					AND [Active]=$(true) 
					ORDER BY [Position], [ID]",
				new DataCacheInformation("PageItem"));
			if (table != null)
			{
				foreach (DataRow row in table.Rows)
				{
					int pageItemiD;
					DBHelper.ReadField(out pageItemiD, row[0]);
					intCollection.Add(pageItemiD);
				}
			}
			return intCollection;
		}

		#endregion

		#region Sitemap.xml: GetAllPagesWithSitemapFlag

		/// <summary>
		/// Any filter other than OnlyActive applies no active condition. A limiting page restricts
		/// results to itself and to pages whose ParentPageIDs contain its own ParentPageIDs
		/// followed by its ID, each ending in "-". For example, if page 7 has ParentPageIDs "1-3",
		/// the pattern is "1-3-7-". Pages that load as empty are skipped, and null rather than an
		/// empty collection is returned when nothing remains.
		/// </summary>
		public IEnumerable<WebPage> GetAllPagesWithSitemapFlag(WebPage limitToPageAndChildPages, PageRetrieveActiveMode filter, bool sitemapFlag)
		{
			var addText = sitemapFlag ? "$(true)" : "$(false)";

			string sql;
			switch (filter)
			{
				default:
					sql = $@"SELECT *
 							FROM [Page]
							WHERE ([Page].[Type]={(int)PageType.Page})
							AND [Page].[SitemapFlag]={addText}";
					break;
				case PageRetrieveActiveMode.OnlyActive:
					sql = $@"SELECT * 
 							FROM [Page]
							WHERE ([Page].[Type]={(int)PageType.Page}) AND [Page].[Active]=$(true)
							AND [Page].[SitemapFlag]={addText}";
					break;
			}

			DataCacheInformation cacheInfo;
			if (EmptyHelper.IsNullOrEmpty(limitToPageAndChildPages))
			{
				cacheInfo = new DataCacheInformation("Page");
			}
			else
			{
				var parentPageIDs = string.Format("{0}-{1}-",
					ConvertHelper.ToString(WebProject.DataQuerier.ExecuteValue(
						$@"SELECT [ParentPageIDs] 
						FROM [Page] 
						WHERE [ID]={limitToPageAndChildPages.ID}",
						new DataCacheInformation("Page"))),
					limitToPageAndChildPages.ID);
				sql +=
					$@" AND 
					(
						[Page].[ID] = {limitToPageAndChildPages.ID} OR
						[Page].[ID] IN
						(
							SELECT [Page].[ID]
							FROM [Page]
							WHERE [Page].[ParentPageIDs] LIKE '%{parentPageIDs}%'
						)
					)";
				cacheInfo = new DataCacheInformation("Page");
			}

			DataTable table = WebProject.DataQuerier.ExecuteTable(sql, cacheInfo);
			if (table == null)
			{
				return new WebPageCollection();
			}

			var result = new WebPageCollection();
			foreach (DataRow row in table.Rows)
			{
				var page = new WebPage(this);
				page.Load(row);
				if (EmptyHelper.IsNullOrEmpty(page))
				{
					continue;
				}
				result.Add(page);
			}
			if (result.Count > 0)
			{
				return result;
			}
			return null;
		}

		#endregion

		/// <summary>
		/// Deletes only rows of Type Page directly under the first project folder, whatever their
		/// active or visible state. Other project folders and their pages are not touched here.
		/// </summary>
		public void DeleteAllPages()
		{
			var roots = GetGlobalPages(GetFirstProjectFolder(PageRetrieveActiveMode.ActiveAndInactive, PageRetrieveVisibilityMode.VisibleAndInvisible), PageRetrieveActiveMode.ActiveAndInactive, PageRetrieveVisibilityMode.VisibleAndInvisible);
			foreach (var item in roots)
			{
				if (item.Type != PageType.Page)
				{
					continue;
				}
				item.Delete();
			}
		}
	}
}
