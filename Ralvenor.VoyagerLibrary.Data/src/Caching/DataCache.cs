/*
 * Caches query results as DataTables keyed by their SQL text, and tags each entry with the names
 * of the objects it depends on so it can be dropped when those objects change. DataCacheManager
 * guards the storage and its hit, miss, add and remove counters under one lock. Once StartScavenge
 * has been called, a timer runs doScavenge every configured interval so the storage can purge
 * entries older than the configured live time, which DataItemHolder.CheckIfRemove measures.
 * Initialize must run before anything reads the configuration, and the constructor does not start
 * the timer. The invalidation methods put a snapshot of registered notifications into their result
 * without calling them, while a scavenge run calls OnScavenged on each snapshot entry itself,
 * outside the lock.
 */
namespace Ralvenor.VoyagerLibrary.Data.Caching
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Threading;
    using BackendStorage;

    /// <summary>
    /// Carries the names of the objects whose cached data was invalidated; the list is stored as
    /// given, not copied.
    /// </summary>
    public class InvalidatedDataEventArgs : EventArgs
    {
        public InvalidatedDataEventArgs(IList<string> relatedObjectNames)
        {
            RelatedObjectNames = relatedObjectNames;
        }

        public IList<string> RelatedObjectNames { get; private set; }
    }

    /// <summary>
    /// Per-query cache choice: whether to use the cache, an arbitrary caller tag, and the related
    /// object names.
    /// </summary>
    public sealed class DataCacheInformation
    {
        public DataCacheInformation()
            : this(DataCacheUsage.Default, null)
        {
        }

        public DataCacheInformation(DataCacheUsage usage)
            : this(usage, null)
        {
        }

        public DataCacheInformation(params string[] relatedObjectNames)
            : this(DataCacheUsage.Default, relatedObjectNames)
        {
        }

        public DataCacheInformation(object tag)
            : this(DataCacheUsage.Default, tag, null)
        {
        }

        public DataCacheInformation(DataCacheUsage usage, object tag)
            : this(usage, tag, null)
        {
        }

        public DataCacheInformation(object tag, params string[] relatedObjectNames)
            : this(DataCacheUsage.Default, tag, relatedObjectNames)
        {
        }

        public DataCacheInformation(DataCacheUsage usage, params string[] relatedObjectNames)
            : this(usage, null, relatedObjectNames)
        {
        }

        /// <summary>
        /// Every other constructor ends here. A null or empty names array yields a new empty list,
        /// so RelatedObjectNames is never null; a non-empty array is copied, so later edits to the
        /// caller's array do not reach this object.
        /// </summary>
        public DataCacheInformation(DataCacheUsage usage, object tag, params string[] relatedObjectNames)
        {
            Usage = usage;
            Tag = tag;
            if (relatedObjectNames != null && relatedObjectNames.Length > 0)
            {
                RelatedObjectNames = new List<string>(relatedObjectNames);
            }
            else
            {
                RelatedObjectNames = new List<string>();
            }
        }

        public DataCacheUsage Usage { get; private set; }

        public List<string> RelatedObjectNames { get; private set; }

        public object Tag { get; private set; }
    }

    /// <summary>
    /// Counter updates and storage access happen under _thisLock, while the scavenge flag is read
    /// and written with Interlocked.
    /// </summary>
    public class DataCacheManager : IDisposable
    {
        private readonly object _thisLock = new object();
        private int _addCount;
        private Timer _backgroundScavengerTimer;
        private DataCacheManagerConfiguration _configuration;
        private int _hitCount;
        private bool _isActive = true;
        private bool _isDisposed;
        /// <summary>
        /// A long rather than a bool so Interlocked.Read and Exchange can be used; 1 means a
        /// scavenge callback is in progress, 0 means none.
        /// </summary>
        private long _isScavengeRunning;
        private DateTime _lastScavengeRunTime;
        private int _missCount;
        /// <summary>
        /// Volatile so that the unlocked null check in RegisterNotification sees a list created on
        /// another thread; the list is created lazily on the first registration.
        /// </summary>
        private volatile List<IDataCacheManagerNotification> _notifications;
        private int _removeCount;
        private int _scavengeRunCount;
        private DataCacheBackendStorageBase _storage;

        public DataCacheManager()
        {
            _storage = new DefaultDataCacheBackendStorage{Owner = this};
        }

        public bool IsActive
        {
            get { return _isActive; }
            // Order matters: StopScavenge and StartScavenge both do nothing unless _isActive is
            // true, so stopping runs before the flag goes false and starting runs after it goes
            // true. Assigning the current value again does nothing.
            set
            {
                if (_isActive != value)
                {
                    if (!value)
                        StopScavenge();
                    _isActive = value;
                    if (value)
                        StartScavenge();
                }
            }
        }

        public DataCacheManagerStatusInformation StatusInformation
        {
            // The snapshot is built under the lock so the counters and the item count all belong
            // to one moment; since they are copied as ints, later changes do not alter the
            // returned object.
            get
            {
                lock (_thisLock)
                {
                    return new
                        DataCacheManagerStatusInformation(_hitCount, _missCount, _storage.TotalItemsInCacheCount, _addCount, _removeCount, _scavengeRunCount, _lastScavengeRunTime);
                }
            }
        }

        public int ObjectInCacheMaxLiveTimeSeconds
        {
            // Reads the configuration, so it needs Initialize to have been called and the manager
            // not yet disposed.
            get { return _configuration.ObjectInCacheMaxLiveTimeSeconds; }
        }

        public bool IsScavengeRunning
        {
            get { return Interlocked.Read(ref _isScavengeRunning) == 1; }
            private set { Interlocked.Exchange(ref _isScavengeRunning, value ? 1 : 0); }
        }

        public bool IsDisposed
        {
            get { return _isDisposed; }
        }

        /// <summary>
        /// Both Dispose and the finalizer go through doDispose, whose body runs only once; Dispose
        /// then suppresses the finalizer.
        /// </summary>
        public void Dispose()
        {
            doDispose();
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only stores the configuration; it neither starts scavenging nor checks the value for
        /// null.
        /// </summary>
        public void Initialize(DataCacheManagerConfiguration configuration)
        {
            checkThrowIsDisposed();

            _configuration = configuration;
        }

        ~DataCacheManager()
        {
            doDispose();
        }

        /// <summary>
        /// Removes every entry and adds the number of items that were present to the remove
        /// counter, so 12 cached tables add 12. Notifications are snapshotted only when something
        /// was removed, so clearing an empty cache returns a result with no notifications and no
        /// object names.
        /// </summary>
        public DataCacheManagerInvalidateResult InvalidateData()
        {
            System.Diagnostics.Trace.WriteLine("[SqlCache] About to invalidate data.");
            checkThrowIsDisposed();
            IDataCacheManagerNotification[] outputs = null;
            lock (_thisLock)
            {
                int totalInCache = _storage.TotalItemsInCacheCount;
                if (totalInCache > 0)
                {
                    _storage.Clear();
                    _removeCount += totalInCache;

                    if (_notifications != null && _notifications.Count > 0)
                        outputs = _notifications.ToArray();
                }
            }
            System.Diagnostics.Trace.WriteLine("[SqlCache] Finished invalidating data.");
            return new DataCacheManagerInvalidateResult(outputs, null);
        }

        /// <summary>
        /// Removes only the entries the storage matches against the given names and adds the count
        /// the storage reports to the remove counter. Unlike the parameterless overload, this one
        /// snapshots the notifications even when nothing matched. A null or empty list skips the
        /// storage and returns the list as given, with no notifications.
        /// </summary>
        public DataCacheManagerInvalidateResult InvalidateData(IList<string> relatedObjectNames)
        {
            checkThrowIsDisposed();
            if (relatedObjectNames != null && relatedObjectNames.Count > 0)
            {
                System.Diagnostics.Trace.WriteLine(string.Format("[SqlCache] About to invalidate data with {0} related objects.",
                                                  relatedObjectNames.Count));
                lock (_thisLock)
                {
                    _removeCount += _storage.InvalidateData(relatedObjectNames);
                    System.Diagnostics.Trace.WriteLine(string.Format(@"[SqlCache] Finished invalidating data with {0} related objects.",
                                                      relatedObjectNames.Count));

                    IDataCacheManagerNotification[] outputs = null;
                    if (_notifications != null && _notifications.Count > 0)
                        outputs = _notifications.ToArray();

                    return new DataCacheManagerInvalidateResult(outputs, relatedObjectNames);
                }
            }
            return new DataCacheManagerInvalidateResult(null, relatedObjectNames);
        }

        /// <summary>
        /// Creates the timer only when the manager is active, the storage can clean up old entries,
        /// and the configuration allows background scavenging. Due time and period are both the
        /// configured seconds times 1000. A setting of 60 gives a first run after 60000 ms and
        /// another every 60000 ms after that.
        /// </summary>
        public void StartScavenge()
        {
            if (_isActive)
            {
                checkThrowIsDisposed();
                if (_storage.SupportsCleanupOldEntries && _configuration.AllowBackgroundScavenging)
                {
                    System.Diagnostics.Trace.WriteLine("[SqlCache] Constructing asynchronous cache back-end.");
                    _backgroundScavengerTimer = new Timer(doScavenge, null, _configuration.BackgroundScavengerIntervalSeconds * 1000,
                                                         _configuration.BackgroundScavengerIntervalSeconds * 1000);
                }
                else
                {
                    System.Diagnostics.Trace.WriteLine("[SqlCache] Cache back-end does not support scavening. Not starting.");
                }
            }
        }

        /// <summary>
        /// Does nothing while inactive. The timer reference is taken and cleared under the lock,
        /// and the timer is then silenced with Timeout.Infinite so no new callback starts. It is
        /// disposed only after any doScavenge already running has ended.
        /// </summary>
        public void StopScavenge()
        {
            if (_isActive)
            {
                checkThrowIsDisposed();
                Timer timer;
                lock (_thisLock)
                {
                    timer = _backgroundScavengerTimer;
                    _backgroundScavengerTimer = null;
                }
                if (timer != null)
                {
                    timer.Change(Timeout.Infinite, Timeout.Infinite);
                    // Polls every 100 ms without holding _thisLock.
                    while (IsScavengeRunning)
                        Thread.Sleep(100);
                    timer.Dispose();
                }
            }
        }

        /// <summary>
        /// Creates the list lazily with a double-checked lock, then adds under the lock. A
        /// notification the list already contains, by Contains, is not added twice.
        /// </summary>
        public void RegisterNotification(IDataCacheManagerNotification notification)
        {
            checkThrowIsDisposed();
            if (_notifications == null)
            {
                lock (_thisLock)
                {
                    if (_notifications == null)
                        _notifications = new List<IDataCacheManagerNotification>();
                }
            }
            lock (_thisLock)
            {
                if (!_notifications.Contains(notification))
                    _notifications.Add(notification);
            }
        }

        private void checkThrowIsDisposed()
        {
            if (IsDisposed)
            {
                throw new ObjectDisposedException("DataCacheManager");
            }
        }

        /// <summary>
        /// Has no disposal check. It does nothing if no notification was ever registered, and
        /// removing one that is not in the list changes nothing.
        /// </summary>
        public void UnregisterNotification(IDataCacheManagerNotification notification)
        {
            if (_notifications != null)
            {
                lock (_thisLock)
                {
                    _notifications.Remove(notification);
                }
            }
        }

        /// <summary>
        /// StopScavenge runs first because it only acts while _isActive is still true; the flags
        /// and references are cleared afterward. Once _isDisposed is set, any later call that
        /// checks it throws ObjectDisposedException.
        /// </summary>
        private void doDispose()
        {
            if (!IsDisposed)
            {
                StopScavenge();
                _isDisposed = true;
                _isActive = false;
                _backgroundScavengerTimer = null;
                _storage = null;
                _notifications = null;
                _configuration = null;
            }
        }

        /// <summary>
        /// Returns true only on a hit. Hits and misses are counted only when the manager is active
        /// and the SQL is not empty. The key is the SQL text itself.
        /// </summary>
        internal bool GetDataTable<T>(out T result, string sql) where T : DataTable
        {
            checkThrowIsDisposed();
            if (_isActive && !string.IsNullOrEmpty(sql))
            {
                lock (_thisLock)
                {
                    DataItemHolder<object> dataHolder;
                    if (_storage.GetDataTable(sql, out dataHolder))
                    {
                        // The cast throws InvalidCastException if the stored item is not a T.
                        var dataTable = (T)dataHolder.Item;
                        // With copying enabled, each hit returns its own DataTable, because
                        // DataTable.Copy duplicates both structure and rows, so a caller editing
                        // it leaves the cached table unchanged. Otherwise every hit shares one
                        // instance.
                        if (_configuration.CopyReturnedDataTables)
                        {
                            result = (T) dataTable.Copy();
                        }
                        else
                        {
                            result = dataTable;
                        }
                        _hitCount++;
                        return true;
                    }

                    result = null;
                    _missCount++;
                    return false;
                }
            }
            // For an inactive manager or empty SQL there is no lookup, and neither counter moves.
            result = null;
            return false;
        }

        /// <summary>
        /// Stores the result under the SQL text, replacing whatever storage holds for
        /// that key. Does nothing when inactive or when the SQL is null or empty.
        /// </summary>
        internal void SetDataTable(string sql, object data, IList<string> relatedObjectNames)
        {
            checkThrowIsDisposed();
            if (_isActive && !string.IsNullOrEmpty(sql))
            {
                lock (_thisLock)
                {
                    // The holder stamps the current local time, which CheckIfRemove later uses to
                    // judge the entry's age.
                    var holder = new DataItemHolder<object>(data, relatedObjectNames);
                    _storage.SetDataTable(sql, holder);
                    // Grows on every call that reaches here, whether or not the storage already
                    // held this key.
                    _addCount++;
                }
            }
        }

        /// <summary>
        /// Called from doScavenge while the lock is already held; the nested lock is allowed
        /// because Monitor locks are reentrant on the same thread. It rechecks the storage and the
        /// configuration and skips the work when the cache is empty.
        /// </summary>
        private void cleanupOldEntries()
        {
            checkThrowIsDisposed();
            lock (_thisLock)
            {
                if (_storage.SupportsCleanupOldEntries && _storage.TotalItemsInCacheCount > 0 && _configuration.AllowBackgroundScavenging)
                {
                    System.Diagnostics.Trace.WriteLine("[SqlCache] Started to clean up old entries.");
                    int removedCount = _storage.CleanupOldEntries();

                    _removeCount += removedCount;

                    System.Diagnostics.Trace.WriteLine(string.Format("[SqlCache] Finished to clean up old entries, removed {0} items.",
                                                      removedCount));
                }
            }
        }

        /// <summary>
        /// The timer callback. It returns early if the manager is disposed or another run is still
        /// flagged, so overlapping ticks are skipped rather than queued. The counter, the cleanup
        /// and the run time are updated under the lock, and OnScavenged is then called on a
        /// snapshot outside it.
        /// </summary>
        private void doScavenge(object state)
        {
            if (IsDisposed)
                return;
            if (IsScavengeRunning)
            {
                System.Diagnostics.Trace.WriteLine("[SqlCache] Scavenging is already running, not starting again.");
                return;
            }

            IsScavengeRunning = true;
            try
            {
                System.Diagnostics.Trace.WriteLine("[SqlCache] Started scavenge.");

                IDataCacheManagerNotification[] outputs = null;
                lock (_thisLock)
                {
                    _scavengeRunCount++;
                    cleanupOldEntries();
                    // Stamped even when cleanupOldEntries removed nothing or skipped its work.
                    _lastScavengeRunTime = DateTime.Now;
                    if (_notifications != null && _notifications.Count > 0)
                        outputs = _notifications.ToArray();
                }
                System.Diagnostics.Trace.WriteLine("[SqlCache] Finished scavenge.");

                if (outputs != null)
                {
                    foreach (var output in outputs)
                    {
                        output.OnScavenged(this, EventArgs.Empty);
                    }
                    System.Diagnostics.Trace.WriteLine("[SqlCache] Finished notifying about scavenge.");
                }
            }
            finally
            {
                // Cleared in finally so that an exception from the cleanup or a handler cannot
                // leave StopScavenge polling forever.
                IsScavengeRunning = false;
            }
        }

        /// <summary>
        /// An inactive manager always answers false, before the information is looked at. A null
        /// information also means false. Default and UseCache mean true, BypassCache means false,
        /// and any other enum value throws ArgumentOutOfRangeException.
        /// </summary>
        public bool CheckWantCache(DataCacheInformation dataCacheInformation)
        {
            checkThrowIsDisposed();
            if (_isActive)
            {
                if (dataCacheInformation == null)
                    return false;

                switch (dataCacheInformation.Usage)
                {
                    case DataCacheUsage.Default:
                    case DataCacheUsage.UseCache:
                        return true;
                    case DataCacheUsage.BypassCache:
                        return false;
                    default:
                        throw new ArgumentOutOfRangeException("dataCacheInformation");
                }
            }
            return false;
        }
    }

    /// <summary>
    /// An immutable snapshot of the manager's counters, built by StatusInformation.
    /// </summary>
    public class DataCacheManagerStatusInformation
    {
        public DataCacheManagerStatusInformation(int hitCount, int missCount, int itemsInCacheCount, int addCount, int removeCount,
                                                 int scavengeRunCount, DateTime lastScavengeRunTime)
        {
            HitCount = hitCount;
            MissCount = missCount;
            ItemsInCacheCount = itemsInCacheCount;
            AddCount = addCount;
            RemoveCount = removeCount;
            ScavengeRunCount = scavengeRunCount;
            LastScavengeRunTime = lastScavengeRunTime;
        }

        public int HitCount { get; private set; }

        public int MissCount { get; private set; }

        public int ItemsInCacheCount { get; private set; }

        public int AddCount { get; private set; }

        public int RemoveCount { get; private set; }

        public int ScavengeRunCount { get; private set; }

        public DateTime LastScavengeRunTime { get; private set; }
    }

    /// <summary>
    /// Wraps one cached item together with its creation time and the names of the objects it
    /// depends on.
    /// </summary>
    public class DataItemHolder<T>
    {
        private readonly DateTime _dateCreated;

        public DataItemHolder(T item, IList<string> relatedObjectNames)
        {
            Item = item;
            _dateCreated = DateTime.Now;
            RelatedObjectNames = relatedObjectNames;
        }

        public T Item { get; private set; }
        public IList<string> RelatedObjectNames { get; private set; }

        /// <summary>
        /// True when at least one given name is also in this holder's list. Holder names Orders and
        /// Customers checked against Customers give true, while a null or empty list on either side
        /// gives false.
        /// </summary>
        public bool HasRelatedObjectNamesMatch(IList<string> relatedObjectNames)
        {
            if (relatedObjectNames != null && relatedObjectNames.Count > 0 && RelatedObjectNames != null && RelatedObjectNames.Count > 0)
            {
                return relatedObjectNames.Any(relatedObjectName => RelatedObjectNames.Contains(relatedObjectName));
            }
            return false;
            
        }

        /// <summary>
        /// Old when the creation time plus the manager's live time in seconds is strictly earlier
        /// than now. An item created at 10:00:00 with a live time of 300 counts as old only after
        /// 10:05:00.
        /// </summary>
        internal bool CheckIfRemove(DataCacheManager dataCacheManager)
        {
            DateTime dateCreated = _dateCreated;
            return dateCreated.AddSeconds(dataCacheManager.ObjectInCacheMaxLiveTimeSeconds) < DateTime.Now;
        }
    }
}
