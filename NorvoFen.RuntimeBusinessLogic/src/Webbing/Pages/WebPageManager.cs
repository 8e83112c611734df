using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
using Ralvenor.VoyagerLibrary.Common;
using ZetaAsync;
using NorvoFen.CommonInterfaces;
using NorvoFen.Data;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Base;
using NorvoFen.Data.Abstract;
using Ralvenor.VoyagerLibrary.Data.Caching;
using NorvoFen.Data.SqlCe;
using NorvoFen.RuntimeBase.Caching;
using NorvoFen.RuntimeBase.Collections;
using NorvoFen.RuntimeBase.Model;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.Common;
using NorvoFen.RuntimeBusinessLogic.Layouts.Core;
using NorvoFen.RuntimeBusinessLogic.Layouts.Templates.Files;
using NorvoFen.RuntimeBusinessLogic.Layouts.Tools;
using NorvoFen.RuntimeBusinessLogic.Properties;
using NorvoFen.RuntimeBusinessLogic.Rendering.Engine;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Rendering.Supplemental;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Files;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.Misc;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Webbing.UrlRewriting;
using NorvoFen.RuntimeBusinessLogic.Webbing.UserManagement;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Pages
{
	/// <summary>
	/// Contains the logic for a Web page.
	/// </summary>
	public class WebPageManager : WebManagerBase
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="WebPageManager"/> class.
		/// </summary>
		/// <param name="webProject">The web project.</param>
		public WebPageManager(WebProject webProject)
			: base(webProject)
		{
		}

		/// <summary>
		/// Returns a new page object for this project.
		/// </summary>
		public WebPage FactorNewPage()
		{
			WebPage ret = new WebPage(this);
			return ret;
		}

		/// <summary>
		/// Returns a new page object for this project.
		/// </summary>
		/// <remarks>
		/// Used if the new page is a child to another page in the page tree.
		/// In this case the ParentPage object of the new page object is initialized already.
		/// </remarks>
		public static WebPage FactorNewPage(WebPage parentPage)
		{
			WebPage ret = new WebPage(parentPage);
			return ret;
		}

		/// <summary>
		/// Returns a new page object for this project which is a child to a certain project folder.
		/// </summary>
		/// <param name="parentProjectFolder">The parent project folder.</param>
		public static WebPage FactorNewPage(WebProjectFolder parentProjectFolder)
		{
			WebPage ret = new WebPage(parentProjectFolder);
			return ret;
		}

		/// <summary>
		/// Returns a new project folder object for this project.
		/// </summary>
		public WebProjectFolder FactorNewProjectFolder()
		{
			WebProjectFolder ret = new WebProjectFolder(this);
			return ret;
		}

		/// <summary>
		/// Returns a list of valid article style names for a page area.
		/// </summary>
		/// <param name="page">The page.</param>
		/// <param name="areaName">Name of the area.</param>
		/// <param name="onlyUserSelectable">if set to <c>true</c> only use styles marked as user selectable.</param>
		public IEnumerable<string> GetValidArticleStyleNames(WebPage page, string areaName, bool onlyUserSelectable)
		{
			PageTemplateInfo pageTemplateInfo = PageTemplateFileManager.GetPageTemplateInfo(page);
			PageTemplateAreaInfo areaInfo = pageTemplateInfo?.AreaInfos?.FirstOrDefault(i => i.Name == areaName);
			List<string> retList = areaInfo == null ? new List<string>() : areaInfo.ValidArticleStyles.ToList();
			if (onlyUserSelectable)
			{
				List<string> tempList = new List<string>(retList);
				retList.Clear();
				retList.AddRange(from it in tempList where WebProject.StyleManager.IsArticleStyleUserSelectable(it) select it);
			}
			// A copy is returned so callers cannot change the list. A missing template or area
			// gives an empty array.
			return retList.ToArray();
		}

		/// <summary>
		/// Checks whether page exists.
		/// </summary>
		/// <param name="page">The page.</param>
		/// <param name="throw">Whether or not to throw.</param>
		public static bool CheckPageExists(WebPage page, bool @throw = true)
		{
			// EmptyHelper counts both null and a page without content as missing.
			if (EmptyHelper.IsNullOrEmpty(page))
			{
				if (!@throw)
					return false;
				throw new ApplicationException(Resources.Str_WebPageManager_TheCommandRefreshViewInTheExtrasMenu);
			}
			return true;
		}

		/// <summary>
		/// Retrieves the WebPage which corresponds to the specified requested url.
		/// </summary>
		/// <param name="url">The url.</param>
		public WebPage GetPageByUrl(string url)
		{
			string compareUrl = url.ToLowerInvariant();
			bool hasIllegalPathChars = containsIllegalPathChars(compareUrl);
			if (hasIllegalPathChars) return null;
			string fileNameOnly = compareUrl.GetNameWithoutExtension()?.ToLowerInvariant();
			string fileTypeOnly = compareUrl.GetExtension()?.ToLowerInvariant();

			// A LIKE with wildcards on both sides only narrows the candidates. The exact path test
			// happens in the loop below. Rows with an empty or null file name or type are kept
			// because their output name is derived from the ID or the template.
			string wildCardDecoratedFileNameOnly = "%" + fileNameOnly + "%";
			string wildCardDecoratedFileTypeOnly = "%" + fileTypeOnly + "%";

			DataTable table = WebProject.DataQuerier.ExecuteTable(
				@"SELECT * FROM [Page]
                WHERE
                ([FileName] LIKE @WC1 OR [FileName]='' OR [FileName] IS NULL) AND
                ([FileType] LIKE @WC2 OR [FileType]='' OR [FileType] IS NULL)",
				WebProject.DataQuerier.CreateParameterCollection(
					WebProject.DataQuerier.CreateParameter("@WC1", wildCardDecoratedFileNameOnly),
					WebProject.DataQuerier.CreateParameter("@WC2", wildCardDecoratedFileTypeOnly)
				),
				new DataCacheInformation("Page"));
			if (table == null) return null;
			Layout layout= WebProject.GetLayout(false);
			foreach (DataRow row in table.Rows)
			{
				WebPage retval = FactorNewPage();
				retval.Load(row);
				string virtualRelativePageOutputFilePath;
				virtualRelativePageOutputFilePath = GetVirtualRelativePageOutputFilePath(retval, layout);
				virtualRelativePageOutputFilePath = virtualRelativePageOutputFilePath?.ToLowerInvariant();
				virtualRelativePageOutputFilePath = virtualRelativePageOutputFilePath?.Trim('\\', '/');
				virtualRelativePageOutputFilePath = virtualRelativePageOutputFilePath?.Replace('\\', '/');
				// Matches only when the page's lower-cased output path, with its slashes trimmed,
				// is a prefix at position 0 of the requested URL. The first row that matches wins,
				// so row order decides between pages whose paths are prefixes of each other.
				if (virtualRelativePageOutputFilePath != null && compareUrl.IndexOf(virtualRelativePageOutputFilePath,
						    StringComparison.InvariantCultureIgnoreCase) == 0)
				{
					return retval;
				}
			}
			return null;
		}

		/// <summary>
		/// Retrieves the WebPage which corresponds to the specified requested url.
		/// </summary>
		/// <param name="url">The url.</param>
		/// <param name="projectFolder">The project folder to search in.</param>
		public WebPage GetPageByUrl(string url, WebProjectFolder projectFolder)
		{
			string compareUrl = url.ToLowerInvariant();
			bool hasIllegalPathChars = containsIllegalPathChars(compareUrl);
			if (hasIllegalPathChars) return null;
			string fileNameOnly = compareUrl.GetNameWithoutExtension()?.ToLowerInvariant();
			string fileTypeOnly = compareUrl.GetExtension()?.ToLowerInvariant();

			string wildCardDecoratedFileNameOnly = "%" + fileNameOnly + "%";
			string wildCardDecoratedFileTypeOnly = "%" + fileTypeOnly + "%";

			// The folder ID goes into the SQL text directly, while the name patterns are passed as
			// parameters.
			DataTable table = WebProject.DataQuerier.ExecuteTable(
				$@"SELECT * FROM [Page]
                    WHERE
                    [ProjectFolderID]={projectFolder.ID} AND
                    ([FileName] LIKE @WC1 OR [FileName]='' OR [FileName] IS NULL) AND
                    ([FileType] LIKE @WC2 OR [FileType]='' OR [FileType] IS NULL)",
				WebProject.DataQuerier.CreateParameterCollection(
					WebProject.DataQuerier.CreateParameter("@WC1", wildCardDecoratedFileNameOnly),
					WebProject.DataQuerier.CreateParameter("@WC2", wildCardDecoratedFileTypeOnly)
				),
				new DataCacheInformation("Page"));
			if (table == null) return null;
			Layout layout= WebProject.GetLayout(false);
			foreach (DataRow row in table.Rows)
			{
				WebPage retval = FactorNewPage();
				retval.Load(row);
				string virtualRelativePageOutputFilePath;
				virtualRelativePageOutputFilePath = GetVirtualRelativePageOutputFilePath(retval, layout);
				virtualRelativePageOutputFilePath = virtualRelativePageOutputFilePath?.ToLowerInvariant();
				virtualRelativePageOutputFilePath = virtualRelativePageOutputFilePath?.Trim('\\', '/');
				virtualRelativePageOutputFilePath = virtualRelativePageOutputFilePath?.Replace('\\', '/');
				if (virtualRelativePageOutputFilePath != null && compareUrl.IndexOf(virtualRelativePageOutputFilePath,
						    StringComparison.InvariantCultureIgnoreCase) == 0)
				{
					return retval;
				}
			}
			return null;
		}

		private static bool containsIllegalPathChars(string sourceFile)
		{
			bool rc = false;
			if (!string.IsNullOrEmpty(sourceFile))
			{
				int index = sourceFile.IndexOfAny(Path.GetInvalidPathChars());
				// "index > 0" ignores an invalid character at position 0, so such a URL still goes
				// on to the query.
				rc = index > 0;
			}
			return rc;
		}

		/// <summary>
		/// Gets all page identifiers.
		/// </summary>
		/// <param name="activeMode">The active mode.</param>
		/// <param name="dirtyMode">The dirty mode.</param>
		/// <param name="storeInformation">The store information.</param>
		public IntCollection GetAllPageIDs(PageActiveMode activeMode, PageDirtyMode dirtyMode, StoreInformation? storeInformation)
		{
			return GetAllPageIDsDeep(activeMode, dirtyMode, storeInformation);
		}

		/// <summary>
		/// Gets all page identifiers.
		/// </summary>
		/// <param name="activeMode">The active mode.</param>
		/// <param name="dirtyMode">The dirty mode.</param>
		/// <param name="storeInformation">The store information.</param>
		public IntCollection GetAllPageIDsDeep(PageActiveMode activeMode, PageDirtyMode dirtyMode, StoreInformation? storeInformation)
		{
			// Only non-root pages count here, since ParentPageID must be set and non-zero. Project
			// folders have no parent page and are left out.
			string[] buildState = GetPageBuiltColumnName(storeInformation);
			if (dirtyMode == PageDirtyMode.Dirty)
			{
				if (activeMode == PageActiveMode.Active)
				{
					// Quick check:
					if (Convert.ToInt32(WebProject.DataQuerier.ExecuteValue(
							$@"SELECT COUNT(*)
FROM [Page]
WHERE [Active]=$(true)
AND [ParentPageID] IS NOT NULL
AND [ParentPageID] <> 0
AND
(
     [{buildState[0]}]={(int) PageBuildState.Changed} OR
     [{buildState[1]}]={(int) PageBuildState.Changed} OR
     [{buildState[2]}]={(int) PageBuildState.Changed}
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
							new DataCacheInformation("Page", "PageItem"))) <= 0)
					{
						return new IntCollection();
					}
				}
				else
				{
					// Quick check:
					if (Convert.ToInt32(WebProject.DataQuerier.ExecuteValue(
							$@"SELECT COUNT(*)
FROM [Page]
WHERE [ParentPageID] IS NOT NULL
AND [ParentPageID] <> 0
AND
(
    [{buildState[0]}]={(int) PageBuildState.Changed} OR
    [{buildState[1]}]={(int) PageBuildState.Changed} OR
    [{buildState[2]}]={(int) PageBuildState.Changed}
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
							new DataCacheInformation("Page", "PageItem"))) <= 0)
					{
						return new IntCollection();
					}
				}
			}
			string query;
			query = @"SELECT [ID]
FROM [Page]
WHERE
	([ParentPageID] IS NOT NULL AND
	[ParentPageID] <> 0) AND";
			if (activeMode == PageActiveMode.Active)
			{
				query += @"[Active]=$(true) AND ";
			}
			if (dirtyMode == PageDirtyMode.Dirty)
			{
				query += @" ( ";
				// All three build-state columns are tested here, as in the quick check above.
				query += $@" ([{buildState[0]}]={(int) PageBuildState.Changed} OR [{buildState[1]}]={(int) PageBuildState.Changed} OR [{buildState[2]}]={(int) PageBuildState.Changed} OR [AlwaysBuild]=$(true)) ";
				query += @" OR ";
				query += @"(
    [ID] IN
    (
         SELECT [PageItem].[PageID]
         FROM [PageItem]
         WHERE [PageItem].[AlwaysBuild]=$(true)
    )
) ";
				query += @" ) AND ";
			}
			// Peels off whatever connective the builder left at the end. When neither filter adds
			// a clause, the query ends in "AND" after the parent condition and must not reach the
			// database that way.
			string finalQuery = query;
			finalQuery = ProducerStringHelper.TrimEndWord(finalQuery, "WHERE ");
			finalQuery = ProducerStringHelper.TrimEndWord(finalQuery, "WHERE");
			finalQuery = ProducerStringHelper.TrimEndWord(finalQuery, "AND ");
			finalQuery = ProducerStringHelper.TrimEndWord(finalQuery, "AND");
			finalQuery = ProducerStringHelper.TrimEndWord(finalQuery, "OR ");
			finalQuery = ProducerStringHelper.TrimEndWord(finalQuery, "OR");
			IntCollection retval = new IntCollection();
			retval.AddRange(WebObjectBase.LoadSimpleArrayFromTable<int>(WebProject.DataQuerier.ExecuteTable(finalQuery,
				new DataCacheInformation("Page", "PageItem"))));
			return retval;
		}

		/// <summary>
		/// Gets all pages.
		/// </summary>
		/// <param name="activeMode">The active mode.</param>
		/// <param name="dirtyMode">The dirty mode.</param>
		/// <param name="storeInformation">The store information.</param>
		public IEnumerable<WebPage> GetAllPagesDeep(PageActiveMode activeMode, PageDirtyMode dirtyMode, StoreInformation? storeInformation)
		{
			string[] buildState = GetPageBuiltColumnName(storeInformation);
			if (dirtyMode == PageDirtyMode.Dirty)
			{
				if (activeMode == PageActiveMode.Active)
				{
					// Quick check:
					if (Convert.ToInt32(WebProject.DataQuerier.ExecuteValue(
							$@"SELECT COUNT(*)
                                FROM [Page]
                                WHERE [Active]=$(true)
                                AND [ParentPageID] IS NOT NULL
                                AND [ParentPageID] <> 0
                                AND
                                (
                                    [{buildState[0]}]={(int) PageBuildState.Changed} OR
                                    [{buildState[1]}]={(int) PageBuildState.Changed} OR
                                    [{buildState[2]}]={(int) PageBuildState.Changed}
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
							new DataCacheInformation("Page", "PageItem"))) <= 0)
					{
						return new WebPageCollection();
					}
				}
				else
				{
					// Quick check:
					if (Convert.ToInt32(WebProject.DataQuerier.ExecuteValue(
							$@"SELECT COUNT(*)
                                FROM [Page]
                                WHERE
                                (
                                    [{buildState[0]}]={(int) PageBuildState.Changed} OR
                                    [{buildState[1]}]={(int) PageBuildState.Changed} OR
                                    [{buildState[2]}]={(int) PageBuildState.Changed}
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
							new DataCacheInformation("Page", "PageItem"))) <= 0)
					{
						return new WebPageCollection();
					}
				}
			}
			string query;
			query = @"SELECT *
                FROM [Page]
                WHERE
                ([ParentPageID] IS NOT NULL AND
                [ParentPageID] <> 0) AND
                ";
			if (activeMode == PageActiveMode.Active)
			{
				query += @"[Active]=$(true) AND ";
			}
			if (dirtyMode == PageDirtyMode.Dirty)
			{
				query += @" ( ";
				query += $@" ([{buildState[0]}]={(int) PageBuildState.Changed} OR [{buildState[1]}]={(int) PageBuildState.Changed} OR [{buildState[2]}]={(int) PageBuildState.Changed} OR [AlwaysBuild]=$(true)) ";
				query += @" OR ";
				query += @"([ID] IN
                    (
                        SELECT [PageID]
                        FROM [PageItem]
                        WHERE [PageItem].[AlwaysBuild]=$(true)
                    )) ";
				query += @" ) AND ";
			}
			string finalQuery = query;
			finalQuery = ProducerStringHelper.TrimEndWord(finalQuery, "WHERE ");
			finalQuery = ProducerStringHelper.TrimEndWord(finalQuery, "WHERE");
			finalQuery = ProducerStringHelper.TrimEndWord(finalQuery, "AND ");
			finalQuery = ProducerStringHelper.TrimEndWord(finalQuery, "AND");
			finalQuery = ProducerStringHelper.TrimEndWord(finalQuery, "OR ");
			finalQuery = ProducerStringHelper.TrimEndWord(finalQuery, "OR");
			WebPageCollection retval = new WebPageCollection();
			DataTable table = WebProject.DataQuerier.ExecuteTable(finalQuery,
				new DataCacheInformation("Page", "PageItem"));
			if (table != null)
			{
				foreach (DataRow row in table.Rows)
				{
					WebPage page = FactorNewPage();
					page.Load(row);
					retval.Add(page);
				}
			}
			return retval;
		}

		/// <summary>
		/// Gets all child page identifiers.
		/// </summary>
		/// <param name="parentPageID">The parent page identifier.</param>
		/// <param name="activeMode">The active mode.</param>
		/// <param name="dirtyMode">The dirty mode.</param>
		/// <param name="storeInformation">The store information.</param>
		public IntCollection GetAllChildPageIDsDeep(int parentPageID, PageActiveMode activeMode, PageDirtyMode dirtyMode, StoreInformation? storeInformation)
		{
			IntCollection pageIDs = new IntCollection();
			// The parent itself is added only when it passes the filter. With mode All and All it
			// is not added, and only descendants are returned.
			if (activeMode == PageActiveMode.Active || dirtyMode == PageDirtyMode.Dirty)
			{
				int count = 0;
				string[] buildDirty = GetPageBuiltColumnName(storeInformation);
				if (activeMode == PageActiveMode.Active && dirtyMode == PageDirtyMode.Dirty)
				{
					count = Convert.ToInt32(WebProject.DataQuerier.ExecuteValue(
						$@"SELECT COUNT(*)
                                FROM [Page]
                                WHERE
                                [Active]=$(true)
                                AND
                                (
                                    [{buildDirty[0]}]={(int) PageBuildState.Changed} OR
                                    [{buildDirty[1]}]={(int) PageBuildState.Changed} OR
                                    [{buildDirty[2]}]={(int) PageBuildState.Changed}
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
                                [ID]={parentPageID}",
						new DataCacheInformation("Page", "PageItem")));
				}
				else if (dirtyMode == PageDirtyMode.Dirty)
				{
					count = Convert.ToInt32(WebProject.DataQuerier.ExecuteValue(
						$@"SELECT COUNT(*)
                                FROM [Page]
                                WHERE
                                (
                                    [{buildDirty[0]}]={(int) PageBuildState.Changed} OR
                                    [{buildDirty[1]}]={(int) PageBuildState.Changed} OR
                                    [{buildDirty[2]}]={(int) PageBuildState.Changed}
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
                                [ID]={parentPageID}",
						new DataCacheInformation("Page", "PageItem")));
				}
				else
				{
					count = Convert.ToInt32(WebProject.DataQuerier.ExecuteValue(
						$@"SELECT COUNT(*)
                            FROM [Page]
                            WHERE [Active]=$(true) AND [ID]={parentPageID}",
						new DataCacheInformation("Page")));
				}
				if (count > 0)
				{
					pageIDs.Add(parentPageID);
				}
			}
			pageIDs.AddRange(doGetChildPageIDsDeep(parentPageID, activeMode, dirtyMode, storeInformation));
			return pageIDs;
		}

		/// <summary>
		/// Returns all child pages of a project folder.
		/// </summary>
		/// <param name="projectFolderID">The project folder ID.</param>
		/// <param name="activeMode">The active mode.</param>
		/// <param name="dirtyMode">The dirty mode.</param>
		/// <param name="storeInformation">The store information.</param>
		public WebPageCollection GetAllProjectFolderPagesDeep(int projectFolderID, PageActiveMode activeMode, PageDirtyMode dirtyMode, StoreInformation? storeInformation)
		{
			DataTable dataTable;
			string[] buildDirty = GetPageBuiltColumnName(storeInformation);
			if (activeMode == PageActiveMode.Active)
			{
				if (dirtyMode == PageDirtyMode.Dirty)
				{
					dataTable = WebProject.DataQuerier.ExecuteTable(
						$@"SELECT *
                        FROM [Page]
                        WHERE [ProjectFolderID]={projectFolderID}
                        AND [Active]=$(true)
                        AND
                        (
                            [{buildDirty[0]}]={(int) PageBuildState.Changed} OR
                            [{buildDirty[1]}]={(int) PageBuildState.Changed} OR
                            [{buildDirty[2]}]={(int) PageBuildState.Changed} OR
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
					dataTable = WebProject.DataQuerier.ExecuteTable(
						$@"SELECT *
                        FROM [Page]
                        WHERE [ProjectFolderID]={projectFolderID}
                        AND [Active]=$(true)
                        ORDER BY [Position], [ID]",
						new DataCacheInformation("Page"));
				}
			}
			else
			{
				if (dirtyMode == PageDirtyMode.Dirty)
				{
					dataTable = WebProject.DataQuerier.ExecuteTable(
						$@"SELECT *
                            FROM [Page]
                            WHERE [ProjectFolderID]={projectFolderID}
                            AND
                            (
                                [{buildDirty[0]}]={(int) PageBuildState.Changed} OR
                                [{buildDirty[1]}]={(int) PageBuildState.Changed} OR
                                [{buildDirty[2]}]={(int) PageBuildState.Changed} OR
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
					dataTable = WebProject.DataQuerier.ExecuteTable(
						$@"SELECT *
                        FROM [Page]
                        WHERE [ProjectFolderID]={projectFolderID}
                        ORDER BY [Position], [ID]",
						new DataCacheInformation("Page"));
				}
			}
			if (dataTable == null) return new WebPageCollection();
			WebPageCollection retval = new WebPageCollection();
			foreach (DataRow row in dataTable.Rows)
			{
				WebPage page = FactorNewPage();
				page.Load(row);
				retval.Add(page);
			}
			return retval;
		}

		/// <summary>
		/// Determines whether the specified ID is a project folder ID.
		/// </summary>
		/// <param name="id">The ID.</param>
		public bool IsAProjectFolderID(int id)
		{
			if (id <= 0) return false;
			return Convert.ToInt32(WebProject.DataQuerier.ExecuteValue(
				$@"SELECT COUNT(*)
                        FROM [Page]
                        WHERE [ID]={id} AND [Type]={(int) PageType.ProjectFolder}",
				new DataCacheInformation("Page"))) > 0;
		}


		/// <summary>
		/// Retrieves the first [Visible] and [Active] project folder.
		/// </summary>
		public WebProjectFolder GetFirstProjectFolder(PageActiveMode activeMode, PageVisibleMode visibilityMode)
		{
			string query = @"SELECT TOP 1 * FROM [Page] WHERE ";
			if (activeMode == PageActiveMode.Active)
			{
				query += @"Active=$(true) AND ";
			}
			if (visibilityMode == PageVisibleMode.Visible)
			{
				query += @"Visible=$(true) AND ";
			}
			query += @"ParentPageID IS NULL ORDER BY [Position], [ID] ";
			DataRow table = WebProject.DataQuerier.ExecuteRow(query,
				new DataCacheInformation("Page"));
			if (table == null) return null;
			WebProjectFolder ret = FactorNewProjectFolder();
			ret.Load(table);
			return ret;
		}

		/// <summary>
		/// Gets the page by object ID.
		/// </summary>
		/// <param name="objectID">The object ID.</param>
		public WebPage GetPageByObjectID(string objectID)
		{
			if (string.IsNullOrEmpty(objectID) || WebProject.DataQuerier == null)
				return null;
			DataRow row = WebProject.DataQuerier.ExecuteRow(
				"SELECT * FROM [Page] WHERE [ObjectID]=@ID",
				WebProject.DataQuerier.CreateParameterCollection(
					WebProject.DataQuerier.CreateParameter("@ID", objectID)
				),
				new DataCacheInformation("Page"));
			if (row == null)
				return null;
			WebPage retval = FactorNewPage();
			retval.Load(row);
			return retval;
		}

		/// <summary>
		/// Gets the page by object ID lazy.
		/// </summary>
		/// <param name="objectIDLazy">The object ID lazy.</param>
		public WebPage GetPageByObjectIDLazy(string objectIDLazy)
		{
			if (string.IsNullOrEmpty(objectIDLazy))
				return null;
			// A purely numeric value is taken as a page ID, not an ObjectID.
			if (ConvertHelper.IsInt32(objectIDLazy))
				return GetPageByID(ConvertHelper.ToInt32(objectIDLazy));
			string normalizedObjectIDLazy = normalizeObjectIDLazy(objectIDLazy);
			string normalizedObjectIDLazyWithUnderscores = normalizedObjectIDLazy.Replace('-', '_');
			// Five patterns go to the database: a '$'-suffix match and an exact match for the
			// given ID, and the same two with '-' turned into '_'. The rows are then ranked in
			// memory.
			DataRow row = WebProject.DataQuerier.ExecuteTable(
					"SELECT *\r\nFROM [Page]\r\nWHERE\r\n\t   [ObjectID] LIKE @ID1\r\n\tOR [ObjectID] =    @ID2\r\n\tOR [ObjectID] =    @ID3\r\n\tOR [ObjectID] LIKE @ID4\r\n\tOR [ObjectID] =    @ID5",
					WebProject.DataQuerier.CreateParameterCollection(
						WebProject.DataQuerier.CreateParameter("@ID1", "%$" + normalizedObjectIDLazy),
						WebProject.DataQuerier.CreateParameter("@ID2", normalizedObjectIDLazy),
						WebProject.DataQuerier.CreateParameter("@ID3", normalizedObjectIDLazy),
						WebProject.DataQuerier.CreateParameter("@ID4", "%$" + normalizedObjectIDLazyWithUnderscores),
						WebProject.DataQuerier.CreateParameter("@ID5", normalizedObjectIDLazyWithUnderscores)
					),
					new DataCacheInformation("Page"))
				?.Rows
				.Cast<DataRow>()
				.Select(r => new {Row = r, Priority = getPageObjectIDLazyMatchPriority(normalizedObjectIDLazy, normalizedObjectIDLazyWithUnderscores, ConvertHelper.ToString(r["ObjectID"]))})
				.Where(x => x.Priority.HasValue)
				.OrderBy(x => x.Priority)
				.ThenBy(x => ConvertHelper.ToString(x.Row["ObjectID"])?.Length ?? int.MaxValue)
				.ThenBy(x => ConvertHelper.ToInt32(x.Row["ID"]))
				.Select(x => x.Row)
				.FirstOrDefault();
			if (row == null)
				return null;
			WebPage retval = FactorNewPage();
			retval.Load(row);
			return retval;
		}

		private static string normalizeObjectIDLazy(string objectIDLazy)
		{
			if (string.IsNullOrEmpty(objectIDLazy))
				return string.Empty;
			if (objectIDLazy.StartsWith("oid://page/"))
				objectIDLazy = WebHelper.ExtractObjectIDString(objectIDLazy, ObjectType.Page);
			// Leading '$' signs are stripped so that "$name" and "name" rank the same. A null
			// result from the extraction becomes the empty string.
			objectIDLazy = objectIDLazy?.TrimStart('$');
			return objectIDLazy ?? string.Empty;
		}

		/// <summary>
		/// The ranks are: 0 for an exact case-insensitive match, 1 for a "$" plus ID suffix, 2 for
		/// an exact match of the underscore form, 3 for a suffix match of the underscore form. Null
		/// means the row is not a candidate.
		/// </summary>
		private static int? getPageObjectIDLazyMatchPriority(string normalizedObjectIDLazy, string normalizedObjectIDLazyWithUnderscores, string candidateObjectID)
		{
			if (string.IsNullOrEmpty(candidateObjectID))
				return null;
			if (candidateObjectID.Equals(normalizedObjectIDLazy, StringComparison.OrdinalIgnoreCase))
				return 0;
			if (candidateObjectID.EndsWith("$" + normalizedObjectIDLazy, StringComparison.OrdinalIgnoreCase))
				return 1;
			if (candidateObjectID.Equals(normalizedObjectIDLazyWithUnderscores, StringComparison.OrdinalIgnoreCase))
				return 2;
			if (candidateObjectID.EndsWith("$" + normalizedObjectIDLazyWithUnderscores, StringComparison.OrdinalIgnoreCase))
				return 3;
			return null;
		}

		/// <summary>
		/// Returns all project folders of a webproject.
		/// </summary>
		public List<WebProjectFolder> GetAllProjectFolders()
		{
			DataTable table = WebProject.DataQuerier.ExecuteTable(
				$@"SELECT * FROM [Page] WHERE [Type]={(int) PageType.ProjectFolder} ORDER BY [Position], [Name]",
				new DataCacheInformation("Page"));
			if (table == null)
				return new List<WebProjectFolder>();
			List<WebProjectFolder> retval = new List<WebProjectFolder>();
			foreach (DataRow row in table.Rows)
			{
				WebProjectFolder pf = FactorNewProjectFolder();
				pf.Load(row);
				if (EmptyHelper.IsNullOrEmpty(pf)) continue;
				retval.Add(pf);
			}
			return retval;
		}

		/// <summary>
		/// Returns all project folders of a web project.
		/// </summary>
		/// <param name="activeMode">The active mode.</param>
		/// <param name="visibilityMode">The visibility mode.</param>
		public List<WebProjectFolder> GetAllProjectFolders(PageActiveMode activeMode, PageVisibleMode visibilityMode)
		{
			string query = @"SELECT * FROM [Page] WHERE ";
			if (activeMode == PageActiveMode.Active)
			{
				query += @"[Active]=$(true) AND ";
			}
			if (visibilityMode == PageVisibleMode.Visible)
			{
				query += @"[Visible]=$(true) AND ";
			}
			query += @"[ParentPageID] IS NULL ORDER BY [Position], [ID]";
			DataTable table = WebProject.DataQuerier.ExecuteTable(query,
				new DataCacheInformation("Page"));
			if (table == null)
				return new List<WebProjectFolder>();
			List<WebProjectFolder> retval = new List<WebProjectFolder>();
			foreach (DataRow row in table.Rows)
			{
				WebProjectFolder pf = FactorNewProjectFolder();
				pf.Load(row);
				retval.Add(pf);
			}
			return retval;
		}

		/// <summary>
		/// Returns all project folder IDs.
		/// </summary>
		/// <param name="activeMode">The active mode.</param>
		/// <param name="visibilityMode">The visibility mode.</param>
		public IntCollection GetAllProjectFolderIDs(PageActiveMode activeMode, PageVisibleMode visibilityMode)
		{
			string query = @"SELECT [ID] FROM [Page] WHERE ";
			if (activeMode == PageActiveMode.Active)
			{
				query += @"[Active]=$(true) AND ";
			}
			if (visibilityMode == PageVisibleMode.Visible)
			{
				query += @"[Visible]=$(true) AND ";
			}
			query += @"[ParentPageID] IS NULL ORDER BY [Position], [ID]";
			DataTable table = WebProject.DataQuerier.ExecuteTable(query,
				new DataCacheInformation("Page"));
			if (table == null)
				return new IntCollection();
			IntCollection retval = new IntCollection();
			foreach (DataRow row in table.Rows)
			{
				int id;
				DBHelper.ReadField(out id, row["ID"]);
				retval.Add(id);
			}
			return retval;
		}

		/// <summary>
		/// Returns all child page IDs of a parent page.
		/// </summary>
		/// <param name="parentPageID">The parent page ID.</param>
		/// <param name="activeMode">The active mode.</param>
		/// <param name="visibilityMode">The visibility mode.</param>
		public IntCollection GetAllChildPageIDs(int parentPageID, PageActiveMode activeMode, PageVisibleMode visibilityMode)
		{
			string query = @"SELECT [ID] FROM [Page] WHERE ";
			if (activeMode == PageActiveMode.Active)
			{
				query += @"[Active]=$(true) AND ";
			}
			if (visibilityMode == PageVisibleMode.Visible)
			{
				query += @"[Visible]=$(true) AND ";
			}
			query += $@"[ParentPageID]={parentPageID} ORDER BY [Position], [ID]";
			DataTable table = WebProject.DataQuerier.ExecuteTable(query,
				new DataCacheInformation("Page"));
			if (table == null)
				return new IntCollection();
			IntCollection retval = new IntCollection();
			foreach (DataRow row in table.Rows)
			{
				int id;
				DBHelper.ReadField(out id, row["ID"]);
				retval.Add(id);
			}
			return retval;
		}

		/// <summary>
		/// Gets the global pages.
		/// </summary>
		/// <param name="projectFolder">The project folder. If this is null, returns all top pages.</param>
		/// <param name="activeMode">The active mode.</param>
		/// <param name="visibilityMode">The visibility mode.</param>
		private WebPageCollection GetGlobalPages(WebProjectFolder projectFolder, PageActiveMode activeMode, PageVisibleMode visibilityMode)
		{
			string query = @"SELECT * FROM [Page] WHERE ";
			if (activeMode == PageActiveMode.Active)
			{
				query += @"[Active]=$(true) AND ";
			}
			if (visibilityMode == PageVisibleMode.Visible)
			{
				query += @"[Visible]=$(true) AND ";
			}
			// A null project folder queries ParentPageID 0. Top-level project folders have a null
			// parent, so they are not matched.
			query += $@"[ParentPageID]={projectFolder?.ID ?? 0} ORDER BY [Position], [ID]";
			DataTable table = WebProject.DataQuerier.ExecuteTable(query,
				new DataCacheInformation("Page"));
			if (table == null) return new WebPageCollection();
			WebPageCollection retval = new WebPageCollection();
			foreach (DataRow row in table.Rows)
			{
				WebPage page = FactorNewPage();
				page.Load(row);
				retval.Add(page);
			}

			return retval;
		}

		/// <summary>
		/// Retrieves that start page of a project folder.
		/// </summary>
		/// <param name="projectFolder">The project folder.</param>
		public WebPage GetStartPage(WebProjectFolder projectFolder)
		{
			if (projectFolder == null)
				return null;
			DataRow table = WebProject.DataQuerier.ExecuteRow(
				$@"SELECT * FROM [Page] WHERE [Active]=$(true) AND [ParentPageID]={projectFolder.ID} AND [FileName] LIKE 'index' " +
				@"AND ([Folder] = '' OR [Folder] IS NULL) AND ([RootFolder] = '/' OR [RootFolder] = @RootFolder1 OR [RootFolder] = @RootFolder2 )",
				WebProject.DataQuerier.CreateParameterCollection(
					WebProject.DataQuerier.CreateParameter("@RootFolder1", $"/{projectFolder.FolderName}/"),
					WebProject.DataQuerier.CreateParameter("@RootFolder2", $"/{projectFolder.FolderName}")
				),
				new DataCacheInformation("Page"));
			if (table == null)
				return null;
			WebPage ret = FactorNewPage();
			ret.Load(table);
			return ret;
		}

		/// <summary>
		/// Retrieves all pages from the current page up to the first page ignoring all project folders. Please note: do not up to the root!!! This would escape the folder structure.
		/// </summary>
		/// <param name="activePageID">The ID of the current page.</param>
		public IList<WebPage> GetPathToRootPagesIgnoreProjectFolders(int activePageID)
		{
			WebPageCollection retval = new WebPageCollection();
			WebPage page = GetPageByID(activePageID);
			if (page != null)
				retval.Add(page);
			// Unlike GetPathToRootPages, this includes the project folder. The list is reversed so
			// that it runs from the top down to the active page.
			while (page != null && !page.IsParentEmpty)
			{
				page = page.IsParentPageAProjectFolder ? page.ProjectFolder : page.ParentPage;
				if (page != null)
					retval.Add(page);
			}
			retval.Reverse();
			return retval;
		}

		/// <summary>
		/// Retrieves the first [Visible] and [Active] page in the specified project folder
		/// </summary>
		/// <param name="projectFolder">The project folder.</param>
		/// <param name="activeMode">The active mode.</param>
		/// <param name="visibilityMode">The visibility mode.</param>
		public WebPage GetFirstGlobalPage(WebProjectFolder projectFolder, PageActiveMode activeMode, PageVisibleMode visibilityMode)
		{
			string query = @"SELECT TOP 1 * FROM Page WHERE ";
			if (activeMode == PageActiveMode.Active)
			{
				query += @"Active=$(true) AND ";
			}
			if (visibilityMode == PageVisibleMode.Visible)
			{
				query += @"Visible=$(true) AND ";
			}
			query += $@"ParentPageID={projectFolder?.ID ?? 0} ORDER BY [Position], [ID] ";
			DataRow table = WebProject.DataQuerier.ExecuteRow(query,
				new DataCacheInformation("Page"));
			if (table == null) return null;
			WebPage ret = FactorNewPage();
			ret.Load(table);
			return ret;
		}

		/// <summary>
		/// Retrieves the maximum position value among the subpages of a given page.
		/// </summary>
		/// <param name="page">The page.</param>
		public int GetMaxChildPosition(WebPage page)
		{
			// An empty page means the top level, so this returns the highest position among root
			// entries, which are the project folders.
			if (EmptyHelper.IsNullOrEmpty(page)) // This is an intentional condition!!
			{
				return Convert.ToInt32(WebProject.DataQuerier.ExecuteValue(
					@"SELECT MAX([Position])
                            FROM [Page]
                            WHERE [ParentPageID] IS NULL",
					new DataCacheInformation("Page")));
			}
			IDataQuerier querier = WebProject.DataQuerier;
			return Convert.ToInt32(querier.ExecuteValue(
				$@"SELECT MAX([Position])
                            FROM [Page]
                            WHERE [ParentPageID]={page?.ID ?? 0}",
				new DataCacheInformation("Page")));
		}

		/// <summary>
		/// Returns the virtual page folder path.
		/// </summary>
		/// <param name="pf">The project folder.</param>
		/// <param name="rootFolder">The root folder.</param>
		/// <param name="folderName">The folder name of the page.</param>
		public string GetVirtualPageFolderPath(WebProjectFolder pf, string rootFolder, string folderName)
		{
			string retval;
			// A folder name that starts with '/' replaces the root folder. It is appended to the
			// project folder's name instead, for example "site/" plus "/news" gives "site/news".
			if (folderName != null && folderName.IndexOf('/') == 0)
			{
				// Overriding root folder
				retval = pf?.FolderName ?? String.Empty;
				retval = retval.TrimEnd('/') + folderName;
			}
			else if (string.IsNullOrEmpty(folderName))
			{
				retval = rootFolder;
			}
			else
			{
				// The root "/" is not doubled, so "/" and "news" give "/news", and "/a" and "news"
				// give "/a/news".
				retval = rootFolder == "/" ? "/" + folderName : rootFolder + "/" + folderName;
			}
			return retval;
		}

		/// <summary>
		/// Gets the relative path from to.
		/// </summary>
		/// <param name="pathFrom">The path from.</param>
		/// <param name="pathTo">The path to.</param>
		public string GetRelativePathFromTo(string pathFrom, string pathTo)
		{
			string original = pathTo;
			if (string.IsNullOrEmpty(pathFrom))
				pathFrom = String.Empty;
			if (string.IsNullOrEmpty(pathTo))
				pathTo = String.Empty;
			string retval = string.Empty;
			int count = 0;
			int pathLevel = 0;
			// Drops the leading segments that both paths share, at most 30 rounds. For example
			// "a/b/c.html" against "a/d/e.html" leaves "b/c.html" and "d/e.html".
			while (count < 30)
			{
				if (string.IsNullOrEmpty(pathFrom))
					break;
				string[] pathFromArray = pathFrom.Split('/');
				string[] pathToArray = pathTo.Split('/');
				string pathFromSegment = pathFromArray.Length >= 1 ? pathFromArray[0] : string.Empty;
				string pathToSegment = pathToArray.Length >= 1 ? pathToArray[0] : string.Empty;
				if (pathFromSegment != pathToSegment)
					break;
				// TrimStart removes every leading character that is in the segment's character
				// set, not only the segment text. So "ab/ba/x" with segment "ab" loses "ab" and
				// also "/ba"'s leading letters once the slash is trimmed. Keep this in mind when
				// segments share characters.
				pathFrom = pathFrom.TrimStart(pathFromSegment.ToCharArray());
				pathFrom = pathFrom.TrimStart('/');
				pathTo = pathTo.TrimStart(pathToSegment.ToCharArray());
				pathTo = pathTo.TrimStart('/');
				count++;
				// The loop above already stops after 30 rounds. This throws only if
				// RenderingHelper.MaxDepth is below that.
				if (count > RenderingHelper.MaxDepth)
				{
					throw new ApplicationException(Resources.Str_WebPageManager_TheNestingLevelIsTooDeep);
				}
			}
			count = 0;
			// Counts the slashes left in pathFrom. Each slash is one directory to climb. For
			// "b/c.html" the level is 1, which gives "../d/e.html".
			while (true)
			{
				if (((count = pathFrom.IndexOf('/', count)) == -1) ||
				    (count == pathFrom.Length))
					break;
				pathLevel++;
				count += 1;
			}
			for (count = 0; count < pathLevel; count++)
			{
				retval += "../";
				pathTo = pathTo.TrimStart('/');
			}
			retval += pathTo;
			retval = retval.TrimStart('/');
			// The paths were identical, for example a page linking to itself. In that case the
			// link is just the target's file name and extension.
			if (string.IsNullOrEmpty(retval))
			{
				retval = ZetaShortPaths.ZspPathHelper.GetNameWithExtension(original
					.ConvertForwardSlashsToBackSlashs());
			}
			return retval;
		}

		/// <summary>
		/// Retrieves the pages of the specified hierarchy level. The count starts at 1.
		/// </summary>
		/// <remarks>
		/// The level number 1 is of particular importance because the result varies depending
		/// on which page is being shown. You could use this for making a left navigation menu,
		/// for example.
		/// Imagine this situation:
		/// ProductsServicesSolutions &gt; Support &gt; Download &gt; Example1.
		/// Calling this method for level 1 would produce this result:
		/// Products, Services, Solutions
		/// Products would be shown in opened state because it is the current page
		/// Services and Solutions would have children in closed state.
		/// </remarks>
		/// <param name="projectFolder">The project folder.</param>
		/// <param name="activePageID">The active page ID.</param>
		/// <param name="hierarchyLevel">Level of the hierarchy.</param>
		public WebPageCollection GetPagesForLevel(WebProjectFolder projectFolder, int activePageID, int hierarchyLevel)
		{
			if (hierarchyLevel < 1)
				throw new ZpRuntimeBusinessLogicException(Resources.WebPageManager_GetPagesForLevel_Hierarchy_level_is_below_1_);
			if (hierarchyLevel == 1)
				return GetGlobalPages(projectFolder, PageActiveMode.Active, PageVisibleMode.Visible);
			/* Algorithm: GetPathToRootPages contains the pages from the one with the highest level
			down to the root level. We take the (pathToRootPageCount - levelAsInt32) as index
			for the path Root pages. */
			WebPageCollection pathToRootPages = GetPathToRootPages(activePageID);
			int pathToRootPageCount = pathToRootPages.Count;
			int ceiling = hierarchyLevel - 1;
			int index = pathToRootPageCount - ceiling;
			// A level deeper than the active page's path gives an empty list and does not throw.
			if (index >= 0 && index < pathToRootPageCount)
			{
				WebPage selectedPage = pathToRootPages[index];
				return WebProject.PageManager.GetPageChildPages(selectedPage, PageActiveMode.Active,
					PageVisibleMode.Visible);
			}
			return new WebPageCollection();
		}

		/// <summary>
		/// Retrieves all pages from the current page up to the first page.
		/// </summary>
		/// <param name="activePageID">The ID of the current page.</param>
		private WebPageCollection GetPathToRootPages(int activePageID)
		{
			WebPageCollection retval = new WebPageCollection();
			WebPage page = GetPageByID(activePageID);
			if (page != null)
			{
				retval.Add(page);
				// Stops below the project folder, so the project folder itself is never part of
				// the path.
				while (page != null && (!page.IsParentEmpty && !page.IsParentPageAProjectFolder))
				{
					page = page.ParentPage;
					if (page != null)
						retval.Add(page);
				}
			}
			return retval;
		}
		
		/// <summary>
		/// Gets the relative virtual page URL from to.
		/// </summary>
		/// <param name="pageFrom">The page from.</param>
		/// <param name="pageTo">The page to.</param>
		/// <param name="layout">The effective web project layout at the source location of the link.</param>
		/// <param name="storeInformation">The store information.</param>
		/// <param name="wantExpandInternalUrls">Whether internal object URLs of the target are resolved.</param>
		/// <param name="omitExtension">Omit the file extensions.</param>
		public string GetRelativeVirtualPageUrlFromTo(WebPage pageFrom, WebPage pageTo, Layout layout, StoreInformation storeInformation, bool wantExpandInternalUrls = false, bool omitExtension = false)
		{
			if (EmptyHelper.IsNullOrEmpty(pageFrom))
				throw new ArgumentNullException(nameof(pageFrom));
			// With no target URL, the link goes to the target page's output file. A missing or
			// inactive target is sent to the project folder's bad-URL page instead.
			if (EmptyHelper.IsNullOrEmpty(pageTo) || string.IsNullOrEmpty(pageTo?.TargetUrl))
			{
				string relativePageOutputFilePathFrom = GetVirtualRelativePageOutputFilePath(pageFrom, layout, true, false);
				string relativePageOutputFilePathTo = EmptyHelper.IsNullOrEmpty(pageTo) || !IsPageActive(pageTo) 
					? GetBadUrlAddress(pageFrom, layout, omitExtension) 
					: GetVirtualRelativePageOutputFilePath(pageTo, layout, true, omitExtension);
				string retval = GetRelativePathFromTo(relativePageOutputFilePathFrom, relativePageOutputFilePathTo);
				// A null store information counts as preview, so the inline-editing marker is
				// added.
				if (storeInformation == null || storeInformation.OutputFlavor.HasFlag(OutputFlavor.Preview))
				{
					if (pageTo == null)
					{
						LogAndTraceHelper.LogWarn($"pageTo ist null. pageFrom: {pageFrom?.Name}");
					}
					else
					{
						retval += PreviewManager.BuildInlineEditingLinkString($"?page-id={pageTo.ID}");
					}
				}
				if (!string.IsNullOrEmpty(WebProject.AttributeManager.GetGlobalAttribute("url_postfix", "", true, false, false)))
				{
					retval += "#attribute(url_postfix)";
				}
				return retval;
			}
			string targetUrl = pageTo.TargetUrl;
			targetUrl = ProducerStringHelper.GetWellFormedUrl(targetUrl) ?? string.Empty;
			if (targetUrl.StartsWith("oid://page/") && wantExpandInternalUrls)
			{
				string pageObjectIDLazy = WebHelper.ExtractObjectIDString(targetUrl, ObjectType.Page);
				WebPage page = WebProject.PageManager.GetPageByObjectIDLazy(pageObjectIDLazy);
				if (page != null)
				{
					// The recursive calls leave out wantExpandInternalUrls and omitExtension, so
					// the default false is used for them.
					return GetRelativeVirtualPageUrlFromTo(pageFrom, page, layout, storeInformation);
				}
			}
			else if (targetUrl.StartsWith("oid://article/") && wantExpandInternalUrls)
			{
				string articleObjectIDLazy = WebHelper.ExtractObjectIDString(targetUrl, ObjectType.Article);
				WebArticle article = WebProject.ArticleManager.GetArticleByObjectID(articleObjectIDLazy);
				WebPage page = article?.Page;
				if (page != null)
				{
					return GetRelativeVirtualPageUrlFromTo(pageFrom, page, layout, storeInformation) + RenderingHelper.MakeAnchor(article);
				}
			}
			else if (targetUrl.StartsWith("oid://file/") && wantExpandInternalUrls)
			{
				string fileObjectIDLazy = WebHelper.ExtractObjectIDString(targetUrl, ObjectType.File);
				WebFileAsset fileAsset = WebProject.AssetManager.GetFileAssetByObjectID(fileObjectIDLazy);
				if (fileAsset != null)
				{
					WebFileAssetController fileController = new WebFileAssetController(fileAsset);
					string pageFileAssetPath = fileController.GetFileAssetRelativeVirtualFilePath(layout, pageFrom) ?? string.Empty;
					// Asset paths that are neither parent-relative nor absolute get a leading '/'
					// so that GetRelativePathFromTo treats them as site-rooted.
					if (!pageFileAssetPath.StartsWith("..") && !pageFileAssetPath.StartsWith("/"))
					{
						pageFileAssetPath = pageFileAssetPath.SetForwardSlashBegin();
					}
					string relativePageOutputFilePathFrom = GetVirtualRelativePageOutputFilePath(pageFrom, layout);
					string relativePageOutputFilePathTo = pageFileAssetPath;
					return GetRelativePathFromTo(relativePageOutputFilePathFrom, relativePageOutputFilePathTo);
				}
			}
			else if (targetUrl.StartsWith("oid://image/") && wantExpandInternalUrls)
			{
				string imageObjectIDLazy = WebHelper.ExtractObjectIDString(targetUrl, ObjectType.Image);
				WebImageAsset imageAsset = WebProject.AssetManager.GetImageAssetByObjectID(imageObjectIDLazy);
				if (imageAsset != null)
				{
					string pageImageAssetPath = WebImageAssetFileNameController.GetImageAssetRelativeVirtualFilePath(imageAsset, layout, ImageFileVersion.ContentCopy, pageFrom) ?? string.Empty;
					if (!pageImageAssetPath.StartsWith("..") && !pageImageAssetPath.StartsWith("/"))
					{
						pageImageAssetPath = pageImageAssetPath.SetForwardSlashBegin();
					}
					string relativePageOutputFilePathFrom = GetVirtualRelativePageOutputFilePath(pageFrom, layout);
					string relativePageOutputFilePathTo = pageImageAssetPath;
					return GetRelativePathFromTo(relativePageOutputFilePathFrom, relativePageOutputFilePathTo);
				}
			}
			// This is reached for external URLs, for oid links when expansion is off, and for oid
			// links whose target is not found. The well-formed URL is returned unchanged.
			return targetUrl;
		}

		internal string GetBadUrlAddress(WebProjectFolder pf, Layout layout, bool omitExtension = false)
		{
			if (pf == null) 
				return null;
			// The bad-URL setting is used only when it names a page that exists. Anything else
			// falls back to the project folder's first global page.
			if (WebHelper.DetectObjectType(pf.BadUrlAddress, out string objectIDLazy) == ObjectType.Page)
			{
				WebPage page = GetPageByObjectID(objectIDLazy);
				if (!EmptyHelper.IsNullOrEmpty(page))
				{
					return GetVirtualRelativePageOutputFilePath(page, layout, true, omitExtension);
				}
				return getFallBackBadUrlAddress(pf, layout, omitExtension);
			}
			return getFallBackBadUrlAddress(pf, layout, omitExtension);
		}


		internal string GetBadUrlAddress(WebPage page, Layout layout, bool omitExtension = false)
		{
			if (page == null)
				return null;
			var pf = page.ProjectFolder;
			return GetBadUrlAddress(pf, layout, omitExtension);
		}

		private string getFallBackBadUrlAddress(WebProjectFolder pf, Layout layout, bool omitExtension)
		{
			// An active page is preferred, then any page. A project folder with no pages at all
			// throws.
			WebPage page = pf?.WebProject.PageManager.GetFirstGlobalPage(pf, PageActiveMode.Active, PageVisibleMode.All);
			if (page == null)
				page = pf?.WebProject.PageManager.GetFirstGlobalPage(pf, PageActiveMode.All, PageVisibleMode.All);
			if (page == null)
				throw new ZpRuntimeBusinessLogicException(Resources.SR_BadUrlNotFound);
			return GetVirtualRelativePageOutputFilePath(page, layout, true, omitExtension);
		}

		/// <summary>
		/// Generates a unique page object ID defined by what was entered in the user interface.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <param name="ignoreID">The ignore ID.</param>
		public string GeneratePageObjectID(string name, int ignoreID)
		{
			string objectIDCandidate = ProducerStringHelper.MakeValidObjectID(name, "-");
			if (string.IsNullOrEmpty(objectIDCandidate)) return Guid.NewGuid().ToString();
			int count = 0;
			while (true)
			{
				// After the base name and the suffixes "-01" to "-10" are all taken, a GUID is
				// used. The check runs before the suffix is built, so eleven candidates are tried.
				if (count > 10) return Guid.NewGuid().ToString();
				string newObjectIDCandidate = count == 0 ? objectIDCandidate : $"{objectIDCandidate}{"-"}{count:00}";
				count++;
				if (IsPageObjectIDInUse(newObjectIDCandidate, ignoreID))
				{
					continue;
				}
				// Uniqueness is checked on the original case, while the returned ID is
				// lower-cased.
				return newObjectIDCandidate.ToLowerInvariant();
			}
		}

		public string GeneratePageFileName(WebPage page)
		{
			return GeneratePageFileName(page.Name, page.ID, page.RootFolderName, page.FolderName);
		}

		/// <summary>
		/// Generates a unique page file name.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <param name="ignoreID">The ignore ID.</param>
		/// <param name="pageRootFolderName">Name of the page root folder. Needed to determine whether a page is located currently.</param>
		/// <param name="pageFolderName">Name of the page folder. Needed to determine whether a page is located currently.</param>
		public string GeneratePageFileName(string name, int ignoreID, string pageRootFolderName, string pageFolderName)
		{
			string objectIDCandidate = ProducerStringHelper.MakeValidObjectID(name, "-");
			if (string.IsNullOrEmpty(objectIDCandidate)) return Guid.NewGuid().ToString();
			int count = 0;
			while (true)
			{
				if (count > 10) return Guid.NewGuid().ToString();
				string newObjectIDCandidate = count == 0 ? objectIDCandidate : $"{objectIDCandidate}{"-"}{count:00}";
				// This is lower-cased before the path check, unlike GeneratePageObjectID. The
				// checked name and the returned name are therefore the same.
				newObjectIDCandidate = newObjectIDCandidate.ToLowerInvariant();
				count++;
				if (hasOtherPagesWithSamePath(ignoreID, pageRootFolderName, pageFolderName, newObjectIDCandidate))
				{
					continue;
				}
				return newObjectIDCandidate;
			}
		}

		/// <summary>
		/// Determines whether a page object ID is already used by another page.
		/// </summary>
		/// <param name="objectID">The object ID.</param>
		/// <param name="ignoreID">The ignore ID.</param>
		public bool IsPageObjectIDInUse(string objectID, int ignoreID = 0)
		{
			return Convert.ToInt32(WebProject.DataQuerier.ExecuteValue(
				@"SELECT COUNT(*)
                        FROM [Page]
                        WHERE [ObjectID]=@OID AND [ID]<>@ID",
				WebProject.DataQuerier.CreateParameterCollection(
					WebProject.DataQuerier.CreateParameter("@OID", objectID),
					WebProject.DataQuerier.CreateParameter("@ID", ignoreID)
				),
				new DataCacheInformation("Page"))
			) > 0;
		}

		public bool HasOtherPagesWithSamePath(WebPage page)
		{
			return hasOtherPagesWithSamePath(page.ID, page.RootFolderName, page.FolderName, page.FileName);
		}

		public string MakePageObjectIDUnique(string objectID, int ignoreID)
		{
			if (!IsPageObjectIDInUse(objectID, ignoreID))
				return objectID;
			string objectIDCandidate = objectID;
			if (string.IsNullOrEmpty(objectIDCandidate)) return Guid.NewGuid().ToString();
			int count = 0;
			while (true)
			{
				if (count > 10) return Guid.NewGuid().ToString();
				// An underscore with a two-digit counter is used here, not the hyphen used by the
				// generators. An ID already in use becomes, for example, "name_01".
				string newObjectIDCandidate = count == 0 ? objectIDCandidate : $"{objectIDCandidate}{"_"}{count:00}";
				count++;
				if (IsPageObjectIDInUse(newObjectIDCandidate, ignoreID))
				{
					continue;
				}
				if (string.IsNullOrEmpty(newObjectIDCandidate))
					throw new NullReferenceException();
				return newObjectIDCandidate;
			}
		}

		/// <summary>
		/// Processes all descendant paths from the page hierarchy of a certain page and rewrites
		/// these paths if they contain the passed page ID and the value of the field [RootFolder]
		/// of the passed page object has changed. This is neccessary to keep the webpage hierarchy
		/// in sync with Page-RootFolderName which allows to locate pages in separate hierarchies.
		/// </summary>
		/// <param name="storeInformation">The store information.</param>
		/// <param name="pageID">The ID of the page.</param>
		public void PropagatePageFolders(StoreInformation storeInformation, int pageID)
		{
			WebPage page = WebProject.PageManager.GetPageByID(pageID);
			PropagatePageFolders(storeInformation, page);
		}

		/// <summary>
		/// Processes all descendant paths from the page hierarchy of a certain page and rewrites
		/// these paths if they contain the passed page ID and the value of the field [RootFolder]
		/// of the passed page object has changed. This is neccessary to keep the webpage hierarchy
		/// in sync with Page-RootFolderName which allows to locate pages in separate hierarchies.
		/// </summary>
		/// <param name="storeInformation">The store information.</param>
		/// <param name="page">The page.</param>
		public void PropagatePageFolders(StoreInformation storeInformation, WebPage page)
		{
			WebProjectFolder pf = page?.ProjectFolder;
			if (pf != null)
			{
				// Every direct child gets the folder path computed from this page. Only the
				// children whose stored root folder differs are stored and reported to URL
				// rewriting. There is no recursion into deeper levels here.
				foreach (WebPage childPage in page.ChildPages)
				{
					string actualCurrent = childPage.RootFolderName;
					string actualRequested = GetVirtualPageFolderPath(pf, page.RootFolderName, page.FolderName);
					if (actualCurrent != actualRequested)
					{
						childPage.RootFolderName = actualRequested;
						childPage.Store(storeInformation);
						UrlRewritingPageChangeController controller = new UrlRewritingPageChangeController(WebProject);
						controller.NotifyPageStored(childPage);
					}
				}
			}
		}

		/// <summary>
		/// Gets the distinct entered folder names.
		/// </summary>
		public string[] GetDistinctEnteredFolderNames()
		{
			DataTable table = WebProject.DataQuerier.ExecuteTable(
				@"SELECT DISTINCT [Folder]
                FROM [Page]
                WHERE [Folder] IS NOT NULL AND [Folder]<>'/'
                ORDER BY [Folder]",
				new DataCacheInformation("Page"));
			List<string> retList = new List<string>();
			if (table != null)
			{
				foreach (DataRow row in table.Rows)
				{
					string folderName;
					DBHelper.ReadField(out folderName, row["Folder"]);
					
					if (folderName != null) retList.Add(folderName);
				}
			}
			return retList.ToArray();
		}

		/// <summary>
		/// Gets the distinct entered page template names.
		/// </summary>
		public string[] GetDistinctEnteredPageTemplateNames()
		{
			DataTable table = WebProject.DataQuerier.ExecuteTable(
				@"SELECT DISTINCT [Template]
                FROM [Page]
                WHERE [Template] IS NOT NULL AND [Template]<>''
                ORDER BY [Template]",
				new DataCacheInformation("Page"));
			List<string> retList = new List<string>();
			if (table != null)
			{
				foreach (DataRow row in table.Rows)
				{
					string templateName;
					DBHelper.ReadField(out templateName, row["Template"]);
					if (templateName != null) retList.Add(templateName);
				}
			}
			return retList.ToArray();
		}

		/// <summary>Gets a value indicating whether this page is active.</summary>
		/// <value><c>true</c> if this page is active; otherwise, <c>false</c>.</value>
		public static bool IsPageActive(IWebPage page)
		{
			if (page == null)
				return false;
			return WebHelper.IsActive(page.IsActive, page.ActiveBegin, page.ActiveEnd);
		}

		public IWebPage GetVisualPageInfoByID(int pageID)
		{
			DataRow table;
			// The server-side COUNT per row is replaced by a self-join with GROUP BY for SQL
			// Server Compact. Both forms yield a ChildCount column that VisualPageInfo reads.
			if (WebProject.DataQuerier is DataSqlCeQuerier)
			{
				// Microsoft SQL Server supports computed sub queries.
				// Microsoft SQL Server CE doesn't support them, therefore we use a join operation.
				table = WebProject.DataQuerier.ExecuteRow(
					$@"SELECT {WebPageColumnHelper.JoinGroupableColumnNames("p.")}, 
                        COUNT(q.ID) AS ChildCount
                        FROM [Page] p
                        LEFT JOIN [Page] q ON q.ParentPageID = p.ID
                        WHERE p.[ID] = {pageID}
                        GROUP BY {WebPageColumnHelper.JoinGroupableColumnNames("p.")}",
					new DataCacheInformation("Page"));
			}
			else
			{
				table = WebProject.DataQuerier.ExecuteRow(
					$@"SELECT
                        p.*,
                        (
                            SELECT COUNT(*)
                            FROM [Page]
                            WHERE [Page].[ParentPageID]={pageID}
                        )
                        AS [ChildCount]
                        FROM [Page] p
                        WHERE p.[ID]={pageID}",
					new DataCacheInformation("Page"));
			}
			if (table == null)
				return null;
			VisualPageInfo retval = new VisualPageInfo(WebProject);
			retval.Load(table);
			return retval;
		}

		public IEnumerable<IWebPage> GetVisualPageInfosByParentID(int parentPageID)
		{
			DataTable table;
			if (WebProject.DataQuerier is DataSqlCeQuerier)
			{
				// Microsoft SQL Server supports computed sub queries.
				// Microsoft SQL Server CE doesn't support them, therefore we use a join operation.
				table = WebProject.DataQuerier.ExecuteTable(
					$@"SELECT {WebPageColumnHelper.JoinGroupableColumnNames("p.")}, 
                        COUNT(q.ID) AS ChildCount
                        FROM [Page] p
                        LEFT JOIN [Page] q ON q.ParentPageID = p.ID
                        WHERE p.[ParentPageID] = {parentPageID}
                        GROUP BY {WebPageColumnHelper.JoinGroupableColumnNames("p.")}
                        ORDER BY p.[Position], p.[Name]",
					new DataCacheInformation("Page"));
			}
			else
			{
				table = WebProject.DataQuerier.ExecuteTable(
					$@"SELECT
                        p.*,
                        (
                            SELECT COUNT(*)
                            FROM [Page]
                            WHERE [Page].[ParentPageID]=p.[ID]
                        )
                        AS [ChildCount]
                        FROM [Page] p
                        WHERE p.[ParentPageID]={parentPageID}
                        ORDER BY p.[Position], p.[Name]",
					new DataCacheInformation("Page"));
			}
			List<IWebPage> retval = new List<IWebPage>();
			if (table != null)
			{
				foreach (DataRow row in table.Rows)
				{
					IWebPage newPage = new VisualPageInfo(WebProject);
					newPage.Load(row);
					retval.Add(newPage);
				}
			}
			return retval;
		}

		public List<WebProjectFolderCompact> GetAllVisualPageInfoProjectFolders()
		{
			DataTable table;
			if (WebProject.DataQuerier is DataSqlCeQuerier)
			{
				// Microsoft SQL Server supports computed sub queries.
				// Microsoft SQL Server CE doesn't support them, therefore we use a join operation.
				table = WebProject.DataQuerier.ExecuteTable(
					@"SELECT p.ID, p.Name, p.Position,
                        COUNT(q.ID) AS ChildCount
                        FROM [Page] p
                        LEFT JOIN [Page] q ON q.ParentPageID = p.ID
                        WHERE p.[ParentPageID]=0 OR p.[ParentPageID] IS NULL
                        GROUP BY p.ID, p.Name, p.Position
                        ORDER BY p.[Position], p.[Name]",
					new DataCacheInformation("Page"));
			}
			else
			{
				table = WebProject.DataQuerier.ExecuteTable(
					@"SELECT
                        p.*,
                        (
                            SELECT COUNT(*)
                            FROM [Page]
                            WHERE [Page].[ParentPageID]=p.[ID]
                        )
                        AS [ChildCount]
                        FROM [Page] p
                        WHERE p.[ParentPageID]=0 OR p.[ParentPageID] IS NULL
                        ORDER BY p.[Position], p.[Name]",
					new DataCacheInformation("Page"));
			}
			List<WebProjectFolderCompact> retval = new List<WebProjectFolderCompact>();
			if (table != null)
			{
				retval.AddRange(from DataRow row in table.Rows
				                select new WebProjectFolderCompact
				                       {
					                       ID = DBHelper.ReadFieldInteger(row["ID"]),
					                       Name = DBHelper.ReadFieldString(row["Name"]),
					                       HasChildPages = DBHelper.ReadFieldInteger(row["ChildCount"]) > 0
				                       });
			}
			return retval;
		}

		/// <summary>
		/// Returns the page with the specied <paramref name="id"/> passed.
		/// </summary>
		/// <param name="id">The page ID.</param>
		public WebPage GetPageByID(int? id)
		{
			if (!id.HasValue || id <= 0)
				return null;

			string memCacheKey = MemCacheHelper.MakeKey(nameof(GetPageByID), id);
			// The in-memory cache is read and written only while rendering is active, so edits
			// outside rendering always see fresh rows. A null result is cached too, but a cached
			// null still leads to a database query.
			WebPage memCacheRet = RenderEngineState.IsRenderingActive ? WebProject.Context.CachingEnvironment?.MemCacheManager?.GetData(memCacheKey, null) as WebPage : null;
			if (memCacheRet != null)
			{
				return memCacheRet;
			}
			DataRow row = WebProject.DataQuerier.ExecuteRow(
				"SELECT * FROM [Page] WHERE [ID]=@ID",
				WebProject.DataQuerier.CreateParameterCollection(
					WebProject.DataQuerier.CreateParameter("@ID", id)
				),
				new DataCacheInformation("Page"));
			// The page is created through WebProject.PageManager, not this instance, so the owner
			// is always the project's manager.
			WebPage ret = row == null ? null : WebProject.PageManager.FactorNewPage();
			ret?.Load(row);
			if (RenderEngineState.IsRenderingActive)
			{
				WebProject.Context.CachingEnvironment?.MemCacheManager?.SetData(memCacheKey, ret);
			}
			return ret;
		}

		/// <summary>
		/// Returns the pages with the given IDs.
		/// </summary>
		/// <param name="pageIDs">The page IDs.</param>
		public IEnumerable<WebPage> GetPagesWithIDs(int[] pageIDs)
		{
			WebPageCollection retval = new WebPageCollection();
			if (pageIDs != null && pageIDs.Length > 0)
			{
				DataTable dataTable = WebProject.DataQuerier.ExecuteTable(
					"SELECT * FROM [Page] WHERE [ID] IN (" + string.Join(",", pageIDs) + ")",
					new DataCacheInformation("Page"));
				if (dataTable != null)
				{
					foreach (DataRow row in dataTable.Rows)
					{
						WebPage page = FactorNewPage();
						page.Load(row);
						retval.Add(page);
					}
				}
			}
			return retval;
		}

		/// <summary>
		/// Returns the child pages of a page.
		/// </summary>
		/// <param name="page">The page.</param>
		/// <param name="activeMode">The active mode.</param>
		/// <param name="visibilityMode">The visibility mode.</param>
		public WebPageCollection GetPageChildPages(IWebPage page, PageActiveMode activeMode, PageVisibleMode visibilityMode)
		{
			if (page == null || EmptyHelper.IsNullOrEmpty(page))
				return new WebPageCollection();

			string query = @"SELECT * FROM [Page] WHERE ";
			if (activeMode == PageActiveMode.Active)
			{
				query += @"[Active]=$(true) AND ";
			}
			if (visibilityMode == PageVisibleMode.Visible)
			{
				query += @"[Visible]=$(true) AND ";
			}
			// Only the page ID is formatted into the query. The other clauses contain no braces
			// that string.Format would read.
			query += "[ParentPageID]={0} ORDER BY [Position], [ID]";
			string finalQuery = string.Format(query, page.ID);
			WebPageCollection retval = new WebPageCollection();
			DataTable table = WebProject.DataQuerier.ExecuteTable(finalQuery,
				new DataCacheInformation("Page"));
			if (table != null)
			{
				foreach (DataRow row in table.Rows)
				{
					WebPage page1 = WebProject.PageManager.FactorNewPage();
					page1.Load(row);
					if (!page1.IsEmpty)
						retval.Add(page1);
				}
			}
			return retval;
		}

		/// <summary>
		/// Picks the three build-state column names that the dirty queries compare. Preview only
		/// gives PreviewBuildState twice and PreviewDelayedBuildState. Output only gives BuildState
		/// three times. Both flavors, or a null store information, give PreviewBuildState,
		/// BuildState and PreviewDelayedBuildState. The array always has three entries, so callers
		/// can index 0 to 2 without checking.
		/// </summary>
		private static string[] GetPageBuiltColumnName(StoreInformation? storeInformation)
		{
			string[] buildDirty = new string[3];
			int buildDirtyIndex = 0;
			if (storeInformation == null || storeInformation.OutputFlavor.HasFlag(OutputFlavor.Preview))
			{
				buildDirty[0] = "PreviewBuildState";
				buildDirty[1] = "PreviewBuildState";
				buildDirty[2] = "PreviewDelayedBuildState";
				buildDirtyIndex++;
			}
			if (storeInformation == null || storeInformation.OutputFlavor.HasFlag(OutputFlavor.Output))
			{
				if (buildDirtyIndex == 0)
				{
					buildDirty[0] = "BuildState";
					buildDirty[1] = "BuildState";
					buildDirty[2] = "BuildState";
				}
				else
				{
					buildDirty[1] = "BuildState";
				}
				buildDirtyIndex++;
			}
			// No flavor bit was matched, so no column can be named. This throws instead of
			// returning an array with null entries.
			if (buildDirtyIndex <= 0)
			{
				throw new ArgumentOutOfRangeException(nameof(storeInformation),
					string.Format(Resources.UnknownOutputConfiguration, storeInformation?.OutputFlavor));
			}
			return buildDirty;
		}

		/// <summary>
		/// Stores the page build flag.
		/// </summary>
		/// <param name="page">The page.</param>
		/// <param name="buildState">State of the build.</param>
		/// <param name="storeInformation">The store information.</param>
		public void StorePageBuildState(WebPage page, PageBuildState buildState, StoreInformation? storeInformation)
		{
			if (storeInformation == null)
				storeInformation = StoreInformation.All;
			// Each flavor bit writes its own columns. A preview write also resets the delayed
			// preview state. In read-only mode, only the in-memory page changes.
			if (storeInformation.OutputFlavor.HasFlag(OutputFlavor.Preview))
			{
				page.PreviewBuildState = buildState;
				if (this.WebProject.ReadOnlyMode != ReadOnlyMode.ReadOnly)
				{
					WebProject.DataQuerier.ExecuteNonQuery(
						$@"UPDATE [Page]
                        SET [PreviewBuildState]={(int) buildState},
                        [PreviewDelayedBuildState]={(int) buildState}
                        WHERE [ID]={page.ID}",
						new DataCacheInformation("Page"));
				}
			}
			if (storeInformation.OutputFlavor.HasFlag(OutputFlavor.Output))
			{
				page.OutputBuildState = buildState;
				if (this.WebProject.ReadOnlyMode != ReadOnlyMode.ReadOnly)
				{
					WebProject.DataQuerier.ExecuteNonQuery(
						$@"UPDATE [Page]
                        SET [BuildState]={(int) buildState}
                        WHERE [ID]={page.ID}",
						new DataCacheInformation("Page"));
				}
			}
			// The None check comes after the flags, so nothing is written before it throws.
			if (storeInformation.OutputFlavor == OutputFlavor.None)
				throw new ArgumentException();
		}

		/// <summary>
		/// Sets the page build flag.
		/// </summary>
		/// <param name="page">The page.</param>
		/// <param name="buildState">The build state.</param>
		/// <param name="storeInformation">The store information.</param>
		public void SetPageBuildState(WebPage page, PageBuildState buildState, StoreInformation? storeInformation)
		{
			if (storeInformation == null || storeInformation.OutputFlavor.HasFlag(OutputFlavor.Preview))
			{
				page.PreviewBuildState = buildState;
				page.PreviewDelayedBuildState = buildState;
			}
			if (storeInformation == null || storeInformation.OutputFlavor.HasFlag(OutputFlavor.Output))
			{
				page.OutputBuildState = buildState;
			}
			if (storeInformation != null && storeInformation.OutputFlavor == OutputFlavor.None)
				throw new ArgumentException();
		}

		/// <summary>
		/// Stores the page modify date.
		/// </summary>
		/// <param name="page">The page.</param>
		/// <param name="modifyDate">The modify date.</param>
		public void StorePageModifyDate(WebPage page, DateTime modifyDate)
		{
			page.ModifyDate = modifyDate;
			if (this.WebProject.ReadOnlyMode != ReadOnlyMode.ReadOnly)
			{
				WebProject.DataQuerier.ExecuteNonQuery(
					$@"UPDATE [Page]
			    SET [DateChanged]={WebProject.DataQuerier.FormatDateAndTime(modifyDate)}
				WHERE [ID]={page.ID}",
					new DataCacheInformation("Page"));
			}
		}

		/// <summary>
		/// Gets the output directory where the physical file would be created.
		/// </summary>
		/// <param name="page">The page.</param>
		/// <param name="layout">The layout.</param>
		/// <param name="storeInformation">The store information.</param>
		public FileInfo GetAbsolutePageOutputFilePath(WebPage page, Layout layout, StoreInformation? storeInformation)
		{
			if (page == null)
				throw new ArgumentNullException(nameof(page));
			DirectoryInfo outputPath = new FlavorManager(page.WebProject).GetOutputOrPreviewBaseFolderPath(storeInformation);
			string path = GetVirtualRelativePageOutputFilePath(page, layout);
			path = path?.Replace('/', '\\');
			return outputPath.CombineFile(path);
		}

		/// <summary>
		/// Gets the virtual output file path.
		/// </summary>
		/// <param name="page">The page.</param>
		/// <param name="layout">The layout.</param>
		/// <param name="includingFileName">if set to <c>true</c> including file name.</param>
		/// <param name="omitExtension">Omit the file extensions.</param>
		public static string GetVirtualRelativePageOutputFilePath(WebPage page, Layout layout, bool includingFileName = true, bool omitExtension = false)
		{
			if (page == null)
				return null;
			string path;
			// The order of precedence is: an empty folder name uses the root folder, an absolute
			// folder name ("/x") replaces it, and a relative one is combined with the root unless
			// the root is "/".
			if (string.IsNullOrEmpty(page.FolderName))
				path = page.RootFolderName;
			else if (page.FolderName.IndexOf('/') == 0)
				path = page.FolderName;
			else
			{
				path = "/" + page.FolderName;
				if (page.RootFolderName != "/")
					path = ZspPathHelper.CombineVirtual(page.RootFolderName, path) ?? string.Empty;
			}
			if (string.IsNullOrEmpty(path))
				path = "/";
			string fileName = includingFileName ? GetUndecoratedPageOutputFileName(page, layout, omitExtension) : string.Empty;
			// The site root becomes an empty prefix so the result is "/page.html" rather than
			// "//page.html". The final TrimEnd drops the trailing slash when no file name is
			// wanted.
			if (path == "/")
				path = string.Empty;
			path = path.TrimEnd('/');
			return (path + "/" + fileName).TrimEnd('/');
		}

		/// <summary>
		/// Gets the virtual output file path.
		/// </summary>
		/// <param name="page">The page.</param>
		/// <param name="layout">The layout.</param>
		/// <param name="storeInformation">The store information.</param>
		public ZspFileOrDirectoryInfo GetRelativePageOutputFilePath(WebPage page, Layout layout, StoreInformation? storeInformation)
		{
			FileInfo absolutePageOutputFilePath = GetAbsolutePageOutputFilePath(page, layout, storeInformation);
			DirectoryInfo webProjectAbsoluteBasePath = new FlavorManager(WebProject).GetOutputOrPreviewBaseFolderPath(storeInformation);
			// Cuts the base folder's full path plus one character for the separator from the page
			// file path. If the base folder is null, only the first character is dropped.
			string trimmedPath = absolutePageOutputFilePath.FullName.Substring((webProjectAbsoluteBasePath != null ? webProjectAbsoluteBasePath.FullName.Length : 0) + 1);
			ZspFileOrDirectoryInfo retval = new ZspFileOrDirectoryInfo(trimmedPath);
			return retval;
		}

		/// <summary>
		/// Gets the undecorated page output file name.
		/// </summary>
		/// <param name="page">The page.</param>
		/// <param name="layout">The layout.</param>
		/// <param name="omitExtension">Omit the extension.</param>
		public static string GetUndecoratedPageOutputFileName(WebPage page, Layout layout, bool omitExtension = false)
		{
			// Without a stored file name, the page ID padded to eight digits is used, for example
			// 42 gives "00000042".
			string fileName = string.IsNullOrEmpty(page?.FileName) ? page?.ID.ToString("00000000") : page.FileName;
			string fileExtension;
			if (omitExtension)
				fileExtension = string.Empty;
			else if (string.IsNullOrEmpty(page?.FileType))
			{
				var f = PageTemplateFileManager.GetPageTemplateFilePath(page, layout);
				if (string.IsNullOrEmpty(f.FullName))
				{
					fileExtension = String.Empty;
					WebPage parentPage = page?.ParentPage;
					// Walks up the parents until one has a template and takes its extension.
					// Without one, the extension comes from the second template lookup below.
					while (parentPage != null)
					{
						f = PageTemplateFileManager.GetPageTemplateFilePath(parentPage, layout);
						if (string.IsNullOrEmpty(f.FullName))
						{
							parentPage = parentPage.ParentPage;	
						}
						else
						{
							fileExtension = f.Extension;
							break;
						}
					}
					if (string.IsNullOrEmpty(fileExtension))
					{
						f = PageTemplateFileManager.GetPageTemplateFilePath(page, layout);
						fileExtension = f.Extension;
						if (string.IsNullOrEmpty(fileExtension))	
							throw new ZpRuntimeBusinessLogicException(Resources.WebPageManager_GetUndecoratedPageOutputFileName_Empty_page_file_extension_);
					}
				}
				else if (string.IsNullOrEmpty(f.FullName))
				{
					fileExtension = String.Empty;
				}
				else
				{
					fileExtension = f.Extension;
				}
			}
			else
			{
				fileExtension = page.FileType;
			}
			return fileName + fileExtension;
		}

		/// <summary>
		/// Gets the project folder by ID.
		/// </summary>
		/// <param name="id">The ID.</param>
		public WebProjectFolder GetProjectFolderByID(int id)
		{
			if (id <= 0)
				return null;
			string memCacheKey = MemCacheHelper.MakeKey(nameof(GetProjectFolderByID), id);
			WebProjectFolder memCacheRet = RenderEngineState.IsRenderingActive ? WebProject.Context.CachingEnvironment?.MemCacheManager?.GetData(memCacheKey, null) as WebProjectFolder : null;
			if (memCacheRet != null)
				return memCacheRet;
			DataRow table = WebProject.DataQuerier.ExecuteRow(
				"SELECT * FROM [Page] WHERE [ID]=@ID",
				WebProject.DataQuerier.CreateParameterCollection(
					WebProject.DataQuerier.CreateParameter("@ID", id)
				),
				new DataCacheInformation("Page"));
			WebProjectFolder ret = table == null ? null : WebProject.PageManager.FactorNewProjectFolder();
			ret?.Load(table);
			// A row that loads as an empty folder is treated as not found, and that null is also
			// the value cached.
			if (EmptyHelper.IsNullOrEmpty(ret))
			{
				ret = null;
			}
			if (RenderEngineState.IsRenderingActive)
			{
				WebProject.Context.CachingEnvironment?.MemCacheManager?.SetData(memCacheKey, ret);
			}
			return ret;
		}

		/// <summary>
		/// Checks whether a page with the specified file name exists already.
		/// </summary>
		/// <param name="ignoreID">The ID of the page to ignore.</param>
		/// <param name="pageRootFolderName">The root folder name.</param>
		/// <param name="pageFolderName">The folder name.</param>
		/// <param name="pageFileName">The file name.</param>
		private bool hasOtherPagesWithSamePath(int ignoreID, string pageRootFolderName, string pageFolderName, string pageFileName)
		{
			List<DbParameter> parameters = new List<DbParameter>();
			string rootFolder1, rootFolder2;
			// An empty root and "/" are treated as the same root. A page is matched whether its
			// column holds null or '/'.
			if (string.IsNullOrEmpty(pageRootFolderName) || pageRootFolderName == "/")
			{
				rootFolder1 = "IS NULL";
				rootFolder2 = "='/'";
			}
			else
			{
				rootFolder2 =rootFolder1="=@RootFolder";
				parameters.Add(WebProject.DataQuerier.CreateParameter("@RootFolder", pageRootFolderName));
			}
			string folder;
			if (string.IsNullOrEmpty(pageFolderName))
			{
				folder = "IS NULL";
			}
			else
			{
				folder = "=@Folder";
				parameters.Add(WebProject.DataQuerier.CreateParameter("@Folder", pageFolderName));
			}
			parameters.Add(WebProject.DataQuerier.CreateParameter("@FileName", pageFileName ?? string.Empty));
			// Only ignoreID is placed in the SQL text. The path parts are parameters or fixed IS
			// NULL and '/' tests.
			var query =
				$@"SELECT COUNT(*)
            FROM [Page]
            WHERE [ID]<>{ignoreID} AND
            ([RootFolder] {rootFolder1} OR [RootFolder] {rootFolder2}) AND
            [Folder] {folder} AND
            [FileName]=@FileName";
			return Convert.ToInt32(WebProject.DataQuerier.ExecuteValue(query,
				WebProject.DataQuerier.CreateParameterCollection(parameters.ToArray()),
				new DataCacheInformation("Page"))) > 0;
		}

		/// <summary>
		/// Gets all child page ids on all levels that are dirty.
		/// </summary>
		/// <param name="parentPageID">The parent page ID.</param>
		/// <param name="activeMode">The active mode.</param>
		/// <param name="dirtyMode">The dirty mode.</param>
		/// <param name="storeInformation">The store information. Please note: if this is null the preview variable will be taken.</param>
		private IEnumerable<int> doGetChildPageIDsDeep(int parentPageID, PageActiveMode activeMode, PageDirtyMode dirtyMode, StoreInformation? storeInformation)
		{
			DataTable table;
			if (WebProject.DataQuerier is DataSqlCeQuerier)
			{
				// Microsoft SQL Server supports computed sub queries.
				// Microsoft SQL Server CE doesn't support them, therefore we use a join operation.
				table = WebProject.DataQuerier.ExecuteTable(
					$@"SELECT 
	                    p.[ID], 
	                    p.[Active], 
	                    p.[BuildState], 
	                    p.[PreviewBuildState], 
	                    p.[PreviewDelayedBuildState], 
	                    p.[AlwaysBuild],
	                    COUNT(q.ID) AS DirtyCount
	                FROM [Page] p
	                LEFT JOIN [PageItem] q ON q.PageID = p.ID
	                WHERE 
	                    p.[ParentPageID]={parentPageID}
	                GROUP BY 
	                    p.[ID], 
	                    p.[Active], 
	                    p.[BuildState], 
	                    p.[PreviewBuildState], 
	                    p.[PreviewDelayedBuildState], 
	                    p.[AlwaysBuild]",
					new DataCacheInformation("Page", "PageItem"));
			}
			else
			{
				table = WebProject.DataQuerier.ExecuteTable(
					$@"SELECT 
                    [ID], 
                    [Active], 
                    [BuildState], 
                    [PreviewBuildState], 
                    [PreviewDelayedBuildState], 
                    [AlwaysBuild],
                    (
                        SELECT COUNT(*)
                        FROM [PageItem]
                        WHERE [PageItem].[PageID]=[Page].[ID]
                    ) AS DirtyCount
                    FROM [Page]
                    WHERE [ParentPageID]={parentPageID}",
					new DataCacheInformation("Page", "PageItem"));
			}
			if (table == null)
				return new IntCollection();
			IntCollection retval = new IntCollection();
			string[] buildDirty = GetPageBuiltColumnName(storeInformation);
			foreach (DataRow row in table.Rows)
			{
				int pageID = DBHelper.ReadFieldInteger(row["ID"]);
				// DirtyCount counts all article rows of the page, not only the always-build ones.
				// Any page that has articles therefore counts as dirty.
				int dirtyCount = DBHelper.ReadFieldInteger(row["DirtyCount"]);
				bool dirtyChildPages = DBHelper.ReadFieldBoolean(row["AlwaysBuild"]);
				bool active = DBHelper.ReadFieldBoolean(row["Active"]);
				var pb0 = (PageBuildState)DBHelper.ReadFieldInteger(row[buildDirty[0]]);
				var pb1 = (PageBuildState) DBHelper.ReadFieldInteger(row[buildDirty[1]]);
				var pb2 = (PageBuildState)DBHelper.ReadFieldInteger(row[buildDirty[2]]);

				if (activeMode == PageActiveMode.Active)
				{
					if (dirtyMode == PageDirtyMode.Dirty)
					{
						if (active)
						{
							// The recursion below runs even when this page is skipped, so dirty
							// descendants of clean or inactive pages are still collected.
							if ((pb0 == PageBuildState.Changed || pb1 == PageBuildState.Changed || pb2 == PageBuildState.Changed) || dirtyChildPages || dirtyCount > 0)
							{
								retval.Add(pageID);
							}
						}
					}
					else
					{
						if (active)
						{
							retval.Add(pageID);
						}
					}
				}
				else
				{
					if (dirtyMode == PageDirtyMode.Dirty)
					{
						if ((pb0 == PageBuildState.Changed || pb1 == PageBuildState.Changed || pb2 == PageBuildState.Changed) || dirtyChildPages || dirtyCount > 0)
						{
							retval.Add(pageID);
						}
					}
					else
					{
						retval.Add(pageID);
					}
				}
				retval.AddRange(doGetChildPageIDsDeep(pageID, activeMode, dirtyMode, storeInformation));
			}
			return retval;
		}
		
		public IntCollection GetAllInactivePageIDs()
		{
			DataTable table = WebProject.DataQuerier.ExecuteTable(
				@"SELECT [ID]
                    FROM [Page]
                    WHERE [Active]=$(false)
                    AND [ParentPageID] IS NOT NULL
                    AND [ParentPageID] <> 0
                    ",
				WebProject.DataQuerier.CreateParameterCollection(),
				new DataCacheInformation("Page"));
			IntCollection retval = new IntCollection();
			if (table != null)
			{
				foreach (DataRow row in table.Rows)
				{
					DBHelper.ReadField(out int pageID, row[0]);
					retval.Add(pageID);
				}
			}
			return retval;
		}

		/// <summary>
		/// Pushes sub page permissions down.
		/// </summary>
		/// <param name="page">The page from where the permissions are changed.</param>
		/// <param name="user">The user.</param>
		/// <param name="entail">Whether the permission is entailed.</param>
		/// <param name="storeInformation">The store information.</param>
		public void PushSubPagePermissionDown(WebPage page, WebUser user, bool entail, StoreInformation storeInformation)
		{
			if (WebProject.SettingsGeneral.UserManagementDisabled)
				return;
			WebPage prevPage = page;
			WebPage parentablePage = page?.ParentPageOrProjectFolder;
			if (parentablePage != null)
			{
				// Groups that may add sub-pages on the parent page get edit-page, edit-articles
				// and add-sub-pages rights on the new page. Groups the current user belongs to are
				// skipped.
				doPushSubPagePermissionDown(parentablePage, prevPage, user, entail, UserPagePermission.AddSubPages, UserPagePermission.EditPage | UserPagePermission.EditArticles | UserPagePermission.AddSubPages, storeInformation);
			}
		}

		/// <summary>
		/// Auto-Inherit the CumulatedEffectivePermissions made for the parent page to the current page(s).
		/// Only applies to users.
		/// </summary>
		/// <param name="parentPageToRead">The parent page. CumulatedEffectivePermissions is called for reading.</param>
		/// <param name="childPageToModify">The child page(s). CAn be null. In this case the permissions are set to the root level.</param>
		/// <param name="user">The current user.</param>
		/// <param name="entail">Whether the permission is entailed.</param>
		/// <param name="permissionToCheckFor">The preset for the child if this is AddSubPages.</param>
		/// <param name="permissionToAdd">The permission enablings which are added to the child.</param>
		/// <param name="storeInformation">The store information.</param>
		private static void doPushSubPagePermissionDown(WebPage parentPageToRead, WebPage childPageToModify,
		                                                WebUser user, bool entail, UserPagePermission permissionToCheckFor, UserPagePermission permissionToAdd, StoreInformation storeInformation)
		{
			List<WebPagePermission> permissions = parentPageToRead.CumulatedEffectivePermissions;
			if (permissions != null)
			{
				List<(WebUserGroup, bool)> sourceList = new List<(WebUserGroup, bool)>();
				foreach (WebPagePermission permission in permissions)
				{
					WebUserGroup group = permission.UserGroup;
					if (permission.Permissions.HasFlag(permissionToCheckFor))
					{
						// Only create a WebPagePermission for a group if the current user is not member
						// of that group (this avoids duplicates).
						if (user?.IsMemberOfGroup(group) == false)
						{
							sourceList.Add((group, permission.Entail));
						}
					}
				}
				foreach ((WebUserGroup group, bool entail1) in sourceList)
				{
					var effectivePermissions = group.GetCumulatedEffectivePermissionsForPage(childPageToModify);
					bool createNewPermissionEntry = true;
					foreach (WebPagePermission permission in effectivePermissions)
					{
						// An existing right that already covers the added rights and has the same
						// entail flag is left alone. If the entail flag differs, it is updated
						// only when the right belongs to this page. A right inherited from
						// elsewhere stops the search without creating a new entry.
						if (permission.Permissions.HasFlag(permissionToAdd))
						{
							if (permission.Entail == entail)
							{
								createNewPermissionEntry = false;
								break;
							}
							if (permission.PageID != childPageToModify?.ID)
							{
								break;
							}
							permission.Entail = entail;
							permission.Store(storeInformation);
							createNewPermissionEntry = false;
							break;
						}
					}
					if (createNewPermissionEntry)
					{
						WebPagePermission unsavedPermission = new WebPagePermission(childPageToModify);
						unsavedPermission.Entail = entail;
						unsavedPermission.Permissions |= permissionToAdd;
						unsavedPermission.UserGroup = group;
						unsavedPermission.Store(storeInformation);
					}
				}
			}
		}

		/// <summary>
		/// Retrieves articles of an area.
		/// </summary>
		/// <param name="page">The page.</param>
		/// <param name="areaName">The area name.</param>
		/// <param name="activeMode">Whether or not to show inactive items. An item is inactive when it is not
		/// active for the current date and time.</param>
		public List<WebArticle> GetArticles(WebPage page, string areaName, ArticleActiveMode activeMode)
		{
			List<WebArticle> retval = new List<WebArticle>();
			if (page == null || page.IsEmpty)
				return retval;
			if (string.IsNullOrEmpty(areaName))
				throw new ZpRuntimeBusinessLogicException($"Area to retrieve for page „{this}“ is NULL or empty.");
			// No semicolon must be appended to this query!!
			string b = activeMode == ArticleActiveMode.Active ? "AND [Active]=$(true)" : string.Empty;
			DataTable table = WebProject.DataQuerier.ExecuteTable(
				@"SELECT *
                    FROM [PageItem]
                    WHERE [PageID]=@ID
                    AND [Area]=@AreaName
                    " + b +
				@"
                    ORDER BY [Position], [ID]",
				WebProject.DataQuerier.CreateParameterCollection(
					WebProject.DataQuerier.CreateParameter("@ID", page.ID),
					WebProject.DataQuerier.CreateParameter("@AreaName", areaName)
				),
				new DataCacheInformation("PageItem"));
			if (table != null)
			{
				retval.AddRange(
					from WebArticle item in
						from DataRow row in table.Rows
						select WebProject.ArticleManager.CreateAndLoad(page, row)
					where activeMode == ArticleActiveMode.All || WebArticleManager.IsItemActive(item)
					select item);
			}
			return retval;
		}

		/// <summary>
		/// Retrieves articles of an area.
		/// </summary>
		/// <param name="page">The page.</param>
		/// <param name="areaName">The area name.</param>
		/// <param name="activeMode">Whether or not to show inactive items. An item is inactive when it is not
		/// active for the current date and time.</param>
		public List<WebArticle> GetOrderedArticles(WebPage page, string areaName, ArticleActiveMode activeMode)
		{
			List<WebArticle> retval = new List<WebArticle>();
			if (page == null || page.IsEmpty)
				return retval;
			if (string.IsNullOrEmpty(areaName))
				throw new ZpRuntimeBusinessLogicException("Area to retrieve for page „" + page.TitleOrName + "“ is NULL or empty.");
			string b;
			// No semicolon must be appended to this query!!
			switch (activeMode)
			{
				case ArticleActiveMode.Active:
				{
					b = "AND [PageItem].[Active]=$(true)";
					break;
				}
				case ArticleActiveMode.All:
				{
					b = "";
					break;
				}
				case ArticleActiveMode.Inactive:
				{
					b = "AND [PageItem].[Active]=$(false)";
					break;
				}
				default:
				{
					throw new ArgumentOutOfRangeException(nameof(activeMode), activeMode, null);
				}
			}
			DataTable table = WebProject.DataQuerier.ExecuteTable(
				@"SELECT [PageItem].*
                    FROM 

                    ((([PageItem]

                    LEFT OUTER JOIN [Container]
                    ON [Container].[ID] = [PageItem].[ContainerID])

                    LEFT OUTER JOIN [Paragraph]
                    ON [Paragraph].[ID] = [PageItem].[ParagraphID])

                    LEFT OUTER JOIN [ParagraphColumn]
                    ON [ParagraphColumn].[ID] = [PageItem].[ParagraphColumnID])

                    WHERE [PageItem].[PageID]=@ID
                    AND [PageItem].[Area]=@AreaName
                    " + b +
				@"

                    ORDER BY
                        [Container].[OrderPosition],
                        [Paragraph].[OrderPosition],
                        [ParagraphColumn].[OrderPosition],
                        [PageItem].[Position], [PageItem].[ID]",
				WebProject.DataQuerier.CreateParameterCollection(
					WebProject.DataQuerier.CreateParameter("@ID", page.ID),
					WebProject.DataQuerier.CreateParameter("@AreaName", areaName)
				),
				new DataCacheInformation("PageItem", "Container", "Paragraph", "ParagraphColumn"));
			if (table != null)
			{
				retval.AddRange(
					from WebArticle item in
						from DataRow row in table.Rows
						select WebProject.ArticleManager.CreateAndLoad(page, row)
					where activeMode == ArticleActiveMode.All || WebArticleManager.IsItemActive(item)
					select item);
			}
			return retval;
		}


		/// <summary>
		/// Retrieves articles of a page.
		/// </summary>
		/// <param name="page">The page.</param>
		/// <param name="activeMode">The active mode.</param>
		public List<WebArticle> GetArticles(WebPage page, PageActiveMode activeMode)
		{
			List<WebArticle> retval = new List<WebArticle>();
			if (page == null || page.IsEmpty)
				return retval;
			string b = string.Empty;
			DataTable table = WebProject.DataQuerier.ExecuteTable(
				activeMode == PageActiveMode.Active
					? $@"SELECT *
                            FROM [PageItem]
                            WHERE [PageID]={page.ID}
                            AND [Active]=$(true)
                            {b}
                            ORDER BY [Position], [ID]"
					: $@"SELECT *
                            FROM [PageItem]
                            WHERE [PageID]={page.ID}
                            {b}
                            ORDER BY [Position], [ID]",
				new DataCacheInformation("PageItem"));
			if (table != null)
			{
				retval.AddRange(
					from WebArticle item in
						from DataRow row in table.Rows
						select WebProject.ArticleManager.CreateAndLoad(page, row)
					where activeMode == PageActiveMode.All || WebArticleManager.IsItemActive(item)
					select item);
			}
			return retval;
		}

		public IEnumerable<int> GetActiveArticleIDs(int pageID)
		{
			IntCollection retval = new IntCollection();
			DataTable table = WebProject.DataQuerier.ExecuteTable(
				@"SELECT [ID]
FROM [PageItem]
WHERE [PageID]=@PageID
	AND [Active]=$(true)
ORDER BY [Position], [ID]",
				WebProject.DataQuerier.CreateParameterCollection(
					WebProject.DataQuerier.CreateParameter("@PageID", pageID)
				),
				new DataCacheInformation("PageItem"));

			if (table != null)
			{
				foreach (DataRow row in table.Rows)
				{
					DBHelper.ReadField(out int articleID, row[0]);
					retval.Add(articleID);
				}
			}
			return retval;
		}

		/// <summary>
		/// Active + Inactive
		/// </summary>
		public IEnumerable<WebPage> GetAllPagesWithNonDefaultPageTemplate()
		{
			DataTable table = WebProject.DataQuerier.ExecuteTable(
				@"SELECT *
                FROM [Page]
                WHERE [Template] IS NOT NULL AND [Template]<>''",
				new DataCacheInformation("Page"));
			WebPageCollection retval = new WebPageCollection();
			if (table != null)
			{
				foreach (DataRow row in table.Rows)
				{
					WebPage item = new WebPage(this);
					item.Load(row);
					if (!EmptyHelper.IsNullOrEmpty(item))
					{
						retval.Add(item);
					}
				}
			}
			return retval;
		}

		/// <summary>
		/// Returns all pages with validitiy (i.e. active period).
		/// </summary>
		public IEnumerable<WebPage> GetAllPagesWithValidity()
		{
			DataTable table = WebProject.DataQuerier.ExecuteTable(
				@"SELECT *
                FROM [Page]
                WHERE [ActiveBegin] IS NOT NULL OR [ActiveEnd] IS NOT NULL",
				new DataCacheInformation("Page"));
			WebPageCollection retval = new WebPageCollection();
			if (table != null)
			{
				foreach (DataRow row in table.Rows)
				{
					WebPage item = new WebPage(this);
					item.Load(row);
					if (!EmptyHelper.IsNullOrEmpty(item))
					{
						retval.Add(item);
					}
				}
			}
			return retval;
		}

		/// <summary>
		/// Returns all standard pages with the given sitemap flag.
		/// </summary>
		/// <param name="limitToPageAndChildPages">If this is passed, only pages below this point will be included.</param>
		/// <param name="filter">The filter.</param>
		/// <param name="sitemapFlag">The sitemap flag to look for.</param>
		public IEnumerable<WebPage> GetAllPagesWithSitemapFlag(WebPage limitToPageAndChildPages, PageActiveMode filter, bool sitemapFlag)
		{
			string sitemapFlagS = sitemapFlag ? "$(true)" : "$(false)";
			string query;
			DataCacheInformation dataCacheInformation;
			List<DbParameter> parameters = new List<DbParameter>();
			if (filter == PageActiveMode.Active)
			{
				query =
					$@"SELECT *
                            FROM [Page]
                            WHERE ([Page].[Type]={(int) PageType.Page}) AND [Page].[Active]=$(true)
                            AND [Page].[SitemapFlag]={sitemapFlagS}";
			}
			else
			{
				query = $@"SELECT *
                            FROM [Page]
                            WHERE ([Page].[Type]={(int) PageType.Page})
                            AND [Page].[SitemapFlag]={sitemapFlagS}";
			}
			if (!EmptyHelper.IsNullOrEmpty(limitToPageAndChildPages))
			{
				// ParentPageIDs holds hyphen-separated ancestor IDs. The page's own ID is
				// appended, and pages whose ancestor list contains that chain are matched with
				// LIKE as descendants.
				string pageIDsString = Ralvenor.VoyagerLibrary.Common.ConvertHelper.ToString(
					WebProject.DataQuerier.ExecuteValue(
						$@"SELECT [ParentPageIDs]
                                    FROM [Page]
                                    WHERE [ID]={limitToPageAndChildPages?.ID ?? 0}",
						new DataCacheInformation("Page")))
					+ "-" + (limitToPageAndChildPages?.ID ?? 0) + "-";
				query += $@" AND
                    (
                        [Page].[ID] = {limitToPageAndChildPages?.ID ?? 0} OR
                        [Page].[ID] IN
                        (
                            SELECT [Page].[ID]
                            FROM [Page]
                            WHERE [Page].[ParentPageIDs] LIKE @ParentPageIDs
                        )
                    )";
				parameters.Add(WebProject.DataQuerier.CreateParameter("@ParentPageIDs", "%" + pageIDsString + "%"));
				dataCacheInformation = new DataCacheInformation("Page");
			}
			else
			{
				dataCacheInformation = new DataCacheInformation("Page");
			}
			DataTable table = WebProject.DataQuerier.ExecuteTable(query,
				WebProject.DataQuerier.CreateParameterCollection(parameters.ToArray()),
				dataCacheInformation);
			if (table == null)
				return new WebPageCollection();
			WebPageCollection retval = new WebPageCollection();
			foreach (DataRow row in table.Rows)
			{
				WebPage item = new WebPage(this);
				item.Load(row);
				if (!EmptyHelper.IsNullOrEmpty(item))
				{
					retval.Add(item);
				}
			}
			return retval;
		}

		/// <summary>
		/// Marks the page as published.
		/// </summary>
		/// <param name="pageID">The page ID.</param>
		public void MarkPageAsPublished(int pageID)
		{
			WebPage page = GetPageByID(pageID);
			if (page != null)
			{
				page.DatePublished = DateTime.Now;
				page.StoreDynamicSettingsToDB();
			}
		}

		/// <summary>
		/// Gets the number of project folders, including invisible and inactive.
		/// </summary>
		public int ProjectFolderCount()
		{
			return WebProject.DataQuerier.ExecuteValue(
				$@"SELECT COUNT(*) FROM [Page] WHERE [Type]={(int) PageType.ProjectFolder}",
				new DataCacheInformation("Page")).ToInt32();
		}

		/// <summary>
		/// Gets all pages.
		/// </summary>
		public WebPageCollection GetAllPagesFlat(int? forProjectFolderId)
		{
			// A null or non-positive folder ID returns every page, including project folders.
			DataTable table = WebProject.DataQuerier.ExecuteTable(
				forProjectFolderId > 0
					? $@"SELECT *
FROM [Page]
WHERE [ProjectFolderID] = {forProjectFolderId.Value}
ORDER BY [Position], [ID]"
					: @"SELECT *
FROM [Page]
ORDER BY [Position], [ID]",
				new DataCacheInformation("Page"));
			WebPageCollection retval = new WebPageCollection();
			if (table != null)
			{
				foreach (DataRow row in table.Rows)
				{
					WebPage page = WebProject.PageManager.FactorNewPage();
					page.Load(row);
					if (!page.IsEmpty)
						retval.Add(page);
				}
			}
			return retval;
		}

		/// <summary>
		/// Determines whether there are any child pages.
		/// </summary>
		/// <param name="pageId">The parent Id.</param>
		/// <param name="activeMode">The active mode.</param>
		/// <param name="visibilityMode">The visibility mode.</param>
		public bool HasPageChildren(int pageId, PageActiveMode activeMode = PageActiveMode.All, PageVisibleMode visibilityMode = PageVisibleMode.All)
		{
			string query = @"SELECT COUNT(*) FROM [Page] WHERE ";
			if (activeMode == PageActiveMode.Active)
			{
				query += @"[Active]=$(true) AND ";
			}
			if (visibilityMode == PageVisibleMode.Visible)
			{
				query += @"[Visible]=$(true) AND ";
			}
			query += $@"[ParentPageID]={pageId}";
			return WebProject.DataQuerier.ExecuteValue(query,
											new DataCacheInformation("Page")).ToInt32()
										> 0;
		}
	}
}
