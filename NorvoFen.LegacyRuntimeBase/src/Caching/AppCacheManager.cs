/*
 * Tracks the registered caches and switches on, switches off, clears or invalidates all of them
 * together with the host's SQL cache manager. Registration also hooks caches that implement
 * IDataCacheManagerNotification into that manager when it exists. All instances share one static
 * lock. Each bulk method works on a snapshot of the set and uses its own flag to return at once
 * when it is re-entered.
 */
using System.Collections.Generic;
using System.Linq;
using System.Data.Common;
using Ralvenor.VoyagerLibrary.Data.Caching;
using Ralvenor.VoyagerLibrary.Logging;

namespace NorvoFen.LegacyRuntimeBase.Caching
{
    public class AppCacheManager
    {
        /// <summary>
        /// Static, so every AppCacheManager instance serializes on the same lock.
        /// </summary>
        static readonly object ThisLock = new object();

        private readonly IAppCacheManagerHolder _host;

        /// <summary>
        /// Re-entry guards: a lock lets the same thread in again, so a cache that calls back into a
        /// bulk method from its IsCacheActive setter or ClearCache would otherwise recurse; the
        /// flags are read outside the lock.
        /// </summary>
        private bool _isInsideActivateAll;
        private bool _isInsideClearAll;
        private bool _isInsideDeactivateAll;

        readonly HashSet<IActivatableCache> _activatableCaches = new HashSet<IActivatableCache>();

        public AppCacheManager(IAppCacheManagerHolder host)
        {
            _host = host;
        }

        /// <summary>
        /// Read from the host on each call, not stored here.
        /// </summary>
        public bool UseApplicationLevelCaching
        {
            get { return _host.UseApplicationLevelCaching; }
        }

        public void RegisterCache(IActivatableCache activatableCache)
        {
            lock (ThisLock)
            {
                // A cache already in the set is kept only once, but the log line and the
                // notification registration still run again.
                _activatableCaches.Add(activatableCache);
                LogCentral.Current.LogInfo(string.Format("Registering IActivatableCache '{0}'.", activatableCache));

                var tmpAsNotifier = activatableCache as IDataCacheManagerNotification;
                if (tmpAsNotifier != null)
                {
                    LogCentral.Current.LogInfo(string.Format("Registering IDataCacheManagerNotification '{0}'.", tmpAsNotifier));
                    var tmpSqlCacheManager = _host.SqlCacheManager;
                    if (tmpSqlCacheManager != null)
                        tmpSqlCacheManager.RegisterNotification(tmpAsNotifier);
                }
            }
        }
        public void UnregisterCache(IActivatableCache activatableCache)
        {
            lock (ThisLock)
            {          
                // The notification is removed from the SQL cache manager before the cache leaves
                // the set, the reverse of the order in RegisterCache.
                var tmpAsNotifier = activatableCache as IDataCacheManagerNotification;
                if (tmpAsNotifier != null)
                {
                    LogCentral.Current.LogInfo(string.Format("Unregistering IDataCacheManagerNotification '{0}'.", tmpAsNotifier));
                    var tmpSqlCacheManager = _host.SqlCacheManager;
                    if (tmpSqlCacheManager != null)
                        tmpSqlCacheManager.UnregisterNotification(tmpAsNotifier);
                }
                LogCentral.Current.LogInfo(string.Format("Unregistering IActivatableCache '{0}'.", activatableCache));
                _activatableCaches.Remove(activatableCache);
            }
        }

        public void UnregisterAllCaches()
        {
            lock (ThisLock)
            {
                LogCentral.Current.LogInfo("Unregistering all caches.");
                // Only empties the set; notifications registered with the SQL cache manager are
                // left as they are.
                _activatableCaches.Clear();
            }
        }

        public void ActivateAll()
        {
            if (_isInsideActivateAll)
                return;

            _isInsideActivateAll = true;

            try
            {
                lock (ThisLock)
                {
                    // Iterating a copy lets a cache register or unregister caches during the loop
                    // without changing the set being enumerated.
                    var activatableCaches = _activatableCaches.ToArray();

                    foreach (var cache in activatableCaches)
                    {
                        // Only inactive caches are switched on, so caches that are already active
                        // are left alone.
                        if (cache != null && cache.IsCacheActive == false)
                            cache.IsCacheActive = true;
                    }

                    _host.SqlCacheManager.IsActive = true;
                }
            }
            finally
            {
                _isInsideActivateAll = false;
            }
        }

        public void DeactivateAll()
        {
            if (_isInsideDeactivateAll)
                return;

            _isInsideDeactivateAll = true;

            try
            {
                lock (ThisLock)
                {
                    var activatableCaches = _activatableCaches.ToArray();

                    foreach (var cache in activatableCaches)
                    {
                        // Each active cache is switched off and emptied; inactive caches keep
                        // their contents.
                        if (cache != null && cache.IsCacheActive)
                        {
                            cache.IsCacheActive = false;
                            cache.ClearCache();
                        }
                    }

                    _host.SqlCacheManager.IsActive = false;
                    _host.SqlCacheManager.InvalidateData();
                }
            }
            finally
            {
                _isInsideDeactivateAll = false;
            }
        }

        public void ClearAll()
        {
            if (_isInsideClearAll)
                return;

            _isInsideClearAll = true;

            try
            {
                lock (ThisLock)
                {
                    // Clears every cache whatever its active state and leaves each state as it is,
                    // then invalidates the SQL cache data.
                    var activatableCaches = _activatableCaches.ToArray();

                    foreach (var cache in activatableCaches)
                    {
                        if (cache != null)
                            cache.ClearCache();
                    }

                    _host.SqlCacheManager.InvalidateData();
                }
            }
            finally
            {
                _isInsideClearAll = false;
            }
        }

        /// <summary>
        /// Does nothing when the host, the cache or the host's AppCacheManager is null.
        /// </summary>
        public static void SafeRegisterCache(IAppCacheManagerHolder host, IActivatableCache cache)
        {
            if (host != null && cache != null)
            {
                var tmpAppCacheManager = host.AppCacheManager;

                if (tmpAppCacheManager != null)
                    tmpAppCacheManager.RegisterCache(cache);
            }
        }

        public static void SafeUnregisterCache(IAppCacheManagerHolder host, IActivatableCache cache)
        {
            if (host != null && cache != null)
            {
                var tmpAppCacheManager = host.AppCacheManager;

                if (tmpAppCacheManager != null)
                    tmpAppCacheManager.UnregisterCache(cache);
            }
        }
    }
}
