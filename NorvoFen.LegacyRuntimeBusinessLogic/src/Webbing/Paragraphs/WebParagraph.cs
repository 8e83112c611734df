/*
 * Represents one paragraph on a web page. It is stored as a row in the Paragraph table with a page
 * ID, an area name, an order position and a unique store ID. Load fills the fields from a row, and
 * Store writes them back through an updater that returns the row's ID. Delete removes the
 * paragraph's columns first and then its row. Store, Delete and the order-only update run the
 * dependency manager's checks before and after, unless the StoreInformation says they are not
 * needed. Columns and page items are fetched again from the ParagraphManager on each access.
 */
using System;
using System.Data;
using System.Runtime.InteropServices;
using System.Diagnostics;
using ZetaAsync;
using NorvoFen.LegacyRuntimeBase.Model;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Base;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Dependencies;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Misc;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Common;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Base;
using Ralvenor.VoyagerLibrary.Data.Caching;
using Ralvenor.VoyagerLibrary.Data.Common;
using ICloneableExtended = Ralvenor.EnterpriseLibrary.Common.ICloneableExtended;

// ReSharper disable once CheckNamespace

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Paragraphs
{
    /// <summary>
    /// WebParagraph
    /// </summary>
    [ComVisible(true)]
    [DebuggerDisplay("ID = {_id}, order = {OrderPosition}")]
    public sealed class WebParagraph : WebEntityBase, IUniqueStoreID, IOrderPosition, ICloneableExtended, IComparable, IEquatable<WebParagraph>, IComparable<WebParagraph>, IWebParagraph
    {
        /// <summary>
        /// Names the area of the page that the paragraph belongs to; column copies take this value
        /// over.
        /// </summary>
        private string _areaName;
        /// <summary>
        /// Is 0 until Store writes a row and Update assigns the key; IsEmpty treats any value of 0
        /// or less as not stored.
        /// </summary>
        private int _id;
        private int _orderPosition;
        private int _pageID;
        /// <summary>
        /// Holds the value read by Load. Each store writes a fresh GUID to the row but does not
        /// change this field.
        /// </summary>
        private string _uniqueStoreID;

        /// <summary>
        /// WebParagraph
        /// </summary>
        /// <param name="webProject"></param>
        public WebParagraph(WebProject webProject)
            : base(webProject)
        {
        }

        /// <summary>
        /// IsEmpty
        /// </summary>
        public override bool IsEmpty
        {
            // A paragraph counts as empty until it has a positive database ID.
            get { return ID <= 0; }
        }

        /// <summary>
        /// ResetID
        /// </summary>
        public void ResetID()
        {
            // Lets a copy made with CopyFrom be stored as a new row instead of overwriting its
            // source's row.
            this._id = 0;
        }

        /// <summary>
        /// Columns
        /// </summary>
        public WebParagraphColumnCollection Columns
        {
            // Queried on every access, so it reflects the columns currently stored for this ID.
            get { return WebProject.ParagraphManager.GetParagraphColumns(ID); }
        }

        /// <summary>
        /// Page
        /// </summary>
        public WebPage Page
        {
            // Looked up by ID on every read. Setting null stores page ID 0.
            get { return WebProject.PageManager.GetPageByID(_pageID); }
            set { _pageID = value == null ? 0 : value.ID; }
        }

        /// <summary>
        /// PageID
        /// </summary>
        public int PageID
        {
            get { return this._pageID; }
            set { this._pageID = value; }
        }

        /// <summary>
        /// ID
        /// </summary>
        public int ID
        {
            get { return this._id; }
        }

        /// <summary>
        /// AreaName
        /// </summary>
        public string AreaName
        {
            get { return this._areaName; }
            set { this._areaName = value; }
        }


        /// <summary>
        /// CompareTo
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public int CompareTo(object obj)
        {
            // An argument that is not a WebParagraph becomes null and so returns -1.
            return CompareTo(obj as WebParagraph);
        }

        /// <summary>
        /// CompareTo
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public int CompareTo(WebParagraph other)
        {
            // Null sorts after this paragraph.
            if (other == null)
            {
                return -1;
            }
            // Equal IDs give 0 whatever the positions are. Different IDs are ordered by
            // OrderPosition. Example: IDs 3 and 7 at positions 1 and 2 give -1, while at equal
            // positions they give 0.
            int v = this._id.CompareTo(other._id);
            if (v == 0)
            {
                return 0;
            }
            v = this._orderPosition.CompareTo(other._orderPosition);
            return v;
        }

        /// <summary>
        /// Equals
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public bool Equals(WebParagraph other)
        {
            // Equality follows CompareTo, so it depends on both ID and order position as described
            // there.
            return CompareTo(other) == 0;
        }

        /// <summary>
        /// Unpacks the information object into the three-argument overload.
        /// </summary>
        public void StoreOrderPosition(OrderPositionStoreInformation information) => StoreOrderPosition(information.PostExecuteCallback, information.AsynchronousMode, information.UserValue);

        /// <summary>
        /// StoreOrderPosition
        /// </summary>
        /// <param name="postExecuteCallback"></param>
        /// <param name="asynchronousMode"></param>
        /// <param name="outputInformation"></param>
        public void StoreOrderPosition(
            object postExecuteCallback,
            AsynchronousMode asynchronousMode,
            object outputInformation)
        {
            // The delegate passes outputInformation on as StoreInformation. A null value, as
            // WebPageItemParagraphHelper passes, therefore runs both dependency checks.
            OrderPositionHelper.SafeStoreOrderPosition(postExecuteCallback, asynchronousMode, outputInformation, delegate
                                                                 {
                                                                     this.storeOrderPosition((StoreInformation)outputInformation);
                                                                 });
        }

        /// <summary>
        /// OrderPosition
        /// </summary>
        public int OrderPosition
        {
            get { return this._orderPosition; }
            set { this._orderPosition = value; }
        }

        /// <summary>
        /// UniqueStoreID
        /// </summary>
        public string UniqueStoreID
        {
            get { return this._uniqueStoreID; }
        }

        #region IWebParagraph Members

        int IWebParagraph.DatabaseID
        {
            // Exposes the row ID; it is 0 for a paragraph that has not been stored.
            get { return ID; }
        }

        IWebParagraphColumn[] IWebParagraph.GetColumns(PageItemRetrieveActiveMode retrieveActiveMode)
        {
            var result = new System.Collections.Generic.List<IWebParagraphColumn>();
            // Fetches the columns filtered by the active mode from the ParagraphManager on each
            // call.
            result.AddRange(this.WebProject.ParagraphManager.GetParagraphColumns(this.ID, retrieveActiveMode).ToArray());
            return result.ToArray();
        }

        #endregion

        private void storeOrderPosition(StoreInformation storeInformation)
        {
            // Only updates an existing row, so an unstored paragraph has nothing to update.
            if (this.IsEmpty)
            {
                throw new Exception("This function should only be called for non-empty objects.");
            }

            // A null storeInformation runs the checks; only a non-null one can turn them off.
            if (storeInformation == null || storeInformation.MustCheckDependencies)
            {
                WebProject.DependencyManager.CheckDependenciesPosition(this, DependencyCheckMode.BeforeStore,
                                                                       storeInformation);
            }


            using (IAdoNetUpdater updater = WebProject.DataQuerier.CreateUpdater())
            {
                // Selects this paragraph's row by its ID. Only the unique store ID and the order
                // position are changed below, so other columns keep their stored values.
                updater.Open(new DataCacheInformation("Paragraph"), String.Format(@"SELECT * FROM [Paragraph] WHERE [ID]={0}", this._id));

                DataRow row = updater.Row;

                row["UniqueStoreID"] = DBHelper.WriteField(Guid.NewGuid());
                row["OrderPosition"] = DBHelper.WriteField(this._orderPosition);

                // IdentityControl.Ignore is passed because this only updates an existing row and
                // no new ID is expected.
                updater.Update(IdentityControl.Ignore);
            }

            if (storeInformation == null || storeInformation.MustCheckDependencies)
            {
                WebProject.DependencyManager.CheckDependenciesPosition(this, DependencyCheckMode.AfterStore,
                                                                       storeInformation);
            }

        }

        /// <summary>
        /// GetPageItems
        /// </summary>
        /// <param name="retrieveActiveMode"></param>
        /// <returns></returns>
        public WebPageItemCollection GetPageItems(PageItemRetrieveActiveMode retrieveActiveMode)
        {
            // Gets the items of all this paragraph's columns from the ParagraphManager, filtered
            // by active mode.
            return WebProject.ParagraphManager.GetPageItemsForParagraph(this.ID, retrieveActiveMode);
        }


        /// <summary>
        /// Load
        /// </summary>
        /// <param name="row"></param>
        public override void Load(DataRow row)
        {
            // The base class reads its own fields first, then this class reads the paragraph
            // columns of the same row.
            base.Load(row);

            DBHelper.ReadField(out this._id, row["ID"]);
            DBHelper.ReadField(out this._uniqueStoreID, row["UniqueStoreID"]);
            DBHelper.ReadField(out this._pageID, row["PageID"]);
            DBHelper.ReadField(out this._areaName, row["AreaName"]);
            DBHelper.ReadField(out this._orderPosition, row["OrderPosition"]);
        }


        /// <summary>
        /// Store
        /// </summary>
        /// <param name="row"></param>
        /// <param name="storeInformation"></param>
        protected override void Store(DataRow row, StoreInformation storeInformation)
        {
            base.Store(row, storeInformation);

            // Every full store writes a new GUID. The ID is not written here; the updater in Store
            // handles it.
            row["UniqueStoreID"] = DBHelper.WriteField(Guid.NewGuid());
            row["PageID"] = DBHelper.WriteFieldInteger(this._pageID);
            row["AreaName"] = DBHelper.WriteField(this._areaName);
            row["OrderPosition"] = DBHelper.WriteField(this._orderPosition);
        }

        /// <summary>
        /// Store
        /// </summary>
        /// <param name="storeInformation"></param>
        public override void Store(StoreInformation storeInformation)
        {
            // A read-only project makes Store a silent no-op, with no exception and no dependency
            // checks.
            if (WebProject.IsReadOnly)
            {
                return;
            }

            base.Store(storeInformation);

            if (storeInformation == null || storeInformation.MustCheckDependencies)
            {
                WebProject.DependencyManager.CheckDependencies(this, DependencyCheckMode.BeforeStore,
                                                               storeInformation);
            }

            using (IAdoNetUpdater updater = WebProject.DataQuerier.CreateUpdater())
            {
                updater.Open(new DataCacheInformation("Paragraph"), String.Format(@"SELECT * FROM [Paragraph] WHERE [ID]={0}", this._id));

                // Gets the row to fill: the paragraph's existing row, or a new one when none
                // matches the ID.
                DataRow row = updater.CheckGetOrAddNewRow();

                Store(row, storeInformation);
                // _id is passed by ref so the updater can write the row's key back, which a newly
                // inserted paragraph needs before its columns are stored.
                updater.Update(ref this._id, "Paragraph");
            }

            if (storeInformation == null || storeInformation.MustCheckDependencies)
            {
                WebProject.DependencyManager.CheckDependencies(this, DependencyCheckMode.AfterStore,
                                                               storeInformation);
            }
        }

        /// <summary>
        /// Delete
        /// </summary>
        /// <param name="storeInformation"></param>
        public override void Delete(StoreInformation storeInformation)
        {
            // A read-only project makes Delete a silent no-op.
            if (WebProject.IsReadOnly)
            {
                return;
            }

            base.Delete(storeInformation);

            if (storeInformation == null || storeInformation.MustCheckDependencies)
            {
                WebProject.DependencyManager.CheckDependencies(this, DependencyCheckMode.BeforeDelete,
                                                               storeInformation);
            }

            // Columns are deleted with the same storeInformation before the paragraph row, so no
            // column is left pointing at a removed paragraph.
            WebParagraphColumnCollection columns = WebProject.ParagraphManager.GetParagraphColumns(ID);
            if (columns != null)
            {
                foreach (WebParagraphColumn column in columns)
                {
                    column.Delete(storeInformation);
                }
            }

            // Uses a parameter for the ID and the "Paragraph" cache information, as the updater
            // calls do.
            WebProject.DataQuerier.ExecuteNonQuery(@"DELETE FROM [Paragraph] WHERE [ID]=@ID",
                                                   WebProject.DataQuerier.CreateParameterCollection(
                                                       WebProject.DataQuerier.CreateParameter("@ID", ID)),
                                                   new DataCacheInformation("Paragraph"));


            if (storeInformation == null || storeInformation.MustCheckDependencies)
            {
                WebProject.DependencyManager.CheckDependencies(this, DependencyCheckMode.AfterDelete, storeInformation);
            }
        }

        /// <summary>
        /// CopyFrom
        /// </summary>
        /// <param name="source"></param>
        /// <param name="storeInformation"></param>
        public override void CopyFrom(WebObjectBase source, StoreInformation storeInformation)
        {
            base.CopyFrom(source, storeInformation);

            // Copying from itself stops after the base copy, so the fields are not reassigned.
            if (source == this)
            {
                return;
            }

            var obj = source as WebParagraph;
            if (obj != null)
            {
                // The ID and unique store ID are copied too, so callers that want a separate row
                // must call ResetID and ResetUnique, as ParagraphCloneController does.
                this._id = obj._id;
                this._uniqueStoreID = obj._uniqueStoreID;
                this._areaName = obj._areaName;
                this._pageID = obj._pageID;
                this._orderPosition = obj._orderPosition;
            }
        }
    }
}
