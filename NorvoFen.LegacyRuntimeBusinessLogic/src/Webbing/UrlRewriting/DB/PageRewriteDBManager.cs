/*
 * Stores and reads page URL rewrite records in the PageUrlRewriteInfo table, each linking a page
 * ID to an old and a new URL plus live and active flags. PageRewriteDBManager runs its queries
 * through the web project's DataQuerier, tagging each with a DataCacheInformation that names the
 * table. It turns result rows into PageRewriteInfo objects through FactorizeInfo and Load.
 * PageRewriteInfo holds one record and writes itself back through an updater that selects by its
 * ID, passing the ID by reference so the updater can set it. Queries order by ID, so the highest
 * ID counts as a page's newest rewrite.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using NorvoFen.LegacyRuntimeBase.Model;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Base;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Base;
using Ralvenor.VoyagerLibrary.Data.Caching;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.UrlRewriting.DB {
    /// <summary>
    /// Bound to one web project, whose DataQuerier runs every query issued here.
    /// </summary>
    internal sealed class PageRewriteDBManager {

        private readonly WebProject _webProject;

        public PageRewriteDBManager(WebProject webProject) {
            _webProject = webProject;
        }

        /// <summary>
        /// Removes every rewrite row of the page, not just the newest one; the integer page ID is
        /// formatted directly into the SQL text.
        /// </summary>
        public void DeleteAllRewritesForPage(int pageID) {
            _webProject.DataQuerier.ExecuteNonQuery(string.Format(@"DELETE
                    FROM [PageUrlRewriteInfo]
                    WHERE [PageID] = {0}", pageID),
                                                    new DataCacheInformation("PageUrlRewriteInfo"));
        }

        #region Nested type: PageByIDPublicMode

        /// <summary>
        /// Chooses whether lookups return all rewrites or only those whose WasLive column matches
        /// the $(true) token, which is passed to DataQuerier as written.
        /// </summary>
        public enum PageByIDPublicMode {
            All,
            OnlyPublic
        } ;

        #endregion

        /// <summary>
        /// Builds one of two queries and returns rows in ascending ID order, oldest first; an enum
        /// value outside the two members, such as (PageByIDPublicMode)5, throws before any query
        /// runs.
        /// </summary>
        public PageRewriteInfoCollection GetAllRewritesForPage(int pageID, PageByIDPublicMode publicMode) {

            string adoQuery;
            switch (publicMode) {
                case PageByIDPublicMode.All:
                    adoQuery = string.Format(@"SELECT * 
                            FROM [PageUrlRewriteInfo]
                            WHERE [PageID] = {0}
                            ORDER BY [ID]", pageID);
                    break;
                case PageByIDPublicMode.OnlyPublic:
                    adoQuery = string.Format(@"SELECT * 
                            FROM [PageUrlRewriteInfo]
                            WHERE [PageID] = {0}
                            AND [WasLive]=$(true)
                            ORDER BY [ID]", pageID);
                    break;
                default:
                    throw new ArgumentOutOfRangeException("publicMode");
            }


            // The table is converted by doGetCollectionByTable, so the caller gets a collection
            // rather than raw rows.
            DataTable dataTable = _webProject.DataQuerier.ExecuteTable(adoQuery,
                                                                       new DataCacheInformation("PageUrlRewriteInfo"));

            return doGetCollectionByTable(dataTable);
        }

        /// <summary>
        /// Same as GetAllRewritesForPage but across all pages, with the same ID ordering and the
        /// same exception for an undefined mode.
        /// </summary>
        public PageRewriteInfoCollection GetAllRewrites(PageByIDPublicMode publicMode) {
            string adoQuery;
            switch (publicMode) {
                case PageByIDPublicMode.All:
                    adoQuery = @"SELECT * 
                        FROM [PageUrlRewriteInfo]
                        ORDER BY [ID]";
                    break;
                case PageByIDPublicMode.OnlyPublic:
                    adoQuery = @"SELECT * 
                        FROM [PageUrlRewriteInfo]
                        WHERE [WasLive]=$(true)
                        ORDER BY [ID]";
                    break;
                default:
                    throw new ArgumentOutOfRangeException("publicMode");
            }


            DataTable dataTable = _webProject.DataQuerier.ExecuteTable(adoQuery,
                                                                       new DataCacheInformation("PageUrlRewriteInfo"));

            return doGetCollectionByTable(dataTable);
        }

        /// <summary>
        /// A null table yields an empty collection, never null. Each row is loaded into a fresh
        /// record, and a record that IsNullOrEmpty flags is skipped, so the result can be shorter
        /// than table.Rows.
        /// </summary>
        private PageRewriteInfoCollection doGetCollectionByTable(DataTable table) {
            PageRewriteInfoCollection collection = new PageRewriteInfoCollection();
            if (table != null) {

                foreach (DataRow tableRow in table.Rows) {
                    var info = FactorizeInfo();
                    info.Load(tableRow);

                    if (!info.IsNullOrEmpty()) {
                        collection.Add(info);
                    }
                }
            }
            return collection;
        }

        /// <summary>
        /// Returns a new, unsaved record bound to this manager's project; its ID starts at 0, so
        /// IsEmpty is true until it is loaded or stored.
        /// </summary>
        public PageRewriteInfo FactorizeInfo() {
            return new PageRewriteInfo(_webProject);
        }

        #region Nested type: PageByUrlGetMode

        /// <summary>
        /// Selects which URL column GetRewritesByUrl matches: UrlOld, UrlNew, or either one.
        /// </summary>
        public enum PageByUrlGetMode {
            Old,
            New,
            Both
        } ;

        #endregion

        /// <summary>
        /// Unlike the page-ID queries, the URL travels as a SQL parameter rather than being
        /// formatted into the text. Both binds the same URL to two parameters and uses OR, so a row
        /// matching in both columns still appears only once.
        /// </summary>
        public PageRewriteInfoCollection GetRewritesByUrl(string pageUrl, PageByUrlGetMode getMode) {
            DataTable dataTable;
            switch (getMode) {
                case PageByUrlGetMode.Old:
                    dataTable = _webProject.DataQuerier.ExecuteTable(@"SELECT * 
                            FROM [PageUrlRewriteInfo]
                            WHERE [UrlOld] = @UrlOld
                            ORDER BY [ID]",
                                                                     _webProject.DataQuerier.CreateParameterCollection(
                                                                         _webProject.DataQuerier.CreateParameter(
                                                                             "@UrlOld", pageUrl)),
                                                                     new DataCacheInformation("PageUrlRewriteInfo"));

                    break;
                case PageByUrlGetMode.New:
                    dataTable = _webProject.DataQuerier.ExecuteTable(@"SELECT * 
                            FROM [PageUrlRewriteInfo]
                            WHERE [UrlNew] = @UrlNew
                            ORDER BY [ID]",
                                                                     _webProject.DataQuerier.CreateParameterCollection(
                                                                         _webProject.DataQuerier.CreateParameter(
                                                                             "@UrlNew", pageUrl)),
                                                                     new DataCacheInformation("PageUrlRewriteInfo"));
                    break;
                case PageByUrlGetMode.Both:
                    dataTable = _webProject.DataQuerier.ExecuteTable(@"SELECT * 
                            FROM [PageUrlRewriteInfo]
                            WHERE [UrlOld] = @UrlOld
                            OR [UrlNew] = @UrlNew
                            ORDER BY [ID]",
                                                                     _webProject.DataQuerier.CreateParameterCollection(
                                                                         _webProject.DataQuerier.CreateParameter(
                                                                             "@UrlOld", pageUrl),
                                                                         _webProject.DataQuerier.CreateParameter(
                                                                             "@UrlNew", pageUrl)),
                                                                     new DataCacheInformation("PageUrlRewriteInfo"));
                    break;
                default:
                    throw new ArgumentOutOfRangeException("getMode");
            }
            return doGetCollectionByTable(dataTable);
        }

        /// <summary>
        /// Sorting by ID descending puts the newest rewrite first, and ExecuteValue reads the
        /// single UrlNew value it returns; string.Empty is passed to ConvertHelper.ToString as the
        /// fallback. page.ID is read directly, so page must not be null.
        /// </summary>
        public string GetNewestUrlForPage(WebPage page) {
            return
                ConvertHelper.ToString(
                    _webProject.DataQuerier.ExecuteValue(
                        string.Format(
                            "SELECT [UrlNew] FROM [PageUrlRewriteInfo] WHERE [PageID] = {0} ORDER BY [ID] DESC",
                            page.ID),
                        new DataCacheInformation("PageUrlRewriteInfo")), string.Empty);
        }

        /// <summary>
        /// Reads only the highest-ID row for the page and returns null both when there is no row
        /// and when the loaded record is flagged by IsNullOrEmpty.
        /// </summary>
        public PageRewriteInfo GetNewestInfoForPage(WebPage page) {
            DataRow row =
                _webProject.DataQuerier.ExecuteRow(
                    string.Format("SELECT * FROM [PageUrlRewriteInfo] WHERE [PageID] = {0} ORDER BY [ID] DESC",
                                  page.ID),
                    new DataCacheInformation("PageUrlRewriteInfo"));
            if (row == null) return null;


            PageRewriteInfo info = FactorizeInfo();
            info.Load(row);

            if (!info.IsNullOrEmpty()) {
                return info;
            }
            return null;
        }

    }

    /// <summary>
    /// One row of PageUrlRewriteInfo; the private fields mirror the table's columns, with ID keyed
    /// by _id.
    /// </summary>
    internal sealed class PageRewriteInfo : WebEntityBase {

        private int _id;
        private bool _pageActiveState;
        private int _pageID;
        private string _urlNew;
        private string _urlOld;
        private bool _wasLive;

        public PageRewriteInfo(WebProject webProject)
            : base(webProject) {
        }

        /// <summary>
        /// A record counts as empty while its ID is zero or negative, which is the state after
        /// FactorizeInfo and before a successful Store.
        /// </summary>
        public override bool IsEmpty {
            get {
                return _id <= 0;
            }
        }


        #region Public Propertys

        /// <summary>
        /// Has no setter; the ID changes only through Load or through the updater in Store.
        /// </summary>
        public int ID {
            get {
                return _id;
            }
        }

        public int PageID {
            get {
                return _pageID;
            }
            set {
                _pageID = value;
            }
        }

        public bool WasLive {
            get {
                return _wasLive;
            }
            set {
                _wasLive = value;
            }
        }

        public bool PageActiveState {
            get {
                return _pageActiveState;
            }
            set {
                _pageActiveState = value;
            }
        }

        public string UrlOld {
            get {
                return _urlOld;
            }
            set {
                _urlOld = value;
            }
        }

        public string UrlNew {
            get {
                return _urlNew;
            }
            set {
                _urlNew = value;
            }
        }


        #endregion


        /// <summary>
        /// base.Store runs first. The updater then opens a select on the current _id; for a new
        /// record, _id is 0. CheckGetOrAddNewRow supplies the row that the fields are copied into,
        /// and Update receives _id by reference so it can set it.
        /// </summary>
        public override void Store(StoreInformation storeInformation) {
            base.Store(storeInformation);

            using (IAdoNetUpdater up = WebProject.DataQuerier.CreateUpdater()) {
                up.Open(new DataCacheInformation("PageUrlRewriteInfo"),
                        string.Format(@"SELECT * 
    					FROM [PageUrlRewriteInfo] 
	    				WHERE [ID]={0}", _id));

                DataRow row = up.CheckGetOrAddNewRow();
                Store(row);

                up.Update(ref _id, "PageUrlRewriteInfo");
            }
        }

        /// <summary>
        /// Writes every column except ID, which stays under the updater's control; the row must
        /// have all five column names.
        /// </summary>
        public void Store(DataRow row) {
            row["PageID"] = DBHelper.WriteField(_pageID);
            row["WasLive"] = DBHelper.WriteField(_wasLive);
            row["PageActiveState"] = DBHelper.WriteField(_pageActiveState);
            row["UrlOld"] = DBHelper.WriteField(_urlOld);
            row["UrlNew"] = DBHelper.WriteField(_urlNew);
        }

        /// <summary>
        /// Deletes by the current _id as a parameter; it needs a stored or loaded record, since the
        /// ID of a new one is 0.
        /// </summary>
        public void Delete() {
            WebProject.DataQuerier.ExecuteNonQuery(
                @"DELETE 
    			FROM [PageUrlRewriteInfo] 
	    		WHERE [ID]=@ID",
                WebProject.DataQuerier.CreateParameterCollection(
                    WebProject.DataQuerier.CreateParameter("@ID", _id)),
                new DataCacheInformation("PageUrlRewriteInfo"));
        }

        /// <summary>
        /// Reads the same columns that Store writes, plus ID; a row lacking any of these six
        /// columns fails here, so callers must select them all, as the SELECT * queries above do.
        /// </summary>
        public override void Load(DataRow row) {
            DBHelper.ReadField(out _id, row["ID"]);
            DBHelper.ReadField(out _pageID, row["PageID"]);
            DBHelper.ReadField(out _wasLive, row["WasLive"]);
            DBHelper.ReadField(out _pageActiveState, row["PageActiveState"]);
            DBHelper.ReadField(out _urlOld, row["UrlOld"]);
            DBHelper.ReadField(out _urlNew, row["UrlNew"]);
        }

    }

    /// <summary>
    /// Plain list of rewrite records, returned by every multi-row lookup in PageRewriteDBManager.
    /// </summary>
    internal sealed class PageRewriteInfoCollection : List<PageRewriteInfo> {

        public PageRewriteInfoCollection() {
        }

        /// <summary>
        /// A null source leaves the list empty instead of throwing.
        /// </summary>
        public PageRewriteInfoCollection(IEnumerable<PageRewriteInfo> coll) {
            if (coll != null) AddRange(coll);
        }

    }
}
