/*
 * Represents one row of the ChangeLog table: when an operation happened, who performed it, its
 * type, and the table name and ID it concerned. Load fills the fields from a DataRow. Store writes
 * them back through an updater that selects the row by ID, and Delete removes the row by ID.
 * CopyFrom and Clone duplicate every field, ID included.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Runtime.InteropServices;
using Zeta.EnterpriseLibrary.Data;
using Zeta.EnterpriseLibrary.Data.Base;
using Zeta.EnterpriseLibrary.Data.Caching;
using NorvoFen.RuntimeBase.Code.Model;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Entities;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.ChangeLog
{
	/// <summary>
	/// Summary description for WebChangeLogItem.
	/// </summary>
	[ComVisible(true)]
	public class WebChangeLogItem : WebEntityBase, ICloneable
	{
		/// <summary>
		/// Zero until the item is loaded or stored; IsEmpty treats any value of zero or below as an
		/// unsaved item.
		/// </summary>
		private int _id;
		private System.DateTime _dateOfOperation = System.DateTime.MinValue;
		private string _userSamName = null;
		private WebChangeLogOperationType _operationType;
		private int _tableID;
		private string _tableName = null;

		public WebChangeLogItem(WebProject webProject) : base(webProject)
		{
		}

		public override void Load(DataRow row)
		{
			base.Load(row);

			DBHelper.ReadField(out this._id, row["ID"]);
			DBHelper.ReadField(out this._dateOfOperation, row["dateOfOperation"]);
			DBHelper.ReadField(out this._userSamName, row["userSamName"]);
			DBHelper.ReadField(out this._tableID, row["tableID"]);
			DBHelper.ReadField(out this._tableName, row["tableName"]);

			string sOperationType;
			DBHelper.ReadField(out sOperationType, row["operationType"]);
			// Enum.IsDefined on a string matches names exactly, so a name in a different letter
			// case, or a numeric string such as '2', falls back to Unknown even though the
			// case-insensitive Parse below could accept it.
			if(string.IsNullOrEmpty(sOperationType) || !Enum.IsDefined(typeof(WebChangeLogOperationType), sOperationType)) {
				this._operationType = WebChangeLogOperationType.Unknown;
			}
			else {
				this._operationType = (WebChangeLogOperationType) Enum.Parse(typeof(WebChangeLogOperationType), sOperationType, true);
			}
		}

		public override void Store()
		{
			base.Store();
			using(IAdoNetUpdater updater = this.WebProject.DataQuerier.CreateUpdater()) {
				updater.Open(new DataCacheInformation("ChangeLog"), 
							string.Format(@"SELECT * 
						FROM [ChangeLog] 
						WHERE [ID]={0}", this._id));

				DataRow row = updater.CheckGetOrAddNewRow();

				Store(row);

				// _id is passed by reference so the update can assign it; Store(row) itself never
				// writes the ID column.
				updater.Update(ref this._id, "ChangeLog");
			}
		}

		/// <summary>
		/// Writes every field except the ID column.
		/// </summary>
		public override void Store(DataRow row)
		{
			base.Store(row);
			row["dateOfOperation"] = DBHelper.WriteField(this._dateOfOperation);
			row["userSamName"] = DBHelper.WriteField(this._userSamName);
			row["operationType"] = DBHelper.WriteField(this._operationType);
			row["tableID"] = DBHelper.WriteField(this._tableID);
			row["tableName"] = DBHelper.WriteField(this._tableName);
		}

		public override void Delete()
		{
			base.Delete();
			IAdoNetQuerier querier = this.WebProject.DataQuerier;
			// The ID goes in as a parameter rather than being formatted into the SQL text.
			querier.ExecuteNonQuery(@"DELETE FROM [ChangeLog] 
				WHERE [ID]=@ID", querier.CreateParameterCollection(
				this.WebProject.DataQuerier.CreateParameter("@ID", this.ID)), new DataCacheInformation("ChangeLog"));
		}

		public override void CopyFrom(DBObjectBase source)
		{
			base.CopyFrom(source);

			// A source of another type leaves this item's own fields unchanged after the base
			// copy.
			WebChangeLogItem typedSource = source as WebChangeLogItem;
			if(typedSource != null) {
				this._id = typedSource._id;
				this._dateOfOperation = typedSource._dateOfOperation;
				this._userSamName = typedSource._userSamName;
				this._operationType = typedSource._operationType;
				this._tableID = typedSource._tableID;
				this._tableName = typedSource._tableName;
			}
		}

		public override bool IsEmpty
		{
			get
			{
				return (this._id <= 0);
			}
		}

		public int ID
		{
			get
			{
				return this._id;
			}
		}

		public System.DateTime DateOfOperation
		{
			get
			{
				return this._dateOfOperation;
			}
			set
			{
				this._dateOfOperation = value;
			}
		}

		public string UserSamName
		{
			get
			{
				return this._userSamName;
			}
			set
			{
				this._userSamName = value;
			}
		}

		public WebChangeLogOperationType OperationType
		{
			get
			{
				return this._operationType;
			}
			set
			{
				this._operationType = value;
			}
		}

		public int TableID
		{
			get
			{
				return this._tableID;
			}
			set
			{
				this._tableID = value;
			}
		}

		public string TableName
		{
			get
			{
				return this._tableName;
			}
			set
			{
				this._tableName = value;
			}
		}

		/// <summary>
		/// The clone shares this item's WebProject and copies every field through CopyFrom, so it
		/// refers to the same ChangeLog row.
		/// </summary>
		public object Clone()
		{
			WebChangeLogItem clone = new WebChangeLogItem(this.WebProject);
			clone.CopyFrom(this);
			return clone;
		}
	}
}
