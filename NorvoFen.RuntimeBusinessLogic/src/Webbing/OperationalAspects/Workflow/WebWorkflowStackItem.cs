using System;
using System.Data;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using Ralvenor.EnterpriseLibrary.Common;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Base;
using Ralvenor.VoyagerLibrary.Data.Caching;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Properties;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.OperationalAspects.Workflow
{
	/// <summary>
	///     One part of a target's instance workflow stack.
	/// </summary>
	/// <remarks>
	///     Workflow instance stacks always contain at least one item. Basically, the stack is used
	///     to manage 'rollback' to previous workflow instances.
	/// </remarks>
	public class WebWorkflowStackItem
		: WebEntityBase, IDumpable
	{
		private int _id;

		/// <summary>
		///     Reference to the parent stack which owns this item.
		/// </summary>
		private readonly WebWorkflowStack _owner;

		/// <summary>
		///     Internal cache to buffer the currently bound <see cref="WebWorkflowHistoryItem"/> object.
		/// </summary>
		private WebWorkflowHistoryItem _cacheForWorkflowHistoryItem;

		private int _workflowHistoryItemID;

		/// <summary>
		///     Order position inside the stack.
		/// </summary>
		/// <remarks>
		///     The field is required due to the strange sort semantics if collection items
		///     are loaded with a database DataReader or otherwise.
		/// </remarks>
		private int _orderPosition;
		private string _userDefinedInfo;
		
		/// <summary>
		/// Create a new object for the specified project.
		/// </summary>
		/// <param name="webProject">Reference to the project.</param>
		public WebWorkflowStackItem(WebProject webProject)
			:base(webProject) { }

		/// <summary>
		/// Create a new object for the specified owner.
		/// </summary>
		/// <param name="owner">Reference to the owner.</param>
		/// <exception cref="ArgumentNullException">Thrown if <paramref name="owner"/> is null.</exception>
		public WebWorkflowStackItem(WebWorkflowStack owner)
			:base(owner.WebProject)
		{
			// Kept null when the item is built from the project alone, as GetWorkflowStackItemByID
			// does, so Owner is set only through this constructor.
			_owner = owner;
		}
		
		/// <summary>
		/// Loads this object from the specified data row.
		/// </summary>
		/// <param name="row">Reference to the data row.</param>
		/// <exception cref="ArgumentNullException">Thrown if <paramref name="row"/> is null.</exception>
		public override void Load(DataRow row)
		{
			base.Load(row);
			
			// Column names here must match the ones written in Store(DataRow, ...), or a load
			// after a store returns other values.
			DBHelper.ReadField(out _id, row["ID"]);
			DBHelper.ReadField(out _workflowHistoryItemID, row["WorkflowHistoryItemID"]);
			// The database column is named "Position", not "OrderPosition".
			DBHelper.ReadField(out _orderPosition, row["Position"]);
			DBHelper.ReadField(out _userDefinedInfo, row["UserDefinedInfo"]);
		}

		/// <summary>
		/// Stores this object in the specified data row.
		/// </summary>
		/// <param name="row">Reference to the data row.</param>
		/// <param name="outputInformation">Information about where original modifications come from.</param>
		/// <exception cref="ArgumentNullException">Thrown if <paramref name="row"/> is null.</exception>
		protected override void Store(DataRow row, StoreInformation outputInformation)
		{
			base.Store(row, outputInformation);
			
			row["ID"] = DBHelper.WriteField(_id);
			row["WorkflowHistoryItemID"] = DBHelper.WriteField(_workflowHistoryItemID);
			row["Position"] = DBHelper.WriteField(_orderPosition);
			row["UserDefinedInfo"] = DBHelper.WriteField(_userDefinedInfo);
		}
		
		/// <summary>
		/// Stores this object in the database.
		/// </summary>
		/// <param name="outputInformation">Information about where original modifications come from.</param>
		public override void Store(StoreInformation outputInformation)
		{
			base.Store(outputInformation);
			
			using (IAdoNetUpdater updater = this.WebProject.DataQuerier.CreateUpdater())
			{
				// Formatting _id into the text is only safe because it is an int; with _id of 0
				// the select finds no row.
				string selectSQL =
					String.Format(
						@"SELECT * 
						FROM [WorkflowStackItem] 
						WHERE [ID]={0}", _id);
				updater.Open(new DataCacheInformation(DataCacheEntryNames.WorkflowStackItem), selectSQL);

				// For a new item (_id 0) no row matches, so a new row is added and Update inserts
				// it.
				DataRow updateRow = updater.CheckGetOrAddNewRow();
				Store(updateRow, outputInformation);
				// _id is passed by ref so the ID assigned on insert is written back; after the
				// first Store, IsEmpty turns false.
				updater.Update(ref _id, DataCacheEntryNames.WorkflowStackItem);
			}
		}

		/// <summary>
		/// Deletes this object in the database.
		/// </summary>
		/// <param name="outputInformation">Information about where original modifications come from.</param>
		public override void Delete(StoreInformation outputInformation)
		{
			base.Delete(outputInformation);

			string deleteSql =
				@"DELETE FROM [WorkflowStackItem] 
				WHERE [ID]=@ID";
			this.WebProject.DataQuerier.ExecuteNonQuery(deleteSql, this.WebProject.DataQuerier.CreateParameterCollection(
				this.WebProject.DataQuerier.CreateParameter("@ID", _id)), new DataCacheInformation(DataCacheEntryNames.WorkflowStackItem));
		}

		/// <summary>
		/// Whether this object is recognized as an empty one.
		/// </summary>
		public override bool IsEmpty
		{
			get
			{
				// Zero and negative IDs both count as empty, which is also the state before the
				// first Store.
				return _id <= 0;
			}
		}

		/// <summary>
		/// Unique ID identifying this object.
		/// </summary>
		public int ID
		{
			get { return _id; }
		}
		
		/// <summary>
		/// Unique ID identifying the database workflow history item record which is carried by this object.
		/// </summary>
		public int WorkflowHistoryItemID
		{
			get
			{
				return _workflowHistoryItemID;
			}
			set
			{
				_workflowHistoryItemID = value;
				// Clearing the cache makes the next WorkflowHistoryItem read reload by the new ID,
				// so the ID and the cached object never disagree.
				_cacheForWorkflowHistoryItem = null;
			}
		}
		
		/// <summary>
		/// Reference to the <see cref="WebWorkflowHistoryItem"/> object for which the identity key is specified
		/// by <see cref="WorkflowHistoryItemID"/>.
		/// </summary>
		public WebWorkflowHistoryItem WorkflowHistoryItem
		{
			get
			{
				if (_cacheForWorkflowHistoryItem == null)
				{
					// With an ID of 0 or less the manager returns null, so the cache stays null
					// and every read queries again.
					_cacheForWorkflowHistoryItem = WebProject.WorkflowManager.GetWorkflowHistoryItemByID(_workflowHistoryItemID);
				}
				return _cacheForWorkflowHistoryItem;
			}
			set
			{
				_cacheForWorkflowHistoryItem = value;
				// Setting null clears the ID to 0, which the manager treats as no history item.
				_workflowHistoryItemID = (value == null) ? 0 : value.ID;
			}
		}

		/// <summary>
		/// Order position value.
		/// </summary>
		/// <remarks>
		///     The value is interpreted with a sorting function only. There is no need to keep values continous
		///     or be careful in respect of non 1-step sizes.
		/// </remarks>
		public int OrderPosition
		{
			get
			{
				return _orderPosition;
			}
			set
			{
				_orderPosition = value;
			}
		}

		/// <summary>
		/// The user defined information for the workflow stack item.
		/// </summary>
		public string UserDefinedInfo
		{
			get
			{
				return _userDefinedInfo;
			}
			set
			{
				// Null and empty are accepted; 250 characters is the longest value allowed, and
				// 251 throws.
				if (!String.IsNullOrEmpty(value) && value.Length > 250)
				{
					throw new ArgumentException(Resources.Str_WebWorkflowStackItem_UserDefinedInfo, "value");
				}

				_userDefinedInfo = value;
			}
		}
		
		/// <summary>
		/// Reference to the parent stack object.
		/// </summary>
		public WebWorkflowStack Owner
		{
			get
			{
				return _owner;
			}
		}
		
		/// <summary>
		/// Create a textual dump of this object.
		/// </summary>
		public string Dump()
		{
			return Dump(0, true);
		}

		/// <summary>
		/// Create a textual description for this object.
		/// </summary>
		/// <param name="indentLevel">Indentation level</param>
		/// <param name="deep">Include objects and collections</param>
		/// <returns>String containing the text dump</returns>
		public string Dump(int indentLevel, bool deep)
		{
			DumpBuilder builder = new DumpBuilder(indentLevel, deep, this.GetType());
			builder.AddLine("ID", ID);
			builder.AddLine("OrderPosition", OrderPosition);
			
			builder.AddLine("WorkflowHistoryItemID", _workflowHistoryItemID);
			builder.AddLine("UserDefinedInfo", _userDefinedInfo);
			
			if (deep)
			{
				// Reading WorkflowHistoryItem here may load it from the database as a side effect.
				builder.AddLine("WorkflowHistoryItem", WorkflowHistoryItem == null ? "null" : WorkflowHistoryItem.Dump(indentLevel + 1, true));
			}
			
			return builder.ToString();
		}
	}
}
