/*
 * Maps one row of the PageUrlRewriteInfo table to an entity and back, and groups such entities in
 * a list type. Load copies each column into a field. Store first runs the base store, then opens
 * an updater on the row with the current ID, fills the row and passes the ID field by reference to
 * Update. Delete removes the row by ID. An entity counts as empty until its ID is above zero.
 */
using System.Collections.Generic;
using NorvoFen.Data;
using Ralvenor.VoyagerLibrary.Data;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBase.Model;
using System.Diagnostics;
using Ralvenor.VoyagerLibrary.Data.Caching;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.UrlRewriting.DB
{
    /// <summary>
    /// The debugger shows each entity as old URL ⇒ new URL.
    /// </summary>
    [DebuggerDisplay("{_urlOld} ⇒ {_urlNew}")]
    sealed class PageRewriteInfo : WebEntityBase
    {
        int _id;
        bool _pageActiveState;
        int _pageID;
        string _urlNew;
        string _urlOld;
        bool _wasLive;

        public PageRewriteInfo(WebProject project)
            : base(project)
        {

        }

        /// <summary>
        /// True while the ID is zero or less, as for a new entity.
        /// </summary>
        public override bool IsEmpty
        {
            get
            {
                return _id <= 0;
            }
        }

        /// <summary>
        /// Read-only: only Load, or Update during Store, sets it.
        /// </summary>
        public int ID
        {
            get
            {
                return _id;
            }
        }

        public int PageID
        {
            get
            {
                return _pageID;
            }
            set
            {
                _pageID = value;
            }
        }

        /// <summary>
        /// Rows with WasLive true are the ones that the OnlyPublic queries of PageRewriteDBManager
        /// return.
        /// </summary>
        public bool WasLive
        {
            get
            {
                return _wasLive;
            }
            set
            {
                _wasLive = value;
            }
        }

        public bool PageActiveState
        {
            get
            {
                return _pageActiveState;
            }
            set
            {
                _pageActiveState = value;
            }
        }

        public string UrlOld
        {
            get
            {
                return _urlOld;
            }
            set
            {
                _urlOld = value;
            }
        }

        public string UrlNew
        {
            get
            {
                return _urlNew;
            }
            set
            {
                _urlNew = value;
            }
        }

        /// <summary>
        /// Opens the updater on the row with this entity's ID, writes the five columns and then
        /// calls Update with _id passed by reference.
        /// </summary>
        public override void Store(StoreInformation storeInformation)
        {
            base.Store(storeInformation);
            using (var upd = WebProject.DataQuerier?.CreateUpdater())
            {
                upd?.Open(new DataCacheInformation
                (
                    "PageUrlRewriteInfo"), $@"SELECT *
                    FROM [PageUrlRewriteInfo]
                    WHERE [ID]={_id}");

                var row = upd?.CheckGetOrAddNewRow();

                Store(row!);
                upd?.Update(ref _id, "PageUrlRewriteInfo");
            }
        }

        /// <summary>
        /// Writes every column except ID, each through DBHelper.WriteField.
        /// </summary>
        void Store(System.Data.DataRow row)
        {
            row["PageID"] = DBHelper.WriteField(_pageID);
            row["WasLive"] = DBHelper.WriteField(_wasLive);
            row["PageActiveState"] = DBHelper.WriteField(_pageActiveState);
            row["UrlOld"] = DBHelper.WriteField(_urlOld);
            row["UrlNew"] = DBHelper.WriteField(_urlNew);
        }

        public void Delete()
        {
            WebProject.DataQuerier?.ExecuteNonQuery(@"DELETE 
                FROM [PageUrlRewriteInfo] 
                WHERE [ID]=@ID", WebProject.DataQuerier.CreateParameterCollection(
               WebProject.DataQuerier.CreateParameter("@ID", _id)), new DataCacheInformation
               (
                   "PageUrlRewriteInfo"));
        }

        /// <summary>
        /// Reads ID and the five other columns through DBHelper.ReadField; indexing a column the
        /// row lacks throws.
        /// </summary>
        public override void Load(System.Data.DataRow row)
        {
            DBHelper.ReadField(out _id, row["ID"]);
            DBHelper.ReadField(out _pageID, row["PageID"]);
            DBHelper.ReadField(out _wasLive, row["WasLive"]);
            DBHelper.ReadField(out _pageActiveState, row["PageActiveState"]);
            DBHelper.ReadField(out _urlOld, row["UrlOld"]);
            DBHelper.ReadField(out _urlNew, row["UrlNew"]);
        }
    }

    /// <summary>
    /// List of rewrite infos that PageRewriteDBManager queries return.
    /// </summary>
    sealed class PageRewriteInfoCollection : List<PageRewriteInfo>
    {
        public PageRewriteInfoCollection()
        { }

        /// <summary>
        /// Copies the items of coll; a null coll gives an empty collection.
        /// </summary>
        public PageRewriteInfoCollection(IEnumerable<PageRewriteInfo> coll)
        {
            if (coll != null)
            {
                AddRange(coll);
            }
        }
    }
}
