/*
 * Shares string values by key across concurrent callers. Get falls back for missing keys, Set
 * overwrites, and Remove ignores absent keys.
 */
using System.Collections.Concurrent;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Scripting.Core;

public sealed class ScopedLifetimeRenderStorage
{
    private readonly ConcurrentDictionary<string, string> _storage = new();

    public string Get(string key, string fallback)
    {
        // A null key throws here, as it does in every dictionary call.
        return _storage.GetValueOrDefault(key, fallback);
    }

    public void Set(string key, string value)
    {
        _storage[key] = value;
    }

    public void Remove(string key)
    {
        _storage.TryRemove(key, out _);
    }

    public void Clear()
    {
        _storage.Clear();
    }
}
