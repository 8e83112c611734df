/*
 * Treats WorkflowStackItem rows as a stack per workflow-enabled entity, where an item belongs to
 * the entity through its WorkflowHistoryItem's TableID and TableName. Push stores the history item
 * and links the stack item to it. For a new item, Push places it one above the current highest
 * Position. Peek and Pop read the top by Position and then ID, and Pop deletes that row. Nothing
 * is held in memory beyond the inspected entity, so every query goes to the project's DataQuerier.
 */
using System.Collections.Generic;
using System.Data;
using Zeta.EnterpriseLibrary;
using Zeta.EnterpriseLibrary.Common;
using Zeta.EnterpriseLibrary.Data;
using Zeta.EnterpriseLibrary.Data.Caching;
using Zeta.EnterpriseLibrary.Logging;
using NorvoFen.RuntimeBase.Code.Model;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects.Workflow
{
	public class WebWorkflowStack
	{
		#region Fields
		private readonly WebWorkflowEnabledEntityBase _inspectedObject;
		#endregion
		public WebWorkflowStack(WebWorkflowEnabledEntityBase inspectedObject)
		{
			this._inspectedObject = inspectedObject;
		}

		#region Methods
		public WebWorkflowStackItem Push(WebWorkflowStackItem stackItem)
		{
			// Push history item first (if necessary).
			stackItem.WorkflowHistoryItem.TableID = this._inspectedObject.ID;
			stackItem.WorkflowHistoryItem.TableName = this._inspectedObject.TableName;
			// The history item is stamped with the entity and stored first, so its ID exists
			// before the stack item points at it and the stack queries, which filter through the
			// history table, can find the item.
			stackItem.WorkflowHistoryItem.Store();

			// Set history item ID (if not set already).
			stackItem.WorkflowHistoryItemID = stackItem.WorkflowHistoryItem.ID;
			// Only an item reporting IsEmpty gets a new position, for example a highest Position
			// of 3 gives 4; otherwise its existing OrderPosition is kept.
			if (stackItem.IsEmpty)
			{
				// Attach to wokflow on top.
				stackItem.OrderPosition = this.HighestPosition + 1;
			}

			// Log stack item push.
			LogCentral.Current.LogInfo(@"About to push workflow stack item.");
			LogCentral.Current.LogInfo(stackItem.Dump());

			// Store stack item.
			stackItem.Store();

			// Done pushing.
			return stackItem;
		}

		public WebWorkflowStackItem Push(WebWorkflowHistoryItem historyItem)
		{
			// Save history item.
			if (historyItem.IsEmpty)
			{
				historyItem.Store();
			}

			// Create a workflow stack item.
			var stackItem = new WebWorkflowStackItem(this)
			{
				WorkflowHistoryItem = historyItem,
				UserDefinedInfo = historyItem.UserDefinedInfo
			};

			// Done.
			return this.Push(stackItem);
		}

		public WebWorkflowStackItem Pop()
		{
			// The top is read through Peek and that row is deleted by its ID; an empty stack
			// returns null and deletes nothing.
			WebWorkflowStackItem result = this.Peek();

			if (result != null)
			{
				// Log stack item pop.
				LogCentral.Current.LogInfo(@"About to pop workflow stack item.");
				LogCentral.Current.LogInfo(result.Dump());

				// Remove stack item.
				this.WebProject.DataQuerier.ExecuteNonQuery(@"DELETE
					FROM [WorkflowStackItem]
					WHERE [ID]=@ID", this.WebProject.DataQuerier.CreateParameterCollection(this.WebProject.DataQuerier.CreateParameter(@"@ID", result.ID)), new DataCacheInformation("WorkflowStackItem"));
			}

			// Done.
			return result;
		}

		public WebWorkflowStackItem Peek()
		{
			// The top is the highest Position; rows with equal positions are decided by the higher
			// ID.
			DataRow dr = this.WebProject.DataQuerier.ExecuteRow(@"SELECT TOP 1 *
				FROM [WorkflowStackItem]
				WHERE [WorkflowHistoryItemID] IN
				(
					SELECT [ID]
					FROM [WorkflowHistoryItem]
					WHERE [TableID]=@TableID 
					AND [TableName]=@TableName
				)
				ORDER BY [Position] DESC, [ID] DESC", this.WebProject.DataQuerier.CreateParameterCollection(this.WebProject.DataQuerier.CreateParameter(@"@TableID", this._inspectedObject.ID), this.WebProject.DataQuerier.CreateParameter(@"@TableName", this._inspectedObject.TableName)), new DataCacheInformation("WorkflowStackItem", "WorkflowHistoryItem"));
			if (dr == null)
			{
				return null;
			}
			var result = new WebWorkflowStackItem(this);

			result.Load(dr);

			return result;
		}

		internal WebWorkflowStackItem GetItemByID(int id)
		{
			// IDs of zero or less return null without querying; the lookup is by ID alone and is
			// not limited to this entity.
			if (id <= 0)
			{
				return null;
			}

			DataRow dr = this.WebProject.DataQuerier.ExecuteRow(@"SELECT *
						FROM [WorkflowStackItem]
						WHERE [ID]=@ID", this.WebProject.DataQuerier.CreateParameterCollection(this.WebProject.DataQuerier.CreateParameter(@"@ID", id)), new DataCacheInformation("WorkflowStackItem"));
			if (dr == null)
			{
				return null;
			}
			var result = new WebWorkflowStackItem(this);

			result.Load(dr);

			return result;
		}

		public void Clear()
		{
			// Clear stack.
			if (!DBObjectBase.IsNullOrEmpty(this._inspectedObject))
			{
				this.WebProject.DataQuerier.ExecuteNonQuery(@"DELETE
					FROM [WorkflowStackItem]
					WHERE [WorkflowHistoryItemID] IN
					(
						SELECT [ID]
						FROM [WorkflowHistoryItem]
						WHERE [TableID]=@TableID
						AND [TableName]=@TableName
					)", this.WebProject.DataQuerier.CreateParameterCollection(this.WebProject.DataQuerier.CreateParameter(@"@TableID", this.InspectedObject.ID), this.WebProject.DataQuerier.CreateParameter(@"@TableName", this.InspectedObject.TableName)), new DataCacheInformation("WorkflowHistoryItem", "WorkflowStackItem"));
			}
		}
		public static void FlushDatabaseCache()
		{
			// Delegates to WebWorkflowHistory, whose flush invalidates both workflow tables.
			WebWorkflowHistory.FlushDatabaseCache();
		}
		#endregion

		#region Properties
		public WebWorkflowEnabledEntityBase InspectedObject
		{
			get
			{ 
				return this._inspectedObject;
			}
		}

		public int Size
		{
			get
			{
				int result = ConvertHelper.ToInt32(this.WebProject.DataQuerier.ExecuteValue(@"SELECT COUNT(*)
								FROM [WorkflowStackItem]
								WHERE [WorkflowHistoryItemID] IN
								(
									SELECT [ID]
									FROM [WorkflowHistoryItem]
									WHERE [TableID]=@TableID
									AND [TableName]=@TableName
								)", this.WebProject.DataQuerier.CreateParameterCollection(this.WebProject.DataQuerier.CreateParameter(@"@TableID", this._inspectedObject.ID), this.WebProject.DataQuerier.CreateParameter(@"@TableName", this._inspectedObject.TableName)), new DataCacheInformation("WorkflowStackItem", "WorkflowHistoryItem")));

				return result;
			}
		}

		public WebWorkflowStackItem[] Items
		{
			get
			{
				// Returns items top first, in the same order Peek uses; null for a null or empty
				// entity or when no table comes back.
				if (DBObjectBase.IsNullOrEmpty(this._inspectedObject))
				{
					return null;
				}

				DataTable dt = this.WebProject.DataQuerier.ExecuteTable(@"SELECT *
							FROM [WorkflowStackItem]
							WHERE [WorkflowHistoryItemID] IN
							(
								SELECT [ID]
								FROM [WorkflowHistoryItem]
								WHERE [TableID]=@TableID
								AND [TableName]=@TableName
							)
							ORDER BY [Position] DESC, [ID] DESC", this.WebProject.DataQuerier.CreateParameterCollection(this.WebProject.DataQuerier.CreateParameter(@"@TableID", this._inspectedObject.ID), this.WebProject.DataQuerier.CreateParameter(@"@TableName", this._inspectedObject.TableName)), new DataCacheInformation("WorkflowHistoryItem", "WorkflowStackItem"));
				if (dt == null)
				{
					return null;
				}
				var result = new List<WebWorkflowStackItem>();

				foreach (DataRow dr in dt.Rows)
				{
					var item = new WebWorkflowStackItem(this);

					item.Load(dr);
					result.Add(item);
				}

				return result.ToArray();
			}
		}

		public int HighestPosition
		{
			get
			{
				// Takes the MAX over this entity's stack rows only; Push adds one to it for new
				// items.
				int result = ConvertHelper.ToInt32(this.WebProject.DataQuerier.ExecuteValue(@"SELECT MAX([Position])
								FROM [WorkflowStackItem]
								WHERE [WorkflowHistoryItemID] IN
								(
									SELECT [ID]
									FROM [WorkflowHistoryItem]
									WHERE [TableID]=@TableID
									AND [TableName]=@TableName
								)", this.WebProject.DataQuerier.CreateParameterCollection(this.WebProject.DataQuerier.CreateParameter(@"@TableID", this._inspectedObject.ID), this.WebProject.DataQuerier.CreateParameter(@"@TableName", this._inspectedObject.TableName)), new DataCacheInformation("WorkflowStackItem", "WorkflowHistoryItem")));

				return result;
			}
		}

		public WebProject WebProject
		{
			get
			{
				return this._inspectedObject.WebProject;
			}
		}
		#endregion
	}
}
