/*
 * Keeps a per-entity stack of workflow items entirely in the database, with no items held in
 * memory. Each stack row points to a history row, and a history row belongs to the inspected
 * entity through its TableID and TableName. Push stores the history item first and the stack row
 * after it, while Peek, Pop, Size, Items, HighestPosition and Clear each run a fresh query on the
 * entity's WebProject.DataQuerier. The top of the stack is the row with the highest Position, with
 * ties going to the highest ID.
 */
using System.Data;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using Ralvenor.EnterpriseLibrary.Common;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Caching;
using Ralvenor.EnterpriseLibrary.Logging;
using NorvoFen.RuntimeBase.Model;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.OperationalAspects.Workflow
{
	// used to (re)place new history items on the top of the queue
	// must be stored in database! for new html rendering process!!!
	public class WebWorkflowStack
	{
		#region General Members

		/// <summary>
		/// Its ID and TableName select the history rows of this stack, and its WebProject supplies
		/// the querier for every call.
		/// </summary>
		private readonly WebWorkflowEnabledEntityBase _inspectedObject;
		#endregion

		#region Constructors

		public WebWorkflowStack(WebWorkflowEnabledEntityBase inspectedObject)
		{
			_inspectedObject = inspectedObject;
		}

		#endregion

		#region Public Methods

		public WebWorkflowStackItem Push(WebWorkflowStackItem stackItem, StoreInformation outputInformation)
		{
			// Tying the history item to this entity before storing it is what lets the
			// TableID/TableName filters in Peek, Size and Items find it later.
			stackItem.WorkflowHistoryItem.TableID = this._inspectedObject.ID;
			stackItem.WorkflowHistoryItem.TableName = this._inspectedObject.TableName;
			stackItem.WorkflowHistoryItem.Store(outputInformation);
			// The history item must be stored first so that its ID exists here to link the stack
			// row.
			stackItem.WorkflowHistoryItemID = stackItem.WorkflowHistoryItem.ID;

			if (stackItem.IsEmpty)
			{
				// A new item goes on top: with items at positions 1, 2 and 5, it gets 6; an item
				// that is not empty keeps its OrderPosition.
				stackItem.OrderPosition = HighestPosition + 1;
			}

			LogCentral.Current.LogInfo("About to push workflow stack item.");
			LogCentral.Current.LogInfo(stackItem.Dump());

			// The stack row is stored last, once its history link and position are set.
			stackItem.Store(outputInformation);

			return stackItem;
		}

		/// <summary>
		/// Wraps a history item in a new stack item owned by this stack and copies its
		/// UserDefinedInfo; the other Push then binds the history item to this entity, stores it
		/// and sets the position.
		/// </summary>
		public WebWorkflowStackItem Push(WebWorkflowHistoryItem historyItem, StoreInformation outputInformation)
		{
			if (historyItem.IsEmpty)
			{
				historyItem.Store(outputInformation);
			}

			WebWorkflowStackItem stackItem = new WebWorkflowStackItem(this);
			stackItem.WorkflowHistoryItem = historyItem;
			stackItem.UserDefinedInfo = historyItem.UserDefinedInfo;
			return Push(stackItem, outputInformation);
		}


		public WebWorkflowStackItem Pop()
		{
			// Pop is Peek plus a delete of that row by ID; an empty stack returns null and deletes
			// nothing.
			WebWorkflowStackItem topMostItem = this.Peek();
			if (topMostItem != null)
			{
				LogCentral.Current.LogInfo("About to pop workflow stack item.");
				LogCentral.Current.LogInfo(topMostItem.Dump());
				// Only the stack row is removed; the history row stays, and the returned object
				// still holds the loaded values.
				WebProject.DataQuerier.ExecuteNonQuery(
					@"DELETE
					FROM [WorkflowStackItem]
					WHERE [ID]=@ID",
					WebProject.DataQuerier.CreateParameterCollection(
						WebProject.DataQuerier.CreateParameter("@ID", topMostItem.ID)),
					new DataCacheInformation(
						"WorkflowStackItem"));
			}
			return topMostItem;
		}

		public WebWorkflowStackItem Peek()
		{
			// Example: two rows at Position 4 with IDs 10 and 12 give ID 12; the table name is
			// passed through DBHelper.EscapeSql before being placed in the query text.
			string query =
					string.Format(
@"SELECT TOP 1 *
				FROM [WorkflowStackItem]
				WHERE [WorkflowHistoryItemID] IN
				(
					SELECT [ID]
					FROM [WorkflowHistoryItem]
					WHERE [TableID]={0} 
					AND [TableName]='{1}'
				)
				ORDER BY [Position] DESC, [ID] DESC",
				_inspectedObject.ID,
				DBHelper.EscapeSql(_inspectedObject.TableName));

			DataRow workflowStackItemRow = WebProject.DataQuerier.ExecuteRow(query, new DataCacheInformation("WorkflowStackItem", "WorkflowHistoryItem"));
			if (workflowStackItemRow == null)
			{
				return null;
			}
			WebWorkflowStackItem result = new WebWorkflowStackItem(this);
			result.Load(workflowStackItemRow);
			return result;
		}

		internal WebWorkflowStackItem GetItemByID(int id)
		{
			// Returns null for zero or negative IDs without a query; the row is found by ID alone,
			// without the entity filter, but is loaded as owned by this stack.
			if (id <= 0)
			{
				return null;
			}

			DataRow workflowStackItemRow =
				WebProject.DataQuerier.ExecuteRow(
						@"SELECT *
						FROM [WorkflowStackItem]
						WHERE [ID]=@ID",
					WebProject.DataQuerier.CreateParameterCollection(
						WebProject.DataQuerier.CreateParameter("@ID", id)),
					new DataCacheInformation("WorkflowStackItem"));
			if (workflowStackItemRow == null)
			{
				return null;
			}

			WebWorkflowStackItem result = new WebWorkflowStackItem(this);
			result.Load(workflowStackItemRow);
			return result;
		}

		public void Clear()
		{
			// Skips when EmptyHelper reports the inspected object as null or empty; otherwise it
			// deletes every stack row of this entity and leaves the history rows.
			if (!EmptyHelper.IsNullOrEmpty(this._inspectedObject))
			{
				WebProject.DataQuerier.ExecuteNonQuery(
					string.Format(
					@"DELETE
					FROM [WorkflowStackItem]
					WHERE [WorkflowHistoryItemID] IN
					(
						SELECT [ID]
						FROM [WorkflowHistoryItem]
						WHERE [TableID]={0}
						AND [TableName]='{1}'
					)",
						_inspectedObject.ID,
						 DBHelper.EscapeSql(_inspectedObject.TableName)),
					new DataCacheInformation("WorkflowHistoryItem", "WorkflowStackItem"));
			}
		}

		public static void FlushDatabaseCache(WebProject webProject)
		{
			// Static, so the cached data for both tables can be invalidated with only a project at
			// hand.
			webProject.DataQuerier.CacheManager.InvalidateData(new string[] { "WorkflowHistoryItem", "WorkflowStackItem" });
		}
		#endregion

		#region Properties

		public WebWorkflowEnabledEntityBase InspectedObject
		{
			get { return this._inspectedObject; }
		}

		/// <summary>
		/// Counts this entity's stack rows using the same history filter as Peek.
		/// </summary>
		public int Size
		{
			get
			{
				string query =
							string.Format(
@"SELECT COUNT(*)
				FROM [WorkflowStackItem]
				WHERE [WorkflowHistoryItemID] IN
				(
					SELECT [ID]
					FROM [WorkflowHistoryItem]
					WHERE [TableID]={0}
					AND [TableName]='{1}'
				)",
						_inspectedObject.ID,
						DBHelper.EscapeSql(_inspectedObject.TableName));

				int result = ConvertHelper.ToInt32(
					WebProject.DataQuerier.ExecuteValue(
						query,
						new DataCacheInformation("WorkflowStackItem", "WorkflowHistoryItem")));

				return result;
			}
		}

		public WebWorkflowStackItem[] Items
		{
			get
			{
				// Returns null for a null or empty entity or a null table; no rows give an empty
				// array.
				if (EmptyHelper.IsNullOrEmpty(this._inspectedObject))
				{
					return null;
				}

				DataTable workflowStackItemsTable =
					WebProject.DataQuerier.ExecuteTable(
							string.Format(
								@"SELECT *
							FROM [WorkflowStackItem]
							WHERE [WorkflowHistoryItemID] IN
							(
								SELECT [ID]
								FROM [WorkflowHistoryItem]
								WHERE [TableID]={0}
								AND [TableName]='{1}'
							)
							ORDER BY [Position] DESC, [ID] DESC",
							_inspectedObject.ID,
							 DBHelper.EscapeSql(_inspectedObject.TableName)),
						new DataCacheInformation(
							"WorkflowHistoryItem", "WorkflowStackItem"));

				if (workflowStackItemsTable == null)
				{
					return null;
				}

				// Rows arrive top first, in the same order Peek uses, so element 0 matches Peek.
				System.Collections.Generic.List<WebWorkflowStackItem> result =
					new System.Collections.Generic.List<WebWorkflowStackItem>();
				foreach (DataRow row in workflowStackItemsTable.Rows)
				{
					WebWorkflowStackItem item = new WebWorkflowStackItem(this);
					item.Load(row);
					result.Add(item);
				}
				return result.ToArray();
			}
		}

		public int HighestPosition
		{
			get
			{
				// Largest Position among this entity's stack rows, read fresh on each access; Push
				// adds one to it.
				int result = ConvertHelper.ToInt32(
					WebProject.DataQuerier.ExecuteValue(
							string.Format(
							@"SELECT MAX([Position])
							FROM [WorkflowStackItem]
							WHERE [WorkflowHistoryItemID] IN
							(
								SELECT [ID]
								FROM [WorkflowHistoryItem]
								WHERE [TableID]={0}
								AND [TableName]='{1}'
							)",
							_inspectedObject.ID,
							DBHelper.EscapeSql(_inspectedObject.TableName)),
						new DataCacheInformation("WorkflowStackItem", "WorkflowHistoryItem")));

				return result;
			}
		}

		public WebProject WebProject
		{
			// Follows the inspected object, so every query goes to that entity's project.
			get { return this._inspectedObject.WebProject;  }
		}


		#endregion
	}
}
