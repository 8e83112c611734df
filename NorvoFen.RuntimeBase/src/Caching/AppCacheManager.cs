using System.Collections.Generic;
using System.Linq;
using Ralvenor.VoyagerLibrary.Data.Caching;
using Ralvenor.VoyagerLibrary.Logging;

namespace NorvoFen.RuntimeBase.Caching;

/// <summary>
/// Keeps the application's activatable caches, so that they can be cleared together; a cache that
/// also wants SQL cache notifications is registered with the host's SQL cache manager.
/// </summary>
public class AppCacheManager
{
    private static readonly object ThisLock = new();

    private readonly IAppCacheManagerHolder _host;
    private readonly HashSet<IActivatableCache> _activatableCaches = new();
    private bool _isInsideClearAll;

    public AppCacheManager(IAppCacheManagerHolder host)
    {
        _host = host;
    }

    public bool UseApplicationLevelCaching => _host.UseApplicationLevelCaching;

    public void RegisterCache(IActivatableCache activatableCache)
    {
        lock (ThisLock)
        {
            _activatableCaches.Add(activatableCache);
            LogCentral.Current.LogInfo($"Registering IActivatableCache '{activatableCache}'.");

            if (activatableCache is IDataCacheManagerNotification notifier)
                _host.SqlCacheManager?.RegisterNotification(notifier);
        }
    }

    public void UnregisterCache(IActivatableCache activatableCache)
    {
        lock (ThisLock)
        {
            if (activatableCache is IDataCacheManagerNotification notifier)
                _host.SqlCacheManager?.UnregisterNotification(notifier);

            LogCentral.Current.LogInfo($"Unregistering IActivatableCache '{activatableCache}'.");
            _activatableCaches.Remove(activatableCache);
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
                foreach (var cache in _activatableCaches.ToArray())
                    cache?.ClearCache();

                _host.SqlCacheManager?.InvalidateData();
            }
        }
        finally
        {
            _isInsideClearAll = false;
        }
    }

    /// <summary>
    /// No-op when the host, the cache or the host's manager is null.
    /// </summary>
    public static void SafeRegisterCache(IAppCacheManagerHolder host, IActivatableCache cache)
    {
        if (host != null && cache != null)
            host.AppCacheManager?.RegisterCache(cache);
    }

    public static void SafeUnregisterCache(IAppCacheManagerHolder host, IActivatableCache cache)
    {
        if (host != null && cache != null)
            host.AppCacheManager?.UnregisterCache(cache);
    }
}
