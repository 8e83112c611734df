/*
 * Writes change-log entries for objects that expose a table name and ID, and reads them back.
 * StoreChange builds the entry on the calling thread and hands the database write to the host's
 * thread pool, so it returns before the row is saved. GetItemsForProvider loads entries newest
 * first, either all of them or only those for one object.
 */
using System.Data;
using Zeta.EnterpriseLibrary.Data;
using Zeta.EnterpriseLibrary.Data.Caching;
using NorvoFen.RuntimeBase.Code.ThreadPooling;
using NorvoFen.RuntimeBusinessLogic.Code.AppHost;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Managers;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.ChangeLog
{
	/// <summary>
	/// Summary description for WebChangeLogManager.
	/// </summary>
	public class WebChangeLogManager : WebManagerBase
	{
		/// <summary>
		/// Read once in the constructor, so changing the UseChangeLog setting later does not affect
		/// an existing manager.
		/// </summary>
		private readonly bool _cacheFor_UseChangeLog = false;

		public WebChangeLogManager(WebProject webProject) : base(webProject)
		{
			this._cacheFor_UseChangeLog = this.WebProject.Settings.UseChangeLog;
		}

		public void StoreChange(IWebChangeLogProvider changedObject, WebChangeLogOperationType operationType)
		{
			// Bail out if the ChangeLog is disabled:
			if(!this._cacheFor_UseChangeLog) return;

			WebChangeLogItem changeLogItem = new WebChangeLogItem(this.WebProject);
			// Time and user are captured here at call time, not when the queued write runs.
			changeLogItem.DateOfOperation = System.DateTime.Now;
			changeLogItem.OperationType = operationType;
			changeLogItem.TableID = changedObject.TableID;
			changeLogItem.TableName = changedObject.TableName;
			changeLogItem.UserSamName = this.WebProject.Settings.CurrentUserSamName;

			// Queue log-write request:
			StoreChange_WorkItemCallbackParams callbackParams = new StoreChange_WorkItemCallbackParams();
			callbackParams.ChangeLogItem = changeLogItem;

			ThreadQueueWorkItemCallback call = new ThreadQueueWorkItemCallback(StoreChange_WorkItemCallback);
			// Store runs on a pool thread, so any exception it throws is raised there and not in
			// this method.
			Host.Current.ThreadPoolManager.QueueWorkItem(call,callbackParams);
		}

		public WebChangeLogItemCollection GetItemsForProvider(IWebChangeLogProvider provider)
		{
			DataTable changeLogTable;
			
			// A null provider means no filter, and every entry in the table is returned.
			if(provider == null) {
				changeLogTable = this.WebProject.DataQuerier.ExecuteTable(@"SELECT *
					FROM [ChangeLog] 
					ORDER BY [ID] DESC", new DataCacheInformation("ChangeLog"));
			}
			else {
				changeLogTable = this.WebProject.DataQuerier.ExecuteTable(@"SELECT *
					FROM [ChangeLog] 
					WHERE [TableID]=@TableID
					AND [TableName]=@TableName
					ORDER BY [ID] DESC", this.WebProject.DataQuerier.CreateParameterCollection(
					this.WebProject.DataQuerier.CreateParameter("@TableID", provider.TableID),
					this.WebProject.DataQuerier.CreateParameter("@TableName", provider.TableName)), new DataCacheInformation("ChangeLog"));
			}

			WebChangeLogItemCollection collection = new WebChangeLogItemCollection();
			// A null table gives an empty collection rather than null.
			if(changeLogTable != null) {
				foreach(DataRow row in changeLogTable.Rows) {
					WebChangeLogItem item = new WebChangeLogItem(this.WebProject);
					item.Load(row);
					collection.Add(item);
				}
			}

			return collection;
		}

		#region StoreChange_WorkItemCallback
		private class StoreChange_WorkItemCallbackParams : ThreadQueueWorkItemCallbackParameters
		{
			public WebChangeLogItem ChangeLogItem;
		}

		private static void StoreChange_WorkItemCallback(ThreadQueueWorkItemCallbackParameters state)
		{
			// The cast holds because StoreChange is the only place that queues this private
			// callback, and it always passes this parameter type.
			StoreChange_WorkItemCallbackParams args = (StoreChange_WorkItemCallbackParams) state;
			args.ChangeLogItem.Store();
		}
		#endregion
	}
}
