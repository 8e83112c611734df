/*
 * Represents one ChangeLog table record, holding an operation's time, user name, operation type,
 * and the affected table name and record ID. Load fills the fields from a DataRow. Store selects
 * the row by ID through an updater, fills it via the protected row overload, and writes it back.
 * Delete removes the record by a parameterized ID. Clone creates a new instance over the same
 * WebProject and copies every field into it, ID included.
 */
using System;
using System.Data.Common;
using System.Data;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Caching;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using Ralvenor.EnterpriseLibrary.Common;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.ChangeLog
{
    public class WebChangeLogItem : WebEntityBase, ICloneableExtended
    {
        public WebChangeLogItem(WebProject webProject)
            : base(webProject)
        {
        }

        /// <summary>
        /// The ID is read here, but the row overload of Store never writes it. It changes only
        /// through the updater or CopyFrom.
        /// </summary>
        public override void Load(DataRow row)
        {
            base.Load(row);

            DBHelper.ReadField(out _id, row["ID"]);
            DBHelper.ReadField(out _dateOfOperation, row["dateOfOperation"]);
            DBHelper.ReadField(out _userSamName, row["userSamName"]);
            DBHelper.ReadField(out _tableID, row["tableID"]);
            DBHelper.ReadField(out _tableName, row["tableName"]);
            
            string operationType;
            DBHelper.ReadField(out operationType, row["operationType"]);
            
            // Enum.IsDefined with a string compares member names exactly. An empty value, a
            // numeric string or an unmatched name becomes Unknown.
            if (string.IsNullOrEmpty(operationType) ||
                !Enum.IsDefined(typeof(WebChangeLogOperationType), operationType))
            {
                _operationType = WebChangeLogOperationType.Unknown;
            }
            else
            {
                _operationType = (WebChangeLogOperationType)Enum.Parse(typeof(WebChangeLogOperationType),
                    operationType,
                    true);
            }
        }

        /// <summary>
        /// The base store runs first, and then this record is written to its own table.
        /// </summary>
        public override void Store(StoreInformation outputInformation)
        {
            base.Store(outputInformation);

            using (Ralvenor.VoyagerLibrary.Data.Base.IAdoNetUpdater updater = WebProject.DataQuerier.CreateUpdater())
            {
                // The query selects the row whose ID equals the current _id. CheckGetOrAddNewRow
                // supplies the row that the field writes go into.
                updater.Open(new DataCacheInformation(new[] { "ChangeLog" }),
                    string.Format(@"SELECT * 
						FROM [ChangeLog] 
						WHERE [ID]={0}",
                        _id));

                DataRow row = updater.CheckGetOrAddNewRow();

                Store(row, outputInformation);

                // _id is passed by ref, so Update can assign the record's ID. After that, IsEmpty
                // and Delete work against the stored row.
                updater.Update(ref _id, "ChangeLog");
            }
        }

        /// <summary>
        /// Writes every field except ID, which is left to the updater.
        /// </summary>
        protected override void Store(DataRow row, StoreInformation outputInformation)
        {
            base.Store(row, outputInformation);

            row["dateOfOperation"] = DBHelper.WriteField(_dateOfOperation);
            row["userSamName"] = DBHelper.WriteField(_userSamName);
            row["operationType"] = DBHelper.WriteField(_operationType);
            row["tableID"] = DBHelper.WriteField(_tableID);
            row["tableName"] = DBHelper.WriteField(_tableName);
        }

        public override void Delete(StoreInformation outputInformation)
        {
            base.Delete(outputInformation);

            // The ID is passed as a parameter, not formatted into the SQL. The
            // DataCacheInformation names the ChangeLog table, like the one in Store.
            WebProject.DataQuerier.ExecuteNonQuery(@"DELETE FROM [ChangeLog] 
				WHERE [ID]=@ID",
                WebProject.DataQuerier.CreateParameterCollection(
                    WebProject.DataQuerier.CreateParameter("@ID", ID)
                ),
                new DataCacheInformation(new[] { "ChangeLog" }));
        }

        /// <summary>
        /// Fields are copied only when the source is a WebChangeLogItem. Any other source gets just
        /// the base class copy.
        /// </summary>
        public override void CopyFrom(WebObjectBase source, StoreInformation outputInformation)
        {
            base.CopyFrom(source, outputInformation);

            var src = source as WebChangeLogItem;
            if (src != null)
            {
                // The ID is copied as well, so a copy points at the same ChangeLog record as its
                // source.
                _id = src._id;
                _dateOfOperation = src._dateOfOperation;
                _userSamName = src._userSamName;
                _operationType = src._operationType;
                _tableID = src._tableID;
                _tableName = src._tableName;
            }
        }

        /// <summary>
        /// An ID of zero or less means the item has no stored record yet.
        /// </summary>
        public override bool IsEmpty
        {
            get { return (_id <= 0); }
        }

        private int _id;
        public int ID
        {
            get { return _id; }
        }

        private DateTime _dateOfOperation;
        public DateTime DateOfOperation
        {
            get { return _dateOfOperation; }
            set { _dateOfOperation = value; }
        }

        private string _userSamName;
        public string UserSamName
        {
            get { return _userSamName; }
            set { _userSamName = value; }
        }

        private WebChangeLogOperationType _operationType;
        public WebChangeLogOperationType OperationType
        {
            get { return _operationType; }
            set { _operationType = value; }
        }

        private int _tableID;
        public int TableID
        {
            get { return _tableID; }
            set { _tableID = value; }
        }

        private string _tableName;
        public string TableName
        {
            get { return _tableName; }
            set { _tableName = value; }
        }

        #region ICloneableExtended Member

        /// <summary>
        /// Because CopyFrom copies the ID, storing the clone writes to the same row as the
        /// original.
        /// </summary>
        public object Clone(StoreInformation outputInformation)
        {
            WebChangeLogItem result = new WebChangeLogItem(WebProject);
            result.CopyFrom(this, outputInformation);
            return result;
        }

        #endregion
    }
}
