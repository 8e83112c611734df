using System;
using System.Data;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Entities;
using Ralvenor.EnterpriseLibrary.Common;
using Ralvenor.EnterpriseLibrary.Data;
using Ralvenor.EnterpriseLibrary.Data.Base;
using Ralvenor.EnterpriseLibrary.Data.Caching;
using NorvoFen.RuntimeBusinessLogic.Properties;

namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects.Workflow
{
	/// <summary>
	/// One entry in a workflow stack, stored in the "WorkflowStackItem" table and pointing at a
	/// workflow history item by ID.
	/// </summary>
	public class WebWorkflowStackItem : WebEntityBase, IDumpable
	{
		#region Fields (6) 

		private int _id;
		private int _workflowHistoryItemID;
		private int _orderPosition;
		private string _userDefinedInfo;

		private readonly WebWorkflowStack _owner;
		private WebWorkflowHistoryItem _cacheForWorkflowHistoryItem;

		#endregion Fields 

		#region Constructors (2) 

		/// <summary>
		/// Items made with this constructor have no owner, so Owner is null.
		/// </summary>
		public WebWorkflowStackItem(WebProject webProject) : base(webProject)
		{ }

		/// <summary>
		/// Initializes a new instance of the <see cref="WebWorkflowStackItem"/> class.
		/// </summary>
		/// <param name="owner">The owner.</param>
		public WebWorkflowStackItem(WebWorkflowStack owner) : base(owner.WebProject)
		{
			_owner = owner;
		}

		#endregion Constructors 

		#region Properties (7) 

		/// <summary>
		/// Gets a value indicating whether this instance is empty.
		/// </summary>
		/// <value><c>true</c> if this instance is empty; otherwise, <c>false</c>.</value>
		public override bool IsEmpty
		{
			get
			{
                // An ID of 0 or less means the item has not been stored yet.
                return _id <= 0; 
			}
		}

		/// <summary>
		/// Gets the ID.
		/// </summary>
		/// <value>The ID.</value>
		public int ID
		{
			get
			{
				return _id;
			}
		}

		/// <summary>
		/// Gets or sets the workflow history item ID.
		/// </summary>
		/// <value>The workflow history item ID.</value>
		public int WorkflowHistoryItemID
		{
			get
			{
				return _workflowHistoryItemID;
			}
			set
			{
				_workflowHistoryItemID = value;
				// Clears the cached item so the next read loads the history item for the new ID.
				_cacheForWorkflowHistoryItem = null;
			}
		}

		/// <summary>
		/// Gets or sets the workflow history item.
		/// </summary>
		/// <value>The workflow history item.</value>
		public WebWorkflowHistoryItem WorkflowHistoryItem
		{
			get
			{
				if (_cacheForWorkflowHistoryItem == null)
				{
					// Loaded lazily. A null result is not cached, so a missing item is looked up
					// again on each read.
					_cacheForWorkflowHistoryItem = WebProject.WorkflowManager.GetWorkflowHistoryItemByID(_workflowHistoryItemID);
				}
				return _cacheForWorkflowHistoryItem;
			}
			set
			{
				_cacheForWorkflowHistoryItem = value;

				if (value == null)
				{
					// Setting null stores ID 0, which marks the item as having no history item.
					_workflowHistoryItemID = 0;
				}
				else
				{
					_workflowHistoryItemID = value.ID;
				}
			}
		}

		/// <summary>
		/// Gets or sets the order position.
		/// </summary>
		/// <value>The order position.</value>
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
		/// Gets or sets the user defined info.
		/// </summary>
		/// <value>The user defined info.</value>
		public string UserDefinedInfo
		{
			get
			{
				return _userDefinedInfo;
			}
			set
			{
				// Limited to 250 characters, which the stored column allows. Null and empty are
				// accepted.
				if (!String.IsNullOrEmpty(value) && value.Length > 250)
				{
					throw new ArgumentException(Resources.Str_WebWorkflowStackItem_UserDefinedInfo, "value");
				}
				_userDefinedInfo = value;
			}
		}

		/// <summary>
		/// Gets the owner.
		/// </summary>
		/// <value>The owner.</value>
		public WebWorkflowStack Owner
		{
			get
			{
				return _owner;
			}
		}

		#endregion Properties 

		#region Methods (8) 

		/// <summary>
		/// Loads the specified row.
		/// </summary>
		/// <param name="row">The row.</param>
		public override void Load(DataRow row)
		{
			base.Load(row);

			DBHelper.ReadField(out _id, row["ID"]);
			DBHelper.ReadField(out _workflowHistoryItemID, row["WorkflowHistoryItemID"]);
			DBHelper.ReadField(out _orderPosition, row["Position"]);
			DBHelper.ReadField(out _userDefinedInfo, row["UserDefinedInfo"]);
		}

		/// <summary>
		/// Stores the specified row.
		/// </summary>
		/// <param name="row">The row.</param>
		public override void Store(DataRow row)
		{
			base.Store(row);

			row["ID"] = DBHelper.WriteField(_id);
			row["WorkflowHistoryItemID"] = DBHelper.WriteField(_workflowHistoryItemID);
			row["Position"] = DBHelper.WriteField(_orderPosition);
			row["UserDefinedInfo"] = DBHelper.WriteField(_userDefinedInfo);
		}

		/// <summary>
		/// Stores this instance.
		/// </summary>
		public override void Store()
		{
			base.Store();

			using (IAdoNetUpdater provider = WebProject.DataQuerier.CreateUpdater())
			{
				// An ID of 0 selects no row, so a new row is added and Update writes the generated
				// ID back into _id.
				provider.Open(new DataCacheInformation("WorkflowStackItem"), "SELECT * \r\n\t\t\t\t\t\tFROM [WorkflowStackItem] \r\n\t\t\t\t\t\tWHERE [ID]=" + _id);
				DataRow row = provider.CheckGetOrAddNewRow();
				Store(row);
				provider.Update(ref _id, "WorkflowStackItem");
			}
		}

		/// <summary>
		/// Deletes this instance.
		/// </summary>
		public override void Delete()
		{
			// The base is deleted first, then the row with this ID. An unsaved item with ID 0
			// removes no rows.
			base.Delete();

			IAdoNetParameterCollection paramCollection =
				WebProject.DataQuerier.CreateParameterCollection(
					WebProject.DataQuerier.CreateParameter("@ID", _id)
					);
			WebProject.DataQuerier.ExecuteNonQuery(@"DELETE FROM [WorkflowStackItem] 
				WHERE [ID]=@ID", paramCollection, new DataCacheInformation("WorkflowStackItem"));
		}

		/// <summary>
		/// Dumps this instance.
		/// </summary>
		/// <returns></returns>
		public string Dump()
		{
			return Dump(0, true);
		}

		/// <summary>
		/// Dumps this instance with the specified indent level.
		/// </summary>
		/// <param name="indentLevel">The indent level.</param>
		/// <param name="deep">if set to <c>true</c>, the workflow history item is dumped, too.</param>
		/// <returns></returns>
		public string Dump(int indentLevel, bool deep)
		{
			DumpBuilder builder = new DumpBuilder(indentLevel, deep, GetType());

			builder.AddLine("ID", ID);
			builder.AddLine("OrderPosition", OrderPosition);
			builder.AddLine("WorkflowHistoryItemID", _workflowHistoryItemID);
			builder.AddLine("UserDefinedInfo", _userDefinedInfo);

			if (deep)
			{
				if (WorkflowHistoryItem == null)
				{
					builder.AddLine("WorkflowHistoryItem", "null");
				}
				else
				{
					// The history item is dumped one level deeper so its lines nest under this
					// item.
					builder.AddLine("WorkflowHistoryItem", WorkflowHistoryItem.Dump(indentLevel + 1, true));
				}
			}

			return builder.ToString();
		}

		#endregion Methods
	}
}
