/*
 * Keeps a per-instance set of registered caches and switches them as a group. Registering a cache
 * that also implements IDataCacheManagerNotification hooks it into the host cache manager.
 * ActivateAll, DeactivateAll and ClearAll walk the set and then update that host manager. Every
 * member that touches the set locks one static object, so all instances share a single lock while
 * each keeps its own set and guard flags. A C# lock is reentrant on the owning thread, so the
 * guard flags stop a cache callback from restarting the same bulk operation, and the loops run
 * over an array copy so a registration made during a callback does not disturb enumeration.
 */
using System;
using System.Collections.Generic;
using Zeta.EnterpriseLibrary.Common.Collections;
using Zeta.EnterpriseLibrary.Data.Caching;
using Zeta.EnterpriseLibrary.Logging;
using NorvoFen.RuntimeBase.Code.AppHost;
using NorvoFen.RuntimeBase.Code.Configuration.Common;


namespace NorvoFen.RuntimeBase.Code.Caching
{
	public class ApplicationCacheManager
	{
		public void RegisterCache(IActivatableCache activatableCache)
		{
			lock (_thisLock)
			{
				_activatableCaches.Add(activatableCache);
				LogCentral.Current.LogInfo(
					string.Format(
						"Registering IActivatableCache '{0}'.",
						activatableCache));
				IDataCacheManagerNotification cacheNotification = activatableCache as IDataCacheManagerNotification;
				if (cacheNotification != null)
				{
					LogCentral.Current.LogInfo(
						string.Format(
							"Registering IDataCacheManagerNotification '{0}'.",
							cacheNotification));
					Host.Current.CacheManager.RegisterNotification(cacheNotification);
				}
			}
		}

		/// <summary>
		/// Undoes RegisterCache in reverse order: the host notification is removed before the cache
		/// leaves the set.
		/// </summary>
		public void UnregisterCache(IActivatableCache activatableCache)
		{
			lock (_thisLock)
			{
				IDataCacheManagerNotification cacheNotification = activatableCache as IDataCacheManagerNotification;
				if (cacheNotification != null)
				{
					LogCentral.Current.LogInfo(
						string.Format(
							"Unregistering IDataCacheManagerNotification '{0}'.",
							cacheNotification));
					Host.Current.CacheManager.UnregisterNotification(cacheNotification);
				}
				LogCentral.Current.LogInfo(
					string.Format(
						"Unregistering IActivatableCache '{0}'.",
						activatableCache));
				_activatableCaches.Remove(activatableCache);
			}
		}

		
		public void ActivateAll()
		{
			lock (_thisLock)
			{
				if (_isInsideActivateAll == false)
				{
					_isInsideActivateAll = true;
					try
					{
						IActivatableCache[] caches = _activatableCaches.ToArray();
						foreach (IActivatableCache cache in caches)
						{
							// Only inactive caches are switched on, so caches already active are
							// not set again; null entries are skipped.
							if (cache != null && cache.IsCacheActive == false)
							{
								cache.IsCacheActive = true;
							}
						}
						Host.Current.CacheManager.IsActive = true;
					}
					finally
					{
						_isInsideActivateAll = false;
					}
				}
			}
		}

		public void DeactivateAll()
		{
			lock (_thisLock)
			{
				if (_isInsideDeactivateAll == false)
				{
					_isInsideDeactivateAll = true;
					try
					{
						IActivatableCache[] caches = _activatableCaches.ToArray();
						foreach (IActivatableCache cache in caches)
						{
							// Only caches that were active are turned off and cleared; inactive
							// ones are not cleared here.
							if (cache != null && cache.IsCacheActive)
							{
								cache.IsCacheActive = false;
								cache.ClearCache();
							}
						}
						Host.Current.CacheManager.IsActive = false;
						// Once all caches are off, the host manager is switched off and its data
						// invalidated, the same invalidation ClearAll ends with.
						Host.Current.CacheManager.InvalidateData();
					}
					finally
					{
						_isInsideDeactivateAll = false;
					}
				}
			}
		}
		
		public void ClearAll()
		{
			lock (_thisLock)
			{
				if (_isInsideClearAll == false)
				{
					_isInsideClearAll = true;
					try
					{
						IActivatableCache[] caches = _activatableCaches.ToArray();
						foreach (IActivatableCache cache in caches)
						{
							// Unlike DeactivateAll, every non-null cache is cleared whatever its
							// active state, and nothing is switched off.
							if (cache != null)
							{
								cache.ClearCache();
							}
						}
						Host.Current.CacheManager.InvalidateData();
					}
					finally
					{
						{
							_isInsideClearAll = false;
						}
					}
				}
			}
		}

		public void RemoveAll()
		{
			lock (_thisLock)
			{
				// Only empties the set; notifications added by RegisterCache stay registered with
				// the host cache manager.
				_activatableCaches.Clear();
			}
		}

		/// <summary>
		/// Reads and writes the current configuration directly, without taking the lock.
		/// </summary>
		public bool UseApplicationLevelCaching
		{
			get
			{
				return RuntimeBaseConfiguration.Current.UseApplicationLevelCaching;
			}
			set
			{
				RuntimeBaseConfiguration.Current.UseApplicationLevelCaching = value;
			}
		}
		
		public DataCacheManagerStatusInformation StatusInformation
		{
			get
			{
				lock (_thisLock)
				{
					int addCount = 0;
					int hitCount = 0;
					int itemsInCacheCount = 0;
					int missCount = 0;
					int removeCount = 0;
					int scavengeRunCount = 0;
					DateTime lastScavengeRunTime = DateTime.MinValue;
					// Iterates the live set rather than a copy, relying on the lock held here.
					foreach (IActivatableCache cache in _activatableCaches)
					{
						if (cache != null)
						{
							DataCacheManagerStatusInformation statInfo =
								cache.StatusInformation;
							if (statInfo != null)
							{
								// Counters are summed across caches; for example, caches reporting
								// 3 and 5 adds give an AddCount of 8.
								addCount += statInfo.AddCount;
								hitCount += statInfo.HitCount;
								itemsInCacheCount += statInfo.ItemsInCacheCount;
								missCount += statInfo.MissCount;
								removeCount += statInfo.RemoveCount;
								scavengeRunCount += statInfo.ScavengeRunCount;
								// This is not a maximum: the time comes from the last cache in
								// enumeration order that returned statistics, and stays
								// DateTime.MinValue if none did.
								lastScavengeRunTime = statInfo.LastScavengeRunTime;
							}
						}
					}
					// The arguments go in the order hit, miss, items, add, remove, scavenge, time,
					// which differs from the order they are summed above.
					DataCacheManagerStatusInformation returnState =
						new DataCacheManagerStatusInformation(
							hitCount,
							missCount,
							itemsInCacheCount,
							addCount,
							removeCount,
							scavengeRunCount,
							lastScavengeRunTime);
					return returnState;
				}
			}
		}

		private readonly Set<IActivatableCache> _activatableCaches = new Set<IActivatableCache>();
		/// <summary>
		/// Static, so every instance of the manager serializes on this one object.
		/// </summary>
		private static readonly object _thisLock = new object();
		/// <summary>
		/// Reentrancy guards, one per bulk operation; each is reset in a finally block so an
		/// exception cannot leave it stuck true.
		/// </summary>
		private bool _isInsideClearAll;
		private bool _isInsideActivateAll;
		private bool _isInsideDeactivateAll;
	}
}
