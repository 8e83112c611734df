/*
 * Records changes to project data in a change log, and reads log entries back. Writing only
 * happens when the project's UseChangeLog setting is on; this setting is read once, in the
 * constructor. StoreChange builds the log item on the calling thread and hands the database write
 * to the thread pool. GetItemsForProvider runs a query through the project's data querier and
 * turns each row into a loaded item.
 */
using System;
using System.Data;
using System.Data.Common;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Caching;
using NorvoFen.RuntimeBase.ThreadPooling;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.ChangeLog
{
	public class WebChangeLogManager : WebManagerBase
	{
		#region Caching
		private readonly Boolean _cacheForUseChangeLog = false;
		#endregion

		public WebChangeLogManager(WebProject webProject)
			: base(webProject)
		{
			// A missing or unreadable setting gives false, so logging is off unless it is switched
			// on. Later changes to the setting do not affect this instance.
			_cacheForUseChangeLog = ConvertHelper.ToBoolean(WebProject.SettingsDynamic["UseChangeLog"], false);
		}

		public void StoreChange(IWebChangeLogProvider changedObject, WebChangeLogOperationType operationType, StoreInformation outputInformation)
		{
			if (_cacheForUseChangeLog)
			{
				// Time, table identity and user name are taken now, on the caller's thread, so
				// they describe the moment of the change rather than the moment of the write.
				WebChangeLogItem changeLogItem = new WebChangeLogItem(WebProject)
				                                 	{
				                                 		DateOfOperation = DateTime.Now,
				                                 		OperationType = operationType,
				                                 		TableID = changedObject.TableID,
				                                 		TableName = changedObject.TableName,
				                                 		UserSamName = WebProject.SettingsGeneral.CurrentUserSamName
				                                 	};

				StoreChangeWorkItemCallbackParams storeChangeWorkItemCallbackParams = new StoreChangeWorkItemCallbackParams
				                                                                      	{
				                                                                      		ChangeLogItem = changeLogItem,
				                                                                      		OutputInformation = outputInformation
				                                                                      	};
				// The write runs later on a pool thread, so StoreChange returns before the item is
				// stored, and any error from Store is raised on that thread.
				ThreadPoolManager.Instance.QueueWorkItem("Storing change log item.", StoreChangeWorkItemCallback, storeChangeWorkItemCallbackParams);
			}
		}

		public WebChangeLogItemCollection GetItemsForProvider(IWebChangeLogProvider provider)
		{
			DataTable logTable;
			// A null provider returns the whole log. Otherwise rows are filtered by both table ID
			// and table name, passed as parameters. Either way the highest IDs come first, and the
			// query result is cached under the "ChangeLog" key.
			if (provider == null)
				logTable = WebProject.DataQuerier.ExecuteTable("SELECT *\r\n" +
				                                                      "\t\t\t\t\tFROM [ChangeLog] \r\n" +
				                                                      "\t\t\t\t\tORDER BY [ID] DESC", new DataCacheInformation("ChangeLog"));
			else
			{
				logTable = WebProject.DataQuerier.ExecuteTable("SELECT *\r\n" +
				                                                      "\t\t\t\t\tFROM [ChangeLog] \r\n" +
				                                                      "\t\t\t\t\tWHERE [TableID]=@TableID\r\n" +
				                                                      "\t\t\t\t\tAND [TableName]=@TableName\r\n" +
				                                                      "\t\t\t\t\tORDER BY [ID] DESC", WebProject.DataQuerier.CreateParameterCollection(
				                                                                                      	WebProject.DataQuerier.CreateParameter("@TableID", provider.TableID),
				                                                                                      	WebProject.DataQuerier.CreateParameter("@TableName", provider.TableName)), new DataCacheInformation("ChangeLog"));
			}

			// If the querier returns no table, the result is an empty collection rather than null.
			WebChangeLogItemCollection result = new WebChangeLogItemCollection();
			if (logTable != null)
			{
				WebChangeLogItem item;
				foreach (DataRow row in logTable.Rows)
				{
					item = new WebChangeLogItem(WebProject);
					item.Load(row);
					result.Add(item);
				}
			}
			return result;
		}

		private static void StoreChangeWorkItemCallback(ThreadQueueWorkItemCallbackParameters state)
		{
			// The state is always the parameter object queued in StoreChange, which carries the
			// item and where to store it.
			StoreChangeWorkItemCallbackParams storeChangeWorkItemCallbackParams = (StoreChangeWorkItemCallbackParams)state;
			storeChangeWorkItemCallbackParams.ChangeLogItem.Store(storeChangeWorkItemCallbackParams.OutputInformation);
		}

		private class StoreChangeWorkItemCallbackParams : ThreadQueueWorkItemCallbackParameters
		{
			#region Properties
			public WebChangeLogItem ChangeLogItem { get; set; }
			public StoreInformation OutputInformation { get; set; }
			#endregion
		}
	}
}
