/*
 * Keeps arbitrary objects under string keys in a ConcurrentDictionary, so several threads can read
 * and write it at once.
 */
using System.Collections.Concurrent;

namespace NorvoFen.RuntimeBusinessLogic.Shop.Infrastructure
{
    /// <summary>
    /// A very simple in memory cache. Useful for caching controller results.
    /// </summary>
    public sealed class ShopSimpleInMemoryCache 
    {
        private readonly ConcurrentDictionary<string, object> _dic = new ConcurrentDictionary<string, object>();

                
        public object Get(string key) => _dic.TryGetValue(key, out var v) ? v : null;

        /// <summary>
        /// A missing key gives default, and a stored value of another type makes the cast throw an
        /// InvalidCastException.
        /// </summary>
        public T Get<T>(string key) => _dic.TryGetValue(key, out var v) ? (T)v : default;

        /// <summary>
        /// Overwrites any value already stored under the same key.
        /// </summary>
        public void Set(string key, object value) => _dic[key] = value;

        public void Remove(string key) => _dic.TryRemove(key, out _);

        public void Clear() => _dic.Clear();
    }
}
