/*
 * Reads and deletes the WorkflowHistoryItem rows of one workflow-enabled entity, matched by that
 * entity's ID and TableName. Add stamps a history item with the entity before storing it, and
 * Items and LatestItem read the rows back ordered by ID. Stack rows in WorkflowStackItem point at
 * these rows, which is why the static cache flush invalidates both tables together.
 */
using System.Collections.Generic;
using System.Data;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using Ralvenor.VoyagerLibrary.Data.Caching;
using NorvoFen.RuntimeBase.Model;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.OperationalAspects.Workflow
{
	public class WebWorkflowHistory
	{
		#region Fields
		private readonly WebWorkflowEnabledEntityBase _inspectedObject;
		#endregion
		public WebWorkflowHistory(WebWorkflowEnabledEntityBase inspectedObject)
		{
			this._inspectedObject = inspectedObject;
		}

		#region Methods
		internal void Add(WebWorkflowHistoryItem hitem, StoreInformation outputInformation)
		{
			// Stamped here so Items and LatestItem, which filter by the same two columns, will
			// return the item.
			hitem.TableID = this.InspectedObject.ID;
			hitem.TableName = this.InspectedObject.TableName;
			hitem.Store(outputInformation);
		}

		internal WebWorkflowHistoryItem GetItemByID(int id)
		{
			// IDs of zero or less return null; the lookup is by ID alone and is not limited to
			// this entity.
			if (id <= 0)
			{
				return null;
			}

			DataRow dr = this.WebProject.DataQuerier.ExecuteRow(@"SELECT *
					FROM [WorkflowHistoryItem]
					WHERE [ID]=@ID", this.WebProject.DataQuerier.CreateParameterCollection(this.WebProject.DataQuerier.CreateParameter(@"@ID", id)), new DataCacheInformation("WorkflowHistoryItem"));
			if (dr == null)
			{
				return null;
			}
			var result = new WebWorkflowHistoryItem(this);

			result.Load(dr);

			return result;
		}

		public void Clear()
		{
			// Deletes only history rows; clear the entity's WebWorkflowStack first, since its
			// queries find stack rows through these history rows.
			if (!EmptyHelper.IsNullOrEmpty(this._inspectedObject))
			{
				this.WebProject.DataQuerier.ExecuteNonQuery(@"DELETE
					FROM [WorkflowHistoryItem]
					WHERE [TableID]=@TableID 
					AND [TableName]=@TableName", this.WebProject.DataQuerier.CreateParameterCollection(this.WebProject.DataQuerier.CreateParameter(@"@TableID", this._inspectedObject.ID), this.WebProject.DataQuerier.CreateParameter(@"@TableName", this._inspectedObject.TableName)), new DataCacheInformation("WorkflowHistoryItem"));
			}
		}
		public static void FlushDatabaseCache(WebProject webProject)
		{
			// Static and tied to a project, so cached data for both tables is invalidated for
			// every entity in that project at once.
			webProject.DataQuerier.CacheManager.InvalidateData(new string[] { "WorkflowHistoryItem", "WorkflowStackItem" });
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

		public WebWorkflowHistoryItem[] Items
		{
			get
			{
				if (EmptyHelper.IsNullOrEmpty(this._inspectedObject))
				{
					return null;
				}

				// Ascending ID order, so the last element has the same ID that LatestItem returns.
				DataTable dt = this.WebProject.DataQuerier.ExecuteTable(@"SELECT *
						FROM [WorkflowHistoryItem]
						WHERE [TableID]=@TableID 
						AND [TableName]=@TableName
						ORDER BY [ID]", this.WebProject.DataQuerier.CreateParameterCollection(this.WebProject.DataQuerier.CreateParameter(@"@TableID", this._inspectedObject.ID), this.WebProject.DataQuerier.CreateParameter(@"@TableName", this._inspectedObject.TableName)), new DataCacheInformation("WorkflowHistoryItem"));
				if (dt == null)
				{
					return null;
				}
				var result = new List<WebWorkflowHistoryItem>();

				foreach (DataRow dr in dt.Rows)
				{
					var item = new WebWorkflowHistoryItem(this);

					item.Load(dr);
					result.Add(item);
				}

				return result.ToArray();
			}
		}

		public WebWorkflowHistoryItem LatestItem
		{
			get
			{
				// A null or empty entity, or no matching rows, yields null.
				if (EmptyHelper.IsNullOrEmpty(this._inspectedObject))
				{
					return null;
				}

				DataRow dr = this.WebProject.DataQuerier.ExecuteRow(@"SELECT TOP 1 *
						FROM [WorkflowHistoryItem]
						WHERE [TableID]=@TableID 
						AND [TableName]=@TableName
						ORDER BY [ID] DESC", this.WebProject.DataQuerier.CreateParameterCollection(this.WebProject.DataQuerier.CreateParameter(@"@TableID", this._inspectedObject.ID), this.WebProject.DataQuerier.CreateParameter(@"@TableName", this._inspectedObject.TableName)), new DataCacheInformation("WorkflowHistoryItem"));
				if (dr == null)
				{
					return null;
				}
				var result = new WebWorkflowHistoryItem(this);

				result.Load(dr);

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
