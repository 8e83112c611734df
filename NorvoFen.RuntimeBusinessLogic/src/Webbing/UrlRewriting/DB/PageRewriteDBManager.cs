/*
 * Reads and deletes rows of the PageUrlRewriteInfo table through the project's DataQuerier and
 * turns the rows into PageRewriteInfo objects. Queries filter by page, by public (WasLive) state
 * or by old or new URL, and they order by ID. Every call passes a DataCacheInformation naming the
 * table. Multi-row results go through doGetCollectionByTable, which loads each row into a fresh
 * info from FactorizeInfo and drops empty ones. When the project has no DataQuerier, the
 * null-conditional calls give null tables, so the methods return empty collections, null or an
 * empty string, and deletes do nothing.
 */
using System;
using NorvoFen.Data;
using Ralvenor.VoyagerLibrary.Data;
using NorvoFen.RuntimeBase.Model;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using Ralvenor.VoyagerLibrary.Common;
using System.Data;
using Ralvenor.VoyagerLibrary.Data.Caching;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.UrlRewriting.DB
{
    sealed class PageRewriteDBManager
    {
        /// <summary>
        /// Project whose DataQuerier runs every query, and to which each created PageRewriteInfo is
        /// bound.
        /// </summary>
        WebProject _project;

        public PageRewriteDBManager(WebProject project)
        {
            _project = project;
        }

        /// <summary>
        /// Removes every rewrite row of the page; an id with no rows removes nothing. The int id is
        /// written straight into the SQL text.
        /// </summary>
        public void DeleteAllRewritesForPage(int pageID)
        {
            _project.DataQuerier?.ExecuteNonQuery($@"DELETE
                    FROM [PageUrlRewriteInfo]
                    WHERE [PageID] = {pageID}", new DataCacheInformation
        (
            "PageUrlRewriteInfo"));

        }

        /// <summary>
        /// All returns every rewrite of the page. OnlyPublic keeps only rows marked WasLive. Any
        /// other mode throws ArgumentOutOfRangeException while the arguments are evaluated, before
        /// a query runs.
        /// </summary>
        public PageRewriteInfoCollection GetAllRewritesForPage(int pageID, PageByIDPublicMode publicMode)
        {
            var table = _project.DataQuerier?.ExecuteTable(
                publicMode == PageByIDPublicMode.All 
                ? $@"SELECT * 
                            FROM [PageUrlRewriteInfo]
                            WHERE [PageID] = {pageID}
                            ORDER BY [ID]"
                    : publicMode == PageByIDPublicMode.OnlyPublic
                    ? $@"SELECT * 
                            FROM [PageUrlRewriteInfo]
                            WHERE [PageID] = {pageID}
                            AND [WasLive] = $(true)
                            ORDER BY [ID]"
                    : throw new ArgumentOutOfRangeException(nameof(publicMode)), new DataCacheInformation(
                        "PageUrlRewriteInfo"));
            // A null table yields an empty collection.
            return doGetCollectionByTable(table);
        }

        /// <summary>
        /// Same mode rules as GetAllRewritesForPage, but across all pages, in ascending ID order.
        /// </summary>
        public PageRewriteInfoCollection GetAllRewrites(PageByIDPublicMode publicMode)
        {
            var table = _project.DataQuerier?.ExecuteTable(publicMode == PageByIDPublicMode.All 
                ? 
                @"SELECT * 
                        FROM [PageUrlRewriteInfo]
                        ORDER BY [ID]" 
                :
                publicMode == PageByIDPublicMode.OnlyPublic ? 
                @"SELECT * 
                        FROM [PageUrlRewriteInfo]
                        WHERE [WasLive] = $(true)
                        ORDER BY [ID]" : throw new ArgumentOutOfRangeException(nameof(publicMode)), new DataCacheInformation
                        (
                            "PageUrlRewriteInfo"));
            return doGetCollectionByTable(table);
        }

        /// <summary>
        /// Shared conversion for all multi-row queries; it keeps the row order from the SQL.
        /// </summary>
        PageRewriteInfoCollection doGetCollectionByTable(DataTable table)
        {
            var result = new PageRewriteInfoCollection();
            if (table != null)
            {
                foreach (DataRow row in table.Rows)
                {
                    // A new info for each row, bound to the project, so rows never share state.
                    var info = FactorizeInfo();
                    info.Load(row);
                    // Infos that IsNullOrEmpty reports as empty are skipped;
                    // PageRewriteInfo.IsEmpty is true for an ID of zero or less.
                    if (!info.IsNullOrEmpty())
                    {
                        result.Add(info);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Creates an info for this project whose ID stays 0 until Load or Store sets it.
        /// </summary>
        public PageRewriteInfo FactorizeInfo()
        {
            var info = new PageRewriteInfo(_project);
            return info;
        }

        /// <summary>
        /// Old compares UrlOld, New compares UrlNew, and Both matches either column, with the same
        /// URL bound to two parameters. Any other mode throws ArgumentOutOfRangeException.
        /// </summary>
        public PageRewriteInfoCollection GetRewritesByUrl(string pageUrl, PageByUrlGetMode getMode)
        {
            // SQL CE queriers compare with LIKE and every other querier with =; the URL is passed
            // as a parameter either way. With LIKE, any % or _ in the URL acts as a wildcard.
            var searchOp = _project.DataQuerier is NorvoFen.Data.SqlCe.DataSqlCeQuerier ? "LIKE" : "=";

            var table = getMode == PageByUrlGetMode.Old ?
                _project.DataQuerier?.ExecuteTable(@"SELECT * 
                            FROM [PageUrlRewriteInfo]
                            WHERE [UrlOld] " + searchOp + @" @UrlOld
                            ORDER BY [ID]", 
                        _project.DataQuerier.CreateParameterCollection(
                            _project.DataQuerier.CreateParameter("@UrlOld", pageUrl)
                           )
                        , new DataCacheInformation(
                            "PageUrlRewriteInfo")) : getMode == PageByUrlGetMode.New ?
                            _project.DataQuerier?.ExecuteTable(@"SELECT * 
                            FROM [PageUrlRewriteInfo]
                            WHERE [UrlNew] " + searchOp + @" @UrlNew
                            ORDER BY [ID]", _project.DataQuerier.CreateParameterCollection(
                            _project.DataQuerier.CreateParameter("@UrlNew", pageUrl)
                           ),
                new DataCacheInformation(
                    "PageUrlRewriteInfo")) : getMode == PageByUrlGetMode.Both ?
                        _project.DataQuerier?.ExecuteTable($@"SELECT * 
                            FROM [PageUrlRewriteInfo]
                            WHERE [UrlOld] {searchOp} @UrlOld
                            OR [UrlNew] {searchOp} @UrlNew
                            ORDER BY [ID]", _project.DataQuerier.CreateParameterCollection(
                            _project.DataQuerier.CreateParameter("@UrlOld", pageUrl),
                            _project.DataQuerier.CreateParameter("@UrlNew", pageUrl)), new 
                            DataCacheInformation(
                                "PageUrlRewriteInfo")) : throw new ArgumentOutOfRangeException(nameof(getMode));
            return doGetCollectionByTable(table);
        }

        /// <summary>
        /// Example: rows with IDs 3 and 8 for the page give the UrlNew of row 8.
        /// </summary>
        public string GetNewestUrlForPage(WebPage page)
        {
            // Takes the value of the row with the highest ID among those matched by page ID.
            // Returns an empty string instead of null.
            return ConvertHelper.ToString(_project.DataQuerier?.ExecuteValue($"SELECT [UrlNew] FROM [PageUrlRewriteInfo] WHERE [PageID] = {page.ID} ORDER BY [ID] DESC", new DataCacheInformation(
                "PageUrlRewriteInfo")), string.Empty) ?? string.Empty;
        }

        /// <summary>
        /// Overload that looks up by the page's ID.
        /// </summary>
        public PageRewriteInfo GetNewestInfoForPage(WebPage page)
        {
            return GetNewestInfoForPage(page.ID);
        }

        /// <summary>
        /// Returns null when no row exists or the loaded info is empty; like the method above, the
        /// row with the highest ID is selected among several rows.
        /// </summary>
        public PageRewriteInfo GetNewestInfoForPage(int pageID)
        {
            // A missing querier also gives a null row, so the method then returns null.
            var row = _project.DataQuerier?.ExecuteRow($"SELECT * FROM [PageUrlRewriteInfo] WHERE [PageID] = {pageID} ORDER BY [ID] DESC", new DataCacheInformation(
                "PageUrlRewriteInfo"));

            if (row == null)
            {
                return null;
            }

            // The row is loaded into a fresh info, which counts as empty if its ID reads as zero
            // or less.
            var info = FactorizeInfo();
            info.Load(row);
            return info.IsNullOrEmpty() ? null : info;
        }

        /// <summary>
        /// Selects whether rewrites of pages not marked WasLive are included.
        /// </summary>
        public enum PageByIDPublicMode
        {
            All,
            OnlyPublic
        }

        /// <summary>
        /// Selects which URL column GetRewritesByUrl compares against.
        /// </summary>
        public enum PageByUrlGetMode
        {
            Old,
            New,
            Both
        }
    }
}
