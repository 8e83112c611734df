/*
 * Keeps the rows of the Caching database table in memory as a DataTable, with a DataView sorted on
 * MergedName for lookups, so render code cache items can be stored, read and deleted without a
 * query per call. The table loads lazily on first access. Changes stay in memory until Flush
 * writes them back through an updater and drops the table, so the next access reloads it. Table
 * and view are touched only under one lock. The provider listens to the data querier's cache
 * manager, and invalidation of the Caching table or an occasional scavenge resets the cache,
 * flushing pending changes first.
 */
using System;
using System.Data;
using Zeta.EnterpriseLibrary.Common;
using Zeta.EnterpriseLibrary.Data;
using Zeta.EnterpriseLibrary.Data.Base;
using Zeta.EnterpriseLibrary.Data.Caching;
using Zeta.EnterpriseLibrary.Data.Common;
using Zeta.EnterpriseLibrary.Data.OleDB;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects.Versioning;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Code.Rendering.Caching.Provider
{
    internal class RenderCodeCacheDataTableQueryProvider : RenderCodeCacheQueryProviderBase,
                                                           IDataCacheManagerNotification, IDisposable
    {
        #region Constructor

        internal RenderCodeCacheDataTableQueryProvider(WebProject webProject)
            : base(webProject)
        {
            // Registering here is what makes OnInvalidatedData and OnScavenged get called; Dispose
            // or the finalizer unregisters it again.
            webProject.DataQuerier.CacheManager.RegisterNotification(this);
        }

        ~RenderCodeCacheDataTableQueryProvider()
        {
            DoDispose();
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            DoDispose();
            // After an explicit Dispose the finalizer is skipped, so the unregister call is not
            // repeated.
            GC.SuppressFinalize(this);
        }

        private void DoDispose()
        {
            WebProject.DataQuerier.CacheManager.UnregisterNotification(this);
        }

        #endregion

        #region Property

        /// <summary>
        /// Minimum interval of five minutes between refills caused by scavenging.
        /// </summary>
        private static readonly TimeSpan _scavengeDelta = new TimeSpan(0, 5, 0);

        private readonly object _cacheLock = new object();
        /// <summary>
        /// Null means not loaded; the AllCachingTable getter queries the database again on next
        /// access.
        /// </summary>
        private DataTable _allCachingTable;
        /// <summary>
        /// Built over _allCachingTable, so it must be cleared whenever that field is, or it would
        /// index a table that is no longer used.
        /// </summary>
        private DataView _mergedNameView;
        private DateTime _lastScavengeTime = DateTime.MinValue;
        private int _scavengeCount = 0;

        private DataTable AllCachingTable
        {
            get
            {
                if (_allCachingTable != null)
                {
                    return _allCachingTable;
                }
                else
                {
                    AdoNetOleDBQuerier.RefreshJetCache(WebProject.MicrosoftAccessWebDatabaseFilePath);
                    // The DataCacheInformation names the Caching object, which is the same name
                    // OnInvalidatedData checks for.
                    _allCachingTable = WebProject.DataQuerier.ExecuteTable(@"SELECT *
							FROM [Caching]", AdoNetExecuteOption.Normal,
                                                                           new DataCacheInformation("Caching"));
                    return _allCachingTable;
                }
            }
        }

        private DataView MergedNameView
        {
            get
            {
                if (_mergedNameView == null)
                {
                    _mergedNameView = new DataView(AllCachingTable);
                    // The sort on MergedName is what lets DataView.Find search by merged name;
                    // Find returns -1 when no row matches.
                    _mergedNameView.Sort = "MergedName";
                }
                return _mergedNameView;
            }
        }

        #endregion

        #region Cache Administration

        /// <summary>
        /// Flush runs first so pending changes are written; the fields are then cleared even when
        /// Flush wrote nothing, for example when the project is not loaded, so any unsaved changes
        /// are dropped in that case.
        /// </summary>
        internal override void Reset()
        {
            Flush();
            lock (_cacheLock)
            {
                _allCachingTable = null;
                _mergedNameView = null;
            }
        }

        internal override void Flush()
        {
            lock (_cacheLock)
            {
                // Nothing is written if the table was never loaded, has no rows, or the project is
                // not loaded. Rows.Count still counts rows marked Deleted, so a table whose rows
                // were all deleted is still written back.
                if (_allCachingTable != null && _allCachingTable.Rows.Count > 0 && WebProject.IsLoaded)
                {
                    using (IAdoNetUpdater updater = WebProject.DataQuerier.CreateUpdater())
                    {
                        updater.Open(new DataCacheInformation("Caching"), string.Format(@"SELECT * 
								FROM [Caching]"));
                        // Update sends the inserts, updates and deletes of the changed rows;
                        // clearing the fields afterwards makes the next access reload from the
                        // database. If Update throws, the fields are not cleared.
                        updater.DataAdapter.Update(_allCachingTable);
                        _allCachingTable = null;
                        _mergedNameView = null;
                    }
                }
            }
        }

        internal override void StoreCodeCacheItem(RenderCodeCacheItem codeCacheItem)
        {
            lock (_cacheLock)
            {
                // A negative index means no row has this merged name, so a new row is added;
                // otherwise the existing row is overwritten in place by Store.
                int rowIndex = MergedNameView.Find(codeCacheItem.MergedName);
                DataRow row;
                if (rowIndex < 0)
                {
                    row = AllCachingTable.NewRow();
                    AllCachingTable.Rows.Add(row);
                }
                else
                {
                    row = MergedNameView[rowIndex].Row;
                }
                codeCacheItem.Store(row);
            }
        }

        internal override object GetObjectValueByMergedName(string mergedName)
        {
            lock (_cacheLock)
            {
                int rowIndex = MergedNameView.Find(mergedName);
                // Returns null for an unknown name; otherwise the ObjectValue column is converted
                // to a string even though the return type is object.
                return rowIndex < 0 ? null : ConvertHelper.ToString(MergedNameView[rowIndex]["ObjectValue"]);
            }
        }

        /// <summary>
        /// Rows are only marked deleted here; the database sees the deletion at the next Flush.
        /// </summary>
        internal override void DeleteAll()
        {
            lock (_cacheLock)
            {
                foreach (DataRow row in AllCachingTable.Select())
                {
                    row.Delete();
                }
            }
        }

        internal override void DeleteByTypeAndPageItemID(RenderCodeCacheItemType type, int pageItemID, 
										VersioningVersion version)
        {
            string filterExpression;
            // AllVersions and None both drop the version condition, so rows of every version
            // match; any other version adds a [Version] test on its integer value.
            if(version == VersioningVersion.AllVersions || version == VersioningVersion.None)
			{
				filterExpression = string.Format("[Type]={0} AND [PageItemID]={1}",
                                                               (int) type, pageItemID);
			}
            else
			{
				filterExpression = string.Format("[Type]={0} AND [PageItemID]={1} AND [Version]={2}",
                                                               (int) type, pageItemID, (int)version);
			}

            DeleteByFilterExpression(filterExpression);
		}

        internal override void DeleteByType(RenderCodeCacheItemType type, VersioningVersion version)
        {
            string filterExpression;
			if (version == VersioningVersion.AllVersions || version == VersioningVersion.None)
			{
                filterExpression = String.Format("[Type]={0}", (int)type);
			}
			else
			{
                filterExpression = String.Format("[Type]={0} AND [Version]={1}", (int)type, (int)version);
			}

			DeleteByFilterExpression(filterExpression);
		}

        internal override void DeleteByMergedName(string mergedName)
        {
            // The merged name is escaped before it is put between quotes in the filter expression.
            string filterExpression = string.Format("[MergedName]='{0}'", DBHelper.EscapeSql(mergedName));
            DeleteByFilterExpression(filterExpression);
        }

        internal override void DeleteByTypeAndPageID(RenderCodeCacheItemType type, int pageID,  
											VersioningVersion version)
        {
            string filterExpression;

			if (version == VersioningVersion.AllVersions || version == VersioningVersion.None)
			{
				filterExpression = string.Format("[Type]={0} AND [PageID]={1}",
							(int)type, pageID);
			}
			else
			{
                filterExpression = string.Format("[Type]={0} AND [PageID]={1} AND [Version]={2}",
                                                 (int) type, pageID, (int) version);
			}

			DeleteByFilterExpression(filterExpression);
		}

        internal override void DeleteByTypeAndTypeAndPageID(RenderCodeCacheItemType type1, RenderCodeCacheItemType type2, 
                                                     int pageID, VersioningVersion version)
        {
            string filterExpression;

			if (version == VersioningVersion.AllVersions || version == VersioningVersion.None)
			{
                // The two type tests are parenthesized so the PageID and Version conditions apply
                // to both types.
                filterExpression = string.Format("([Type]={0} OR [Type]={1}) AND [PageID]={2}",
                                                               (int) type1, (int) type2, pageID);
			}
			else
			{
                filterExpression = string.Format("([Type]={0} OR [Type]={1}) AND [PageID]={2} AND [Version]={3}",
                                                               (int) type1, (int) type2, pageID, (int) version);
			}

			DeleteByFilterExpression(filterExpression);
		}

		#endregion

        #region Private Methods

        /// <summary>
        /// Only resets; the table is reloaded lazily on the next access.
        /// </summary>
        private void Refill()
        {
            Reset();
        }

        private void DeleteByFilterExpression(string filterExpression)
        {
            lock (_cacheLock)
            {
                // Select returns a separate array, so rows can be deleted from the table while
                // looping over it.
                DataRow[] rows = AllCachingTable.Select(filterExpression);
                if (rows != null && rows.Length > 0)
                {
                    foreach (DataRow row in rows)
                    {
                        row.Delete();
                    }
                }
            }
        }

        #endregion

        #region IDataCacheManagerNotification Members

        void IDataCacheManagerNotification.OnInvalidatedData(object sender, InvalidatedDataEventArgs args)
        {
            // Only invalidations that name the Caching table trigger a refill; others are ignored.
            if (args.RelatedObjectNames != null && args.RelatedObjectNames.Contains("Caching"))
            {
                Refill();
            }
        }

        void IDataCacheManagerNotification.OnScavenged(object sender, EventArgs args)
        {
            // Scavenges within five minutes of the last refill are ignored; since
            // _lastScavengeTime starts at DateTime.MinValue, the first scavenge always refills.
            if (_lastScavengeTime + _scavengeDelta < DateTime.Now)
            {
                Refill();
                _lastScavengeTime = DateTime.Now;
                _scavengeCount++;
            }
        }

        #endregion
    }
}
