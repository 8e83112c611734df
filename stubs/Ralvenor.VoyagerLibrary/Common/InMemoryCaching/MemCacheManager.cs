// Stand-in for the maker's Ralvenor.VoyagerLibrary: an in-memory cache of values by key, thread-safe.
namespace Ralvenor.VoyagerLibrary.Common.InMemoryCaching
{
    using System;
    using System.Collections.Concurrent;

    public class MemCacheManager
    {
        private readonly ConcurrentDictionary<string, object> _items = new ConcurrentDictionary<string, object>(StringComparer.Ordinal);

        public MemCacheManagerConfiguration Configuration { get; private set; } = new MemCacheManagerConfiguration();

        public void Initialize(MemCacheManagerConfiguration configuration)
        {
            Configuration = configuration ?? new MemCacheManagerConfiguration();
            _items.Clear();
        }

        public object GetData(string key) => GetData(key, null);

        public object GetData(string key, object fallBackValue) => key != null && _items.TryGetValue(key, out var value) ? value : fallBackValue;

        /// <summary>Stores the value under the key; null removes it.</summary>
        public void SetData(string key, object value)
        {
            if (key == null) return;
            if (value == null) _items.TryRemove(key, out _);
            else _items[key] = value;
        }

        public void InvalidateData() => _items.Clear();

        /// <summary>Removes the entries whose key the predicate accepts.</summary>
        public void InvalidateData(Func<string, bool> shouldRemove)
        {
            foreach (var key in _items.Keys)
            {
                if (shouldRemove(key)) _items.TryRemove(key, out _);
            }
        }
    }
}
