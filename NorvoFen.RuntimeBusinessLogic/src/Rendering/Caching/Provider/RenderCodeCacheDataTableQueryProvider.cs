/*
 * Keeps an in-memory copy of a web project's Caching database table and answers cache reads,
 * writes and deletions from it under one lock. The table loads lazily on first access. Lookups by
 * merged name go through a view sorted on MergedName. Deletions only mark rows that match
 * DataTable filter expressions built from type, page or page item, version and output flavor.
 * Flush sends the gathered changes through an adapter and drops the table, so the next access
 * reloads it. An invalidation of Caching, or a scavenge at most every five minutes, resets the
 * cache; disposal stops those notifications.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;
using Ralvenor.EnterpriseLibrary.Common;
using Ralvenor.EnterpriseLibrary.Common.IO;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Base;
using Ralvenor.VoyagerLibrary.Data.Caching;
using Ralvenor.VoyagerLibrary.Data.Common;
using Ralvenor.EnterpriseLibrary.Logging;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing;
using NorvoFen.RuntimeBusinessLogic.Webbing.OperationalAspects.Versioning;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Caching.Provider
{
	/// <summary>
	/// Every entry point that touches the table or view takes _cacheLock first, either itself or
	/// through deleteByFilterExpression or Reset, and the lazy properties below rely on callers
	/// already holding it.
	/// </summary>
	internal class RenderCodeCacheDataTableQueryProvider : RenderCodeCacheQueryProviderBase, IDataCacheManagerNotification, IDisposable
	{
		#region Private fields

		/// <summary>
		/// Guards _allCachingTable and _mergedNameView. Monitor locks are re-entrant, so Reset can
		/// call Flush while holding this lock without blocking.
		/// </summary>
		private readonly object _cacheLock = new object();

		/// <summary>
		/// Null until first read through allCachingTable, and null again after Reset or a
		/// successful Flush, which makes the next access reload from the database.
		/// </summary>
		private DataTable _allCachingTable;
		/// <summary>
		/// Cached sorted view over the table; it is rebuilt whenever its table is no longer the
		/// current one.
		/// </summary>
		private DataView _mergedNameView;
		/// <summary>
		/// Starts at the minimum date, so the first scavenge notification always triggers a refill.
		/// </summary>
		private DateTime _lastScavengeTime = DateTime.MinValue;
		/// <summary>
		/// Counts the refills that scavenges have triggered.
		/// </summary>
		private int _scavengeCount;

		/// <summary>
		/// Minimum gap of five minutes between scavenge-triggered refills.
		/// </summary>
		private readonly static TimeSpan ScavengeDelta = new TimeSpan(0, 5, 0);

		#endregion

		#region Constructors

		internal RenderCodeCacheDataTableQueryProvider(WebProject webProject)
			: base(webProject)
		{
			// Registers for invalidation and scavenge callbacks; doDispose removes this
			// registration again.
			webProject.DataQuerier.CacheManager.RegisterNotification(this);
		}

		~RenderCodeCacheDataTableQueryProvider()
		{
			// Unregisters even when Dispose was never called.
			doDispose();
		}

		#endregion

		#region IDispose implementation

		#region Public methods

		public void Dispose()
		{
			doDispose();
			// doDispose has already run, so the finalizer is not needed.
			GC.SuppressFinalize(this);
		}

		#endregion

		#region Private methods

		private void doDispose()
		{
			// Each link in the chain is checked, so a null project, querier or cache manager skips
			// the unregistering instead of throwing.
			if (WebProject != null && WebProject.DataQuerier != null && WebProject.DataQuerier.CacheManager != null)
			{
				WebProject.DataQuerier.CacheManager.UnregisterNotification(this);
			}
		}

		#endregion

		#endregion

		#region Abstract base methods implementation

		internal override void Reset()
		{
			lock (_cacheLock)
			{
				// Pending changes are written before the table is dropped. If Flush writes
				// nothing, for example because the project is not loaded, the rows and their
				// unsaved changes are discarded with the table and reloaded from the database on
				// next access.
				Flush();
				_allCachingTable = null;
			}
		}

		/// <summary>
		/// Pushes all added, changed and deleted rows to the database through one adapter update.
		/// Nothing is written when the table is unloaded, empty or the project is not loaded. Rows
		/// marked deleted still count, so their deletion reaches the database.
		/// </summary>
		internal override void Flush()
		{
			lock (_cacheLock)
			{
				if (_allCachingTable != null && _allCachingTable.Rows.Count > 0)
				{
					if (WebProject.IsLoaded)
					{
						// A fresh updater is created for each flush and disposed in the finally
						// block, whether the update succeeds or throws.
						IAdoNetUpdater updater = WebProject.DataQuerier.CreateUpdater();
						try
						{
							// Opens the updater on the Caching table with the same query used to
							// load it; its DataAdapter then applies each row's state from the
							// in-memory table.
							updater.Open(new DataCacheInformation(new[] { "Caching" }), @"SELECT * 
								FROM [Caching]");
							try
							{
								updater.DataAdapter.Update(_allCachingTable);
							}
							catch (OleDbException)
							{
								// Provider errors are logged together with a dump of the updater's
								// table and then rethrown. The in-memory table is not cleared in
								// that case, so its pending changes remain for a later Flush.
								LogCentral.Current.LogError("Error during flushing RenderCodeCacheDataTableQueryProvider.");
								LogCentral.Current.LogError(DumpBuilder.Dump(updater.Table));
								throw;
							}
							catch (SqlException)
							{
								LogCentral.Current.LogError("Error during flushing RenderCodeCacheDataTableQueryProvider.");
								LogCentral.Current.LogError(DumpBuilder.Dump(updater.Table));
								throw;
							}
							// The table is dropped only after a successful update, so the next
							// read reloads the rows as the database now holds them.
							_allCachingTable = null;
						}
						finally
						{
							if (updater != null)
							{
								updater.Dispose();
							}
						}
					}
				}
			}
		}

		internal override void StoreCodeCacheItem(RenderCodeCacheItem codeCacheItem)
		{
			// Only items whose IsEmpty is true are accepted; any other item throws before the lock
			// is taken.
			if (!codeCacheItem.IsEmpty)
				throw new ArgumentException(Properties.Resources.RenderCodeCacheDataTableQueryProvider_StoreCodeCacheItem_Code_cache_item_must_be_empty__but_is_not_, "codeCacheItem");

			lock (_cacheLock)
			{
				// Find returns the index of the row with exactly this merged name in the sorted
				// view, or a negative number when there is none. Rows marked deleted are not in
				// the view's current rows, so a deleted name gets a new row.
				int index = mergedNameView.Find(codeCacheItem.MergedName);
				DataRow row;
				if (index < 0)
				{
					// The new row is added before the item fills it; the view picks the row up and
					// re-sorts once MergedName is set.
					row = allCachingTable.NewRow();
					allCachingTable.Rows.Add(row);
				}
				else
				{
					row = mergedNameView[index].Row;
				}
				// The row, new or existing, is handed to the item to fill; the change stays in
				// memory until Flush.
				codeCacheItem.Store(row);
			}
		}

		internal override object GetObjectValueByMergedName(string mergedName)
		{
			lock (_cacheLock)
			{
			    // A missing name yields null; otherwise the found row's ObjectValue column is
			    // returned through ConvertHelper.ToString.
			    int index = mergedNameView.Find(mergedName);
				if (index < 0)
					return null;
				else
					return ConvertHelper.ToString(mergedNameView[index]["ObjectValue"]);
			}
		}

		internal override void DeleteAll()
		{
			// Select() with no filter returns an array of the current rows, so deleting inside the
			// loop does not disturb the enumeration.
			lock (_cacheLock)
			{
				// Each row is marked deleted, so a following Flush deletes them in the database.
				foreach (DataRow row in allCachingTable.Select())
				{
					row.Delete();
				}
			}
		}

		internal override void DeleteByTypeAndPageItemID(RenderCodeCacheItemType type, int pageItemID, OutputInformation outputInformation)
		{
			
			// AllVersions and Default leave Version out of the filter; any other version matches
			// only rows carrying that number.
			if (outputInformation.VersioningVersion == VersioningVersion.AllVersions || outputInformation.VersioningVersion == VersioningVersion.Default)
			{
				// Flavor All removes every flavor in one pass and returns. Otherwise the Preview
				// and Output bits are checked separately, so a value with both bits issues two
				// deletions and a value with neither deletes nothing.
				if (outputInformation.OutputFlavor == OutputFlavor.All)
				{
					// For type 3 and page item 42 this gives [Type]=3 AND [PageItemID]=42. That is
					// a DataTable filter expression evaluated by Select, not SQL sent to the
					// database.
					string filterExpression = string.Format("[Type]={0} AND [PageItemID]={1}", (int)type, pageItemID);
					deleteByFilterExpression(filterExpression);
					return;
				}
				if ((outputInformation.OutputFlavor & OutputFlavor.Preview) != 0)
				{
					string filterExpression = string.Format("[Type]={0} AND [PageItemID]={1} AND [OutputFlavor]={2}", (int)type, pageItemID, (int)OutputFlavor.Preview);
					deleteByFilterExpression(filterExpression);
				}
				if ((outputInformation.OutputFlavor & OutputFlavor.Output) != 0)
				{
                    string filterExpression = string.Format("[Type]={0} AND [PageItemID]={1} AND [OutputFlavor]={2}", (int)type, pageItemID, (int)OutputFlavor.Output);
					deleteByFilterExpression(filterExpression);
				}
			}
			else
			{
				if (outputInformation.OutputFlavor == OutputFlavor.All)
				{
					string filterExpression = string.Format("[Type]={0} AND [PageItemID]={1} AND [Version]={2}", (int)type, pageItemID, (int)outputInformation.VersioningVersion);
					deleteByFilterExpression(filterExpression);
					return;
				}
				if ((outputInformation.OutputFlavor & OutputFlavor.Preview) != 0)
				{
					// With version 2, the Preview filter becomes [Type]=3 AND [PageItemID]=42 AND
					// [Version]=2 AND [OutputFlavor]= followed by the integer value of
					// OutputFlavor.Preview.
					string filterExpression = string.Format("[Type]={0} AND [PageItemID]={1} AND [Version]={2} AND [OutputFlavor]={3}", (int)type, pageItemID, (int)outputInformation.VersioningVersion, (int)OutputFlavor.Preview);
					deleteByFilterExpression(filterExpression);
				}
				if ((outputInformation.OutputFlavor & OutputFlavor.Output) != 0)
				{
                    string filterExpression = string.Format("[Type]={0} AND [PageItemID]={1} AND [Version]={2} AND [OutputFlavor]={3}", (int)type, pageItemID, (int)outputInformation.VersioningVersion, (int)OutputFlavor.Output);
					deleteByFilterExpression(filterExpression);
				}
			}
		}

		/// <summary>
		/// Same version and flavor scheme as DeleteByTypeAndPageItemID, but with no page condition,
		/// so it can clear every row of one type.
		/// </summary>
		internal override void DeleteByType(RenderCodeCacheItemType type, OutputInformation outputInformation)
		{
			if (outputInformation.VersioningVersion == VersioningVersion.AllVersions || outputInformation.VersioningVersion == VersioningVersion.Default)
			{
				if (outputInformation.OutputFlavor == OutputFlavor.All)
				{
					string filterExpression = string.Format("[Type]={0}", (int)type);
					deleteByFilterExpression(filterExpression);
					return;
				}
				if ((outputInformation.OutputFlavor & OutputFlavor.Preview) != 0)
				{
					string filterExpression = string.Format("[Type]={0} AND [OutputFlavor]={1}", (int)type, (int)OutputFlavor.Preview);
					deleteByFilterExpression(filterExpression);
				}
				if ((outputInformation.OutputFlavor & OutputFlavor.Output) != 0)
				{
					string filterExpression = string.Format("[Type]={0} AND [OutputFlavor]={1}", (int)type, (int)OutputFlavor.Output);
					deleteByFilterExpression(filterExpression);
				}
			}
			else
			{
				if (outputInformation.OutputFlavor == OutputFlavor.All)
				{
					string filterExpression = string.Format("[Type]={0} AND [Version]={1}", (int)type, (int)outputInformation.VersioningVersion);
					deleteByFilterExpression(filterExpression);
					return;
				}
				if ((outputInformation.OutputFlavor & OutputFlavor.Preview) != 0)
				{
					string filterExpression = string.Format("[Type]={0} AND [Version]={1} AND [OutputFlavor]={2}", (int)type, (int)outputInformation.VersioningVersion, (int)OutputFlavor.Preview);
					deleteByFilterExpression(filterExpression);
				}
				if ((outputInformation.OutputFlavor & OutputFlavor.Output) != 0)
				{
					string filterExpression = string.Format("[Type]={0} AND [Version]={1} AND [OutputFlavor]={2}", (int)type, (int)outputInformation.VersioningVersion, (int)OutputFlavor.Output);
					deleteByFilterExpression(filterExpression);
				}
			}
		}

		internal override void DeleteByMergedName(string mergedName)
		{
			// e.g. Because it is not found, also should be removed from DB. 
			// Otherwise, when add it later on, it would use the wrong (not-found) DB item.
			string filterExpression = string.Format("[MergedName]='{0}'", DBHelper.EscapeSql(mergedName));
			deleteByFilterExpression(filterExpression);
		}

		/// <summary>
		/// Same version and flavor scheme, keyed on PageID instead of PageItemID.
		/// </summary>
		internal override void DeleteByTypeAndPageID(RenderCodeCacheItemType type, int pageID, OutputInformation outputInformation)
		{
			if (outputInformation.VersioningVersion == VersioningVersion.AllVersions || outputInformation.VersioningVersion == VersioningVersion.Default)
			{
				if (outputInformation.OutputFlavor == OutputFlavor.All)
				{
					string filterExpression = string.Format("[Type]={0} AND [PageID]={1}", (int)type, pageID);
					deleteByFilterExpression(filterExpression);
					return;
				}
				if ((outputInformation.OutputFlavor & OutputFlavor.Preview) != 0)
				{
					string filterExpression = string.Format("[Type]={0} AND [PageID]={1} AND [OutputFlavor]={2}", (int)type, pageID, (int)OutputFlavor.Preview);
					deleteByFilterExpression(filterExpression);
				}
				if ((outputInformation.OutputFlavor & OutputFlavor.Output) != 0)
				{
                    string filterExpression = string.Format("[Type]={0} AND [PageID]={1} AND [OutputFlavor]={2}", (int)type, pageID, (int)OutputFlavor.Output);
					deleteByFilterExpression(filterExpression);
				}
			}
			else
			{
				if (outputInformation.OutputFlavor == OutputFlavor.All)
				{
					string filterExpression = string.Format("[Type]={0} AND [PageID]={1} AND [Version]={2}", (int)type, pageID, (int)outputInformation.VersioningVersion);
					deleteByFilterExpression(filterExpression);
					return;
				}
				if ((outputInformation.OutputFlavor & OutputFlavor.Preview) != 0)
				{
					string filterExpression = string.Format("[Type]={0} AND [PageID]={1} AND [Version]={2} AND [OutputFlavor]={3}", (int)type, pageID, (int)outputInformation.VersioningVersion, (int)OutputFlavor.Preview);
					deleteByFilterExpression(filterExpression);
				}
				if ((outputInformation.OutputFlavor & OutputFlavor.Output) != 0)
				{
                    string filterExpression = string.Format("[Type]={0} AND [PageID]={1} AND [Version]={2} AND [OutputFlavor]={3}", (int)type, pageID, (int)outputInformation.VersioningVersion, (int)OutputFlavor.Output);
					deleteByFilterExpression(filterExpression);
				}
			}
		}

		/// <summary>
		/// Same scheme. The two types are ORed inside parentheses so the AND conditions apply to
		/// both: types 1 and 4 on page 7 give ([Type]=1 OR [Type]=4) AND [PageID]=7.
		/// </summary>
		internal override void DeleteByTypeAndTypeAndPageID(RenderCodeCacheItemType type1, RenderCodeCacheItemType type2, int pageID, OutputInformation outputInformation)
		{
			if (outputInformation.VersioningVersion == VersioningVersion.AllVersions || outputInformation.VersioningVersion == VersioningVersion.Default)
			{
				if (outputInformation.OutputFlavor == OutputFlavor.All)
				{
					string filterExpression = string.Format("([Type]={0} OR [Type]={1}) AND [PageID]={2}", (int)type1, (int)type2, pageID);
					deleteByFilterExpression(filterExpression);
					return;
				}
				if ((outputInformation.OutputFlavor & OutputFlavor.Preview) != 0)
				{
					string filterExpression = string.Format("([Type]={0} OR [Type]={1}) AND [PageID]={2} AND [OutputFlavor]={3}", (int)type1, (int)type2, pageID, (int)OutputFlavor.Preview);
					deleteByFilterExpression(filterExpression);
				}
				if ((outputInformation.OutputFlavor & OutputFlavor.Output) != 0)
				{
                    string filterExpression = string.Format("([Type]={0} OR [Type]={1}) AND [PageID]={2} AND [OutputFlavor]={3}", (int)type1, (int)type2, pageID, (int)OutputFlavor.Output);
					deleteByFilterExpression(filterExpression);
				}
			}
			else
			{
				if (outputInformation.OutputFlavor == OutputFlavor.All)
				{
					string filterExpression = string.Format("([Type]={0} OR [Type]={1}) AND [PageID]={2} AND [Version]={3}", (int)type1, (int)type2, pageID, (int)outputInformation.VersioningVersion);
					deleteByFilterExpression(filterExpression);
					return;
				}
				if ((outputInformation.OutputFlavor & OutputFlavor.Preview) != 0)
				{
					string filterExpression = string.Format("([Type]={0} OR [Type]={1}) AND [PageID]={2} AND [Version]={3} AND [OutputFlavor]={4}", (int)type1, (int)type2, pageID, (int)outputInformation.VersioningVersion, (int)OutputFlavor.Preview);
					deleteByFilterExpression(filterExpression);
				}
				if ((outputInformation.OutputFlavor & OutputFlavor.Output) != 0)
				{
                    string filterExpression = string.Format("([Type]={0} OR [Type]={1}) AND [PageID]={2} AND [Version]={3} AND [OutputFlavor]={4}", (int)type1, (int)type2, pageID, (int)outputInformation.VersioningVersion, (int)OutputFlavor.Output);
					deleteByFilterExpression(filterExpression);
				}
			}
		}

		#endregion

		#region Private methods
		
		/// <summary>
		/// A refill only resets: the table is flushed and dropped here, then reloaded lazily on the
		/// next access.
		/// </summary>
		private void refill()
		{
			Reset();
		}

		private void deleteByFilterExpression(string filterExpression)
		{
			lock (_cacheLock)
			{
				// Reading allCachingTable loads the table if needed. Select skips rows already
				// marked deleted, so a repeated deletion does not touch them again.
				DataRow[] rowsToDelete = allCachingTable.Select(filterExpression);
				if (rowsToDelete.Length > 0)
				{
					// A row added since the last Flush and then deleted is removed from the table
					// at once, so neither an insert nor a delete reaches the database for it.
					foreach (DataRow rowToDelete in rowsToDelete)
					{
						// Delete marks the rows deleted, so Flush deletes them in the database too.
						rowToDelete.Delete();
					}
				}
			}
		}

		#endregion

		#region Private properties

		private DataTable allCachingTable
		{
			get
			{
				// No lock is taken here; every caller shown already holds _cacheLock.
				if (_allCachingTable == null)
				{
					// The project's database cache is refreshed before each reload, not on cached
					// reads.
					WebProject.DatabaseInformation.RefreshDatabaseCache(true);
					_allCachingTable = WebProject.DataQuerier.ExecuteTable(@"SELECT *
							FROM [Caching]",
							AdoNetExecuteOption.ConcurrencyAllowed,
							new DataCacheInformation(new[] { "Caching" })
						);
					return _allCachingTable;
				}
				else
				{
        			return _allCachingTable;
				}
			}
		}

		/// <summary>
		/// Built over the loaded table and sorted by MergedName so Find can search it.
		/// It is rebuilt whenever the table is replaced.
		/// </summary>
		private DataView mergedNameView
		{
			get
			{
				// Reading allCachingTable in this condition can itself load a new table, which
				// then fails the identity check and gets a new view.
				if (_mergedNameView == null || _mergedNameView.Table != allCachingTable)
				{
					_mergedNameView = new DataView(allCachingTable);
					_mergedNameView.Sort = "MergedName";
				}
				return _mergedNameView;
			}
		}


		#endregion

		void IDataCacheManagerNotification.OnInvalidatedData(object sender, InvalidatedDataEventArgs args)
		{
			// Only invalidations naming the Caching table reset the cache; a null name list is
			// ignored.
			if (args.RelatedObjectNames != null && args.RelatedObjectNames.Contains("Caching"))
			{
				refill();
			}
		}

		void IDataCacheManagerNotification.OnScavenged(object sender, EventArgs args)
		{
			// Example: after a refill sets the mark, a scavenge three minutes later is ignored and
			// one six minutes later refills again. Exactly five minutes is still skipped, because
			// the comparison is strict.
			if (_lastScavengeTime + ScavengeDelta < DateTime.Now)
			{
				refill();
				_lastScavengeTime = DateTime.Now;
				_scavengeCount++;
			}
		}
	}
}
