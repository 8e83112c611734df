/*
 * Answers attribute lookups from an in-memory copy of the whole Attribute table, loaded lazily on
 * first use. Global attributes, which have no page and no page item, are found by name through a
 * sorted DataView built over that table. Page attributes are found with DataTable.Select filters.
 * Every lookup and every cache reset runs under _cacheLock. The constructor registers with the
 * data cache manager so that invalidations and scavenges drop the cache, and Dispose or the
 * finalizer unregisters it.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using Zeta.EnterpriseLibrary.Common;
using Zeta.EnterpriseLibrary.Data;
using Zeta.EnterpriseLibrary.Data.Caching;
using Zeta.EnterpriseLibrary.Data.Common;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Bases;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Queries;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.PageItems;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.StaticAccerssors;

namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.Attributes.Provider
{
    internal class AttributeDataTableQueryProvider :
        AttributeQueryProviderBase,
        IDataCacheManagerNotification,
        IDisposable
    {
        /// <summary>
        /// Scavenge notifications trigger a refill at most once per 30 minutes.
        /// </summary>
        private static readonly TimeSpan _scavengeDelta = new TimeSpan(0, 30, 0);
        private readonly object _cacheLock = new object();
        /// <summary>
        /// MinValue makes the first scavenge notification always refill, because MinValue plus 30
        /// minutes is earlier than now.
        /// </summary>
        private DateTime _lastScavengeTime = DateTime.MinValue;
        private int _scavengeCount;

        public AttributeDataTableQueryProvider(WebProject webProject)
            : base(webProject)
        {
            webProject.DataQuerier.CacheManager.RegisterNotification(this);
        }

        /// <summary>
        /// Unregisters from the cache manager when Dispose was never called.
        /// </summary>
        ~AttributeDataTableQueryProvider()
        {
            DoDispose();
        }

        public void Dispose()
        {
            DoDispose();
            // Prevents the finalizer from unregistering a second time after an explicit Dispose.
            GC.SuppressFinalize(this);
        }

        private void DoDispose()
        {
            WebProject.DataQuerier.CacheManager.UnregisterNotification(this);
        }

        #region Getters

        internal override WebAttribute GetAttributeByName(string name)
        {
            lock (_cacheLock)
            {
                // Create a WebAttribute from that row
                int index = GlobalAttributesByNameView.Find(name);
                // DataView.Find searches on the Sort key Name, among global rows only, and returns
                // -1 when no row matches.
                if (index < 0)
                    return null;

                // A new WebAttribute is built on every call, so callers never share an instance.
                DataRow row = GlobalAttributesByNameView[index].Row;
                WebAttribute attr = new WebAttribute(WebProject);
                attr.Load(row);
                return attr;
            }
        }

        internal override WebAttribute GetAttributeByName(string name, WebPage page)
        {
            lock (_cacheLock)
            {
                // With name "Title" and page ID 42, this produces [Name]='Title' AND [PageID]=42.
                // Select runs against the cached table, with no database round trip.
                string condition = string.Format("[Name]='{0}' AND [PageID]={1}", DBHelper.EscapeSql(name),
                                                 page.ID);
                DataRow[] resultSet = AllAttributesTable.Select(condition);

                // Returns null when nothing matches. When several rows match, only the first is
                // loaded.
                if (resultSet == null || resultSet.Length <= 0)
                    return null;

                // Create a WebAttribute from that row
                WebAttribute attr = new WebAttribute(WebProject);
                attr.Load(resultSet[0]);
                return attr;
            }
        }


        internal override WebAttributeCollection GetNonInheritedAttributesByNames(ICollection<string> attributeNames,
                                                                                  WebPage page)
        {
            WebAttributeCollection results = new WebAttributeCollection();
            // Returning early avoids building the filter "()", which has no names in it.
            if (attributeNames.Count <= 0)
                return results;


            // For the names A and B, this builds ([Name]='A' OR [Name]='B'). The parentheses make
            // the later AND [PageID] apply to the whole OR.
            StringBuilder condition = new StringBuilder();
            condition.Append("(");
            int count = 0;
            foreach (string name in attributeNames)
            {
                if (count > 0)
                    condition.Append(" OR ");
                condition.AppendFormat("[Name]='{0}'", DBHelper.EscapeSql(name));
                count++;
            }
            condition.Append(")");




            // The lock is taken only now, because building the name condition does not touch the
            // cache.
            lock (_cacheLock)
            {
                string completeCondition = string.Format("{0} AND [PageID]={1}", condition, page.ID);
                DataRow[] resultSet = AllAttributesTable.Select(completeCondition);

                if (resultSet != null && resultSet.Length > 0)
                {
                    foreach (DataRow row in resultSet)
                    {
                        // Create a WebAttribute from that row
                        WebAttribute attr = new WebAttribute(WebProject);
                        attr.Load(row);

                        results.Add(attr);
                    }
                }
            }

            return results;
        }

        #endregion

        #region Cache Handling

        /// <summary>
        /// Null means not loaded. Readers go through the properties below while holding _cacheLock.
        /// </summary>
        private volatile DataTable _cacheFor_AllAttributesTable;
        private volatile DataView _globalAttributesByNameView;

        /// <summary>
        /// Both references are cleared together, so the view is never left sitting over a discarded
        /// table. The next property access reloads them.
        /// </summary>
        internal override void Reset()
        {
            lock (_cacheLock)
            {
                _cacheFor_AllAttributesTable = null;
                _globalAttributesByNameView = null;
            }
        }

        /// <summary>
        /// Takes the lock and then calls Reset, which takes it again. Monitor locks are reentrant,
        /// so this does not deadlock. Nothing is loaded here; loading waits for the next access.
        /// </summary>
        private void Refill()
        {
            lock (_cacheLock)
            {
                Reset();
            }
        }

        private DataTable AllAttributesTable
        {
            get
            {
                // The getter itself takes no lock and depends on callers holding _cacheLock. The
                // query passes the name "Attribute", which is the same name OnInvalidatedData
                // checks for.
                if (_cacheFor_AllAttributesTable == null)
                {
                    _cacheFor_AllAttributesTable =
                        WebProject.DataQuerier.ExecuteTable(@"SELECT *
							FROM [Attribute]", AdoNetExecuteOption.FlattenHierarchy, new DataCacheInformation("Attribute"));
                }
                return _cacheFor_AllAttributesTable;
            }
        }

        private DataView GlobalAttributesByNameView
        {
            get
            {
                // The view is built over AllAttributesTable. Sorting by Name is what lets
                // GetAttributeByName use Find. The row filter keeps only attributes bound to
                // neither a page nor a page item.
                if (_globalAttributesByNameView == null)
                {
                    _globalAttributesByNameView = new DataView(AllAttributesTable);
                    _globalAttributesByNameView.Sort = "Name";
                    _globalAttributesByNameView.RowFilter = "[PageID] IS NULL AND [PageItemID] IS NULL";
                }
                return _globalAttributesByNameView;
            }
        }

        void IDataCacheManagerNotification.OnInvalidatedData(object sender, InvalidatedDataEventArgs args)
        {
            // Only invalidations that name the Attribute table drop the cache. A null name list is
            // ignored.
            if (args.RelatedObjectNames != null &&
                args.RelatedObjectNames.Contains("Attribute"))
            {
                Refill();
            }
        }

        void IDataCacheManagerNotification.OnScavenged(object sender, EventArgs args)
        {
            // If the last refill was at 10:00, a notification at 10:20 is ignored and one at 10:31
            // refills.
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
